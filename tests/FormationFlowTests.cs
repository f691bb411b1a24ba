/*
 * Drives the Formation and Flow scenes through a scripted Player and raw mouse frames, then checks
 * the objects they change and the captured audio blocks. In Formation, a grid press sets a step's
 * note, Record captures a loop from the sequencer's cascade, and clearing the step leaves only
 * that loop, fading. In Flow, a dragged path spawns a bird that flies it and sounds, and an actor
 * button routes the next path to its own actor.
 */
using System.Linq;
using Bird.Flow;
using Bird.Formation;
using Bird.Trails;
using UnityEngine;
using WELSAVAN.Stepp;
using Xunit;

namespace Bird.Tests
{
	using Player = Bird.Player.Player;

	public class FormationFlowTests : EngineTest
	{
		[Fact]
		public void FormationCellsSetTheStepsNotesAndARecordedLoopRepeatsQuieter()
		{
			new Player().Start("Formation");
			Player.Wait(1f);
			Assert.Equal(0f, Peak(m_Blocks));
			StepSequencer sequencer = Object.FindObjectOfType<StepSequencer>();
			AudioLoopCascade cascade = sequencer.GetComponent<AudioLoopCascade>();
			// The cascade's events only set flags, so the test can check right after the click,
			// and again after the wait, that recording began and then finished.
			bool began = false, finished = false;
			cascade.OnAudioLoopRecordingBegan += () => began = true;
			cascade.OnAudioLoopRecordingFinished += () => finished = true;

			// The leftmost column is the last step (the controller reverses the columns); row 4 is the scale's 4th note.
			Player.Pointer("down", 0, "Grid/Input", new Vector2(192f, 396f));
			Assert.Equal(NoteId.G4, Assert.Single(sequencer.Sequence.NotesForStepNonAlloc(7)));
			// A cell counts as selected when its sprite shows its selected colour; the press
			// lights five, all in the lower left.
			DiamondGridCell[] selected = Object.FindObjectsOfType<DiamondGridCell>().Where(c => c.m_SpriteRenderer.color == c.m_SelectedColor).ToArray();
			Assert.Equal(5, selected.Length);
			Assert.All(selected, c => Assert.True(c.transform.position.x < -6f && c.transform.position.y < 1f));
			Player.Wait(3.5f);
			Assert.True(Peak(m_Blocks) > 0.2f);

			Player.Click("Record");
			Assert.True(began);
			Player.Wait(4f);
			Assert.True(finished);

			// Row 0 clears the step: what sounds now is the recorded loop, half as loud each pass.
			Player.Pointer("down", 0, "Grid/Input", new Vector2(192f, 108f));
			Assert.Empty(sequencer.Sequence.NotesForStepNonAlloc(7));
			// Blocks are counted from the clear, so both passes measure only the loop, the first
			// four seconds against the rest: a first peak of 0.4 needs a second of 0.2, to three
			// places.
			int start = m_Blocks.Count;
			Player.Wait(8f);
			float firstPass = Peak(m_Blocks.Skip(start).Take(BlockAt(4f)));
			float secondPass = Peak(m_Blocks.Skip(start + BlockAt(4f)));
			Assert.True(firstPass > 0.2f);
			Assert.Equal(firstPass * 0.5f, secondPass, 3);
			Assert.Empty(m_Errors);
		}

		static void Drag(params float[] xs)
		{
			// Each x becomes a point on the fixed row at y 276.
			Drag(xs.Select(x => new Vector2(x, 276f)).ToArray());
		}

		static void Drag(params Vector2[] points)
		{
			// The button is held for one frame at each point and released at the last with one
			// frame more, so the game sees a press, a drag and a release.
			foreach (Vector2 point in points)
			{
				Engine.SetMouse(point, true);
				Engine.RunFrame();
			}
			Engine.SetMouse(points.Last(), false);
			Engine.RunFrame();
		}

		[Fact]
		public void FlowPathIsFollowedByABirdThatSoundsTheCollidersItEnters()
		{
			new Player().Start("Flow");
			Player.Wait(0.5f);

			Drag(128f, 328f);
			Player.Wait(1f);
			// A drag of only two points is cancelled: it is logged, no bird appears and nothing
			// sounds.
			Assert.Contains("Cancelled path", m_Logs);
			Assert.Null(Object.FindObjectOfType<Flow.Bird>());
			Assert.Equal(0f, Peak(m_Blocks));

			// Along the second row of colliders, a world unit per 72 pixels.
			Drag(128f, 328f, 528f, 728f, 928f, 1152f);
			Assert.Equal(6, Object.FindObjectOfType<FlowSimulation>().Actors[0].m_Path.Length);
			Flow.Bird bird = Object.FindObjectOfType<Flow.Bird>();
			int start = m_Blocks.Count;
			Player.Wait(1f);
			// 4 units/s from the path's start, to within a block of audio.
			Assert.InRange(bird.transform.position.x, -7.11f + 3.9f, -7.11f + 4f);
			Assert.Equal(-1.17f, bird.transform.position.y, 2);
			Assert.True(Peak(m_Blocks.Skip(start)) > 0.2f);
			Assert.Empty(m_Errors);
		}

		[Fact]
		public void AnActorButtonGivesTheNextPathToItsActorAndBothBirdsFly()
		{
			new Player().Start("Flow");
			Player.Wait(0.5f);
			Drag(128f, 328f, 528f, 728f, 928f, 1152f);

			// Up the fourth column, at x 1.42.
			Player.Click("Actor 2");
			Drag(new[] { 108f, 208f, 308f, 408f, 508f, 612f }.Select(y => new Vector2(742f, y)).ToArray());
			Actor[] actors = Object.FindObjectOfType<FlowSimulation>().Actors;
			Assert.Equal(6, actors[0].m_Path.Length);
			Assert.All(actors[1].m_Path, point => Assert.Equal(1.42f, point.x, 2));
			Player.Wait(0.5f);
			Flow.Bird[] birds = Object.FindObjectsOfType<Flow.Bird>();
			Assert.Equal(new[] { actors[0], actors[1] }, birds.Select(b => b.m_Actor));
			Assert.Equal(-1.17f, birds[0].transform.position.y, 2);
			Assert.Equal(1.42f, birds[1].transform.position.x, 2);
			Assert.Empty(m_Errors);
		}
	}
}
