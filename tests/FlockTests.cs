/*
 * Plays the Flock scene through Player pointer events on the two musical grids and on the loop and
 * envelope buttons. It checks the pitch and level of the mixed audio and the glow of cells and
 * birds. The constructor starts the scene, waits 1 s and keeps the FlyController, whose grids,
 * flock, synth and loop buttons the helpers and tests read. Pointer ids 0 and 1 are used for two
 * pointers held at once.
 */
using System.Collections.Generic;
using System.Linq;
using Bird.Fly;
using UnityEngine;
using WELSAVAN.Loopa;
using Xunit;

namespace Bird.Tests
{
	using Player = Bird.Player.Player;

	public class FlockTests : EngineTest
	{
		// Cells of the left grid (2 columns of 5 rows, C4 major pentatonic, C4 = MIDI 48) and of the right one (from C6), on screen.
		static readonly Vector2 kC4 = new Vector2(192f, 194f);
		static readonly Vector2 kD4 = new Vector2(192f, 295f);
		static readonly Vector2 kC6 = new Vector2(832f, 194f);

		readonly FlyController m_Controller;

		public FlockTests()
		{
			new Player().Start("Flock");
			Player.Wait(1f);
			m_Controller = Object.FindObjectOfType<FlyController>();
		}

		// The pitch of the left channel: two zero crossings a period.
		static float Pitch(IEnumerable<float[]> blocks)
		{
			float[] left = Channel(blocks, 0);
			// Indices where the sign changes between neighbouring samples.
			int[] crossings = Enumerable.Range(1, left.Length - 1).Where(i => (left[i - 1] < 0f) != (left[i] < 0f)).ToArray();
			// n crossings span n − 1 half periods. At a rate of 48000, for example, 9 crossings
			// 1466 samples apart give 8 × 48000 / 2932 ≈ 131 Hz. At least two crossings are
			// needed.
			return (crossings.Length - 1) * Engine.kSampleRate / (2f * (crossings.Last() - crossings.First()));
		}

		bool CellLit(int index)
		{
			// Glow of the left grid's cell at this child index; the tests use 0 for C4 and 1 for
			// D4.
			return m_Controller.m_LeftMusicalGrid.m_GridRenderer.m_CellContainer.GetChild(index).GetComponent<MusicalGridCell>().m_GlowRenderer.enabled;
		}

		bool BirdGlows(int index)
		{
			return m_Controller.m_Flock.BirdAtIndex(index).m_GlowRenderer.enabled;
		}

		[Fact]
		public void APointerOnACellPlaysItsNoteLightsItAndLeadsTheFlock()
		{
			Flock flock = m_Controller.m_Flock;
			Player.Pointer("down", 0, "Left Musical Grid", kC4);
			Player.Wait(0.5f);
			// MIDI 48 is 130.8 Hz and MIDI 50 is 146.8 Hz, checked to whole hertz as 131 and 147
			// over the last 20 blocks.
			Assert.Equal(131f, Pitch(m_Blocks.Skip(m_Blocks.Count - 20)), 0);
			Assert.True(CellLit(0) && BirdGlows(0));
			Assert.True(Vector3.Distance(new Vector3(-6f, -2.31f, 0f), flock.m_Target.position) < 0.01f);

			Player.Pointer("drag", 0, "Left Musical Grid", kD4);
			Player.Wait(1f);
			Assert.Equal(147f, Pitch(m_Blocks.Skip(m_Blocks.Count - 20)), 0);
			Assert.True(!CellLit(0) && CellLit(1) && !BirdGlows(0) && BirdGlows(1));

			Player.Pointer("up", 0, "Left Musical Grid", kD4);
			Player.Wait(1.5f);
			// 1.5 s after the release, the last 10 blocks are silent and the flock target is back
			// at the origin.
			Assert.Equal(0f, Peak(m_Blocks.Skip(m_Blocks.Count - 10)));
			Assert.True(!CellLit(1) && !BirdGlows(1));
			Assert.Equal(Vector3.zero, flock.m_Target.position);

			Player.Pointer("down", 0, "Left Musical Grid", kC4);
			// Two pointers held at once, one on each grid, give two synth notes.
			Player.Pointer("down", 1, "Right Musical Grid", kC6);
			Player.Wait(0.5f);
			Assert.Equal(2, m_Controller.m_AudioController.m_MainSynth.ActiveNoteCount);
			Assert.True(Peak(m_Blocks.Skip(m_Blocks.Count - 10)) > 0.4f);
			Assert.Empty(m_Errors);
		}

		[Fact]
		public void APressBetweenTheGridsPlaysNothingAndADragOffTheGridKeepsItsNote()
		{
			Vector2 between = new Vector2(640f, 400f);
			Player.Pointer("down", 0, "Left Musical Grid", between);
			Player.Wait(0.5f);
			// A press between the grids hits no cell: no note and no glow.
			Assert.Equal(0, m_Controller.m_AudioController.m_MainSynth.ActiveNoteCount);
			Assert.False(CellLit(0));

			Player.Pointer("down", 0, "Left Musical Grid", kC4);
			// Dragging off the grid keeps the C4 note sounding and its cell lit.
			Player.Pointer("drag", 0, "Left Musical Grid", between);
			Player.Wait(0.5f);
			Assert.Equal(131f, Pitch(m_Blocks.Skip(m_Blocks.Count - 20)), 0);
			Assert.True(CellLit(0));
			Assert.Empty(m_Errors);
		}

		[Fact]
		public void ALoopButtonCapturesFromTheFirstNoteThenPlaysItBackUntilPressedAgain()
		{
			UILoopButton[] loops = m_Controller.m_LoopButtons;
			Player.Click("Loop 1");
			Player.Wait(0.5f);
			// Primed locks the other two loop buttons.
			Assert.Equal(UILoopButtonState.Primed, loops[0].State);
			Assert.True(loops[0].m_Button.interactable && !loops[1].m_Button.interactable && !loops[2].m_Button.interactable);

			Player.Pointer("down", 0, "Left Musical Grid", kC4);
			// Capture starts on the first note, not on the click of the loop button.
			Assert.Equal(UILoopButtonState.Capturing, loops[0].State);
			int start = m_Blocks.Count;
			Player.Wait(0.5f);
			Player.Pointer("up", 0, "Left Musical Grid", kC4);
			// Timeline from note down: released at 0.5 s, Filled and glowing at 2.1 s, dark at 3.1
			// s, glowing again at 4.4 s.
			Player.Wait(1.6f);
			Assert.Equal(UILoopButtonState.Filled, loops[0].State);
			Assert.True(loops.All(l => l.m_Button.interactable));
			Assert.True(BirdGlows(0));
			Player.Wait(1f);
			Assert.False(BirdGlows(0));

			// The loop's second pass, two seconds after the first: silent where the capture was, then the note again.
			Player.Wait(1.3f);
			// Windows measured from start: 3.6 to 3.9 s is silent, and 4.05 to 4.35 s is at 131
			// Hz.
			Assert.Equal(0f, Peak(m_Blocks.Skip(start + BlockAt(3.6)).Take(BlockAt(0.3))));
			Assert.Equal(131f, Pitch(m_Blocks.Skip(start + BlockAt(4.05)).Take(BlockAt(0.3))), 0);
			Assert.True(BirdGlows(0));

			Player.Click("Loop 1");
			Player.Wait(0.5f);
			// A second click clears the loop, its sound and the bird's glow.
			Assert.Equal(UILoopButtonState.Empty, loops[0].State);
			Assert.Equal(0f, Peak(m_Blocks.Skip(m_Blocks.Count - 20)));
			Assert.False(BirdGlows(0));
			Assert.Empty(m_Errors);
		}

		[Fact]
		public void CancellingAPrimedLoopFreesTheOtherButtonsAndTheMainSynthPlays()
		{
			Player.Click("Loop 2");
			// A second click while primed cancels the priming.
			Player.Click("Loop 2");
			Assert.True(m_Controller.m_LoopButtons.All(l => l.State == UILoopButtonState.Empty && l.m_Button.interactable));

			Player.Pointer("down", 0, "Left Musical Grid", kC4);
			Player.Wait(0.5f);
			Assert.Equal(1, m_Controller.m_AudioController.m_MainSynth.ActiveNoteCount);
			Assert.True(Peak(m_Blocks.Skip(m_Blocks.Count - 10)) > 0.2f);
		}

		[Fact]
		public void AnEnvelopeButtonGivesTheMainSynthItsEnvelope()
		{
			Player.Click("Pluck");
			EnvelopeSettings envelope = m_Controller.m_AudioController.m_MainSynth.EnvelopeSettings;
			// Checked right after the click, before any note plays.
			Assert.Equal(new[] { 5f, 250f, 0.6f }, new[] { envelope.m_AttackDurationMS, envelope.m_ReleaseDurationMS, envelope.m_SustainAmplitude });

			Player.Pointer("down", 0, "Left Musical Grid", kC4);
			Player.Wait(0.5f);
			// The held level peaks at 0.18 to three decimals; 0.5 s after release, longer than the
			// 250 ms release, the mix is silent.
			Assert.Equal(0.18f, Peak(m_Blocks.Skip(m_Blocks.Count - 10)), 3);
			Player.Pointer("up", 0, "Left Musical Grid", kC4);
			Player.Wait(0.5f);
			Assert.Equal(0f, Peak(m_Blocks.Skip(m_Blocks.Count - 10)));
		}

		[Fact]
		public void TheInstructionsPlayOnTheFirstVisitOnly()
		{
			Assert.NotNull(GameObject.Find("Left Instruction Pointer"));
			Assert.NotNull(GameObject.Find("Right Instruction Pointer"));
			Player.Wait(2f);
			Assert.Null(GameObject.Find("Left Instruction Pointer"));

			// Re-entering Flock in the same run shows no instruction.
			SceneTransitionManager.SharedTransitionManager.TransitionToScene("Flock");
			Player.Wait(1f);
			Assert.Null(GameObject.Find("Left Instruction Pointer"));
			Assert.Empty(m_Errors);
		}
	}
}
