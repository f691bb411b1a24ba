/*
 * Plays the Sky scene through a Player kept for each test, so paths can be drawn with scripted
 * mouse commands, then checks the birds, their step sequencers, path lines and the UI. A drawn
 * path becomes curves, each one step whose note follows its direction, and the bird flies the
 * curves while its sequencer plays. Other tests cover input that draws nothing, switching birds,
 * playback and beat division, the scale button and returning to the menu.
 */
using System.Linq;
using Bird.Draw;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Bird.Tests
{
	using Player = Bird.Player.Player;
	using DrawBird = Bird.Draw.Bird;

	public class SkyTests : EngineTest
	{
		readonly Player m_Player;

		public SkyTests()
		{
			m_Player = new Player();
			m_Player.Start("Sky");
			Player.Wait(0.5f);
		}

		static DrawBird[] Birds
		{
			get { return Object.FindObjectsOfType<DrawBird>(); }
		}

		// Mouse down at the first point, drags through the rest, up at the last.
		void Draw(params int[] xy)
		{
			// Takes flat x, y pairs and needs an even count of at least two.
			for (int i = 0; i < xy.Length; i += 2)
			{
				m_Player.Execute(string.Format("mouse {0} {1} {2}", i == 0 ? "down" : "drag", xy[i], xy[i + 1]));
			}
			m_Player.Execute(string.Format("mouse up {0} {1}", xy[xy.Length - 2], xy[xy.Length - 1]));
		}

		static NoteIdentifier[] Notes(DrawBird bird)
		{
			// Single throws unless every step holds exactly one note, so reading the notes also
			// checks that.
			return Enumerable.Range(0, bird.m_StepSequencer.NumberOfSteps).Select(step => (NoteIdentifier)bird.m_StepSequencer.Sequence.NotesForStepNonAlloc(step).Single()).ToArray();
		}

		[Fact]
		public void OnlyTheSelectedBirdsToggleStartsSelected()
		{
			// Of three toggles, only the selected bird's icon is opaque; the others sit at 0.4
			// alpha, in the order the search returns them.
			Assert.Equal(new[] { 1f, 0.4f, 0.4f }, Object.FindObjectsOfType<UISelectBirdToggle>().Select(t => t.m_Icon.color.a));
		}

		[Fact]
		public void DrawingGivesTheBirdAPathItFliesWhileItsSequencerPlaysANotePerCurve()
		{
			// Two segments right, one left, two up and to the right (a segment is 96 pixels).
			Draw(300, 400, 500, 400, 350, 400, 546, 550);
			DrawBird bird = Birds[0];
			Transform body = bird.m_PathFollower.m_TargetTransform;
			Image stepIndicator = Object.FindObjectsOfType<UIToggleStepIndicator>()[0].m_Image;

			// Each segment gives one step whose note follows its direction: right gives D5, left
			// A5 and up-right C5.
			Assert.Equal(new[] { NoteIdentifier.D5, NoteIdentifier.D5, NoteIdentifier.A5, NoteIdentifier.C5, NoteIdentifier.C5 }, Notes(bird));
			Assert.Equal(5, bird.m_PathRenderer.GetComponentsInChildren<PathLine>().Length);

			int steps = 0, flashes = 0, blocks = m_Blocks.Count;
			var visited = new bool[5];
			bird.OnBirdAdvancedStep += (b, step) => steps++;
			// Over 240 frames, each step the bird advances must flash the indicator from below 0.5
			// to above 0.9 alpha exactly once, and the body must come within a unit of every
			// curve's end.
			for (int frame = 0; frame < 240; frame++)
			{
				float alpha = stepIndicator.color.a;
				Engine.RunFrame();
				flashes += alpha < 0.5f && stepIndicator.color.a > 0.9f ? 1 : 0;
				for (int curve = 0; curve < 5; curve++)
				{
					visited[curve] |= Vector3.Distance(body.position, bird.m_PathRenderer.GetComponentsInChildren<PathLine>()[curve].m_PathEnd.transform.position) < 1f;
				}
			}

			Assert.True(bird.m_StepSequencer.IsPlaying);
			Assert.True(steps >= 5);
			Assert.Equal(steps, flashes);
			Assert.All(visited, Assert.True);
			Assert.True(Peak(m_Blocks.Skip(blocks)) > 0.1f);
			Assert.Empty(m_Errors);
		}

		[Fact]
		public void APressOutsideTheRectOrAReleaseBeforeTheFirstCurveDrawsNothing()
		{
			// This press at y 50 is outside the drawing rect; the next drag spans 30 pixels, less
			// than a segment.
			Draw(300, 50, 600, 50, 600, 400);
			Player.Wait(0.5f);
			Assert.Empty(Object.FindObjectsOfType<PathLine>());

			Draw(300, 400, 330, 400);
			Player.Wait(0.5f);
			Assert.Empty(Object.FindObjectsOfType<PathLine>());

			// Nor does a press while the mouse is over a UI element, such as a bird's toggle.
			Player.Pointer("down", UnityEngine.EventSystems.PointerInputModule.kMouseLeftId, "Birds/1", new Vector2(300f, 400f));
			Draw(300, 400, 500, 400);
			Player.Pointer("up", UnityEngine.EventSystems.PointerInputModule.kMouseLeftId, "Birds/1", new Vector2(300f, 400f));
			Player.Wait(0.5f);
			Assert.Empty(Object.FindObjectsOfType<PathLine>());
			Assert.Empty(Object.FindObjectsOfType<PathSegmentBoundary>());
			Assert.False(Birds[0].HasPath || Birds[0].m_StepSequencer.IsPlaying);
			Assert.Empty(m_Errors);
		}

		[Fact]
		public void TheSegmentBeingDrawnEndsAtThePointer()
		{
			m_Player.Execute("mouse down 300 400");
			m_Player.Execute("mouse drag 340 420");

			// While the button is still down, the segment renderer holds one line whose end
			// follows the pointer, projected at the drawer's z offset.
			PathLine segment = Birds[0].m_PathSegmentRenderer.GetComponentsInChildren<PathLine>().Single();
			Vector3 pointer = Camera.main.ScreenToWorldPoint(new Vector3(340f, 420f, Object.FindObjectOfType<PathDrawer>().m_PathZOffset));
			Assert.True(Vector3.Distance(pointer, segment.m_PathEnd.transform.position) < 0.01f);
		}

		[Fact]
		public void SelectingAnotherBirdSendsNewDrawingsToItWhileTheFirstKeepsPlaying()
		{
			Draw(300, 400, 500, 400);
			Player.Wait(1f);
			Player.Click("Birds/1");
			Draw(600, 300, 800, 300);
			Player.Wait(1f);

			// The first path went to bird 0 and the second to bird 1, which gets D4 where bird 0
			// got D5.
			Assert.Equal(new[] { NoteIdentifier.D5, NoteIdentifier.D5 }, Notes(Birds[0]));
			Assert.Equal(new[] { NoteIdentifier.D4, NoteIdentifier.D4 }, Notes(Birds[1]));
			Assert.True(Birds[0].m_StepSequencer.IsPlaying && Birds[1].m_StepSequencer.IsPlaying);
			Assert.Empty(m_Errors);
		}

		[Fact]
		public void PlaybackStopsAndRestartsAndBeatDivisionCyclesTheDenominators()
		{
			Draw(300, 400, 500, 400);
			Player.Wait(1f);
			DrawBird bird = Birds[0];
			Player.Click("Playback");
			// Playback stops the sequencer and hides the bird's model at once.
			Assert.False(bird.m_StepSequencer.IsPlaying || bird.m_ModelContainer.activeSelf);
			// The bird flies on to its path's end, and then follows it no more.
			Player.Wait(2f);
			Assert.False(bird.m_PathFollower.IsFollowingPath);
			Player.Click("Playback");
			Assert.True(bird.m_StepSequencer.IsPlaying);

			Image beatDivision = GameObject.Find("BeatDivision").GetComponent<Image>();
			// Four clicks step through 8, 1, 2 and 4, each shown by a sprite named after its
			// value.
			foreach (int beats in new[] { 8, 1, 2, 4 })
			{
				Player.Click("BeatDivision");
				Assert.Equal(beats, bird.BeatDenominator);
				Assert.Equal("Beats " + beats, beatDivision.sprite.name);
			}

			// A change while the bird flies jumps it to its next curve; the jump ends in its time.
			Player.Wait(1f);
			Assert.True(bird.m_PathFollower.IsFollowingPath);
			Player.Click("BeatDivision");
			Assert.True(bird.m_PathJumpAnimationRoutine.IsRunning);
			Player.Wait(0.5f);
			Assert.False(bird.m_PathJumpAnimationRoutine.IsRunning);
			Assert.Empty(m_Errors);
		}

		[Fact]
		public void TheScaleButtonCyclesTheSelectedBirdsScaleForTheNextPath()
		{
			DrawController controller = Object.FindObjectOfType<DrawController>();
			Player.Click("Scale");
			Draw(300, 400, 400, 400);
			// One Scale click changes only the selected bird's scale, so a one-segment path gives
			// Ds5 while bird 1 keeps the first scale; three clicks in all bring bird 0 back to it.
			Assert.Equal(new[] { NoteIdentifier.Ds5 }, Notes(Birds[0]));
			Assert.Same(controller.m_MusicalScales[0], Birds[1].m_MusicalSequenceGenerator.m_MusicalScale);

			Player.Click("Scale");
			Player.Click("Scale");
			Assert.Same(controller.m_MusicalScales[0], Birds[0].m_MusicalSequenceGenerator.m_MusicalScale);
			Assert.Empty(m_Errors);
		}

		[Fact]
		public void BackReturnsToTheMenuAndTheInstructionPointerPlaysOnTheFirstVisitOnly()
		{
			// The instruction pointer shows on entering and is gone after three seconds; on the
			// second visit it never appears in any of 60 frames.
			Assert.NotNull(GameObject.Find("Instruction Pointer"));
			Player.Wait(3f);
			Assert.Null(GameObject.Find("Instruction Pointer"));

			Player.Click("Back");
			Player.Wait(0.5f);
			Assert.Equal("Menu", Engine.ActiveSceneName);

			Player.Click("Select");
			for (int frame = 0; frame < 60; frame++)
			{
				Engine.RunFrame();
				Assert.Null(GameObject.Find("Instruction Pointer"));
			}
			Assert.Equal("Sky", Engine.ActiveSceneName);
			Assert.Empty(m_Errors);
		}
	}
}
