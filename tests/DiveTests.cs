/*
 * Plays the Dive scene with raw mouse frames and Player pointer events, and checks nests, the
 * press pointer, diving birds, splash audio and the ClearAll button. The constructor starts the
 * scene and waits 0.5 s. Mouse runs one frame for each mouse state, so every change is seen in its
 * own frame. Press is a held frame followed by a released frame, and NestAt picks the one nest at
 * a grid index.
 */
using System.Linq;
using Bird.Dive;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Bird.Tests
{
	using Player = Bird.Player.Player;
	using DiveBird = Bird.Dive.Bird;

	public class DiveTests : EngineTest
	{
		// The screen centres of grid cells (2, 1) and (0, 0).
		static readonly Vector2 kCell21 = new Vector2(555f, 504f);
		static readonly Vector2 kCell00 = new Vector2(213f, 408f);

		public DiveTests()
		{
			new Player().Start("Dive");
			Player.Wait(0.5f);
		}

		static void Mouse(Vector2 position, bool held)
		{
			Engine.SetMouse(position, held);
			Engine.RunFrame();
		}

		static void Press(Vector2 position)
		{
			Mouse(position, true);
			Mouse(position, false);
		}

		static Nest NestAt(int x, int y)
		{
			// Single throws unless exactly one nest has that index.
			return Object.FindObjectsOfType<Nest>().Single(n => n.GridIndex.x == x && n.GridIndex.y == y);
		}

		static bool IsActive(Nest nest)
		{
			// A nest counts as active while any of its beat indicators shows.
			return nest.m_BeatIndicators.Any(i => i.gameObject.activeSelf);
		}

		[Fact]
		public void HoldingACellMakesANestWhoseBirdsDiveAndPlayTheirNote()
		{
			DiveSimulation simulation = Object.FindObjectOfType<DiveSimulation>();
			Mouse(kCell21, true);
			Player.Wait(1.2f);

			// 1.2 s held at 0.5 s a division is the third of the cycle 4, 3, 2, 1: two beats.
			DivePointer pointer = Object.FindObjectOfType<DivePointer>();
			Assert.True(Vector3.Distance(simulation.m_GridInput.WorldPositionForIndex(new Index2D { x = 2, y = 1 }), pointer.transform.position) < 0.01f);
			// 0.6 is 1.2 s of the 2 s that four 0.5 s divisions take: Lerp(1, 0.23, 0.6) = 0.538,
			// compared to two decimals.
			Assert.Equal(Mathf.Lerp(1f, 0.23f, 0.6f), pointer.m_FillImage.fillAmount, 2);
			Assert.Equal(new[] { 1f, 1f, 0f, 0f }, pointer.m_BeatIndicators.Select(i => i.m_GlowSprite.color.a));

			Mouse(kCell21, false);
			// Uses == rather than Assert.Null, since a destroyed Unity object compares equal to
			// null while the reference is still set.
			Assert.True(pointer == null);

			// The nest activates, and on its spawn beat, within a beat (0.5 s), a bird appears.
			DiveBird bird = null;
			// Allows up to 40 frames for the first bird to appear.
			for (int frame = 0; frame < 40 && bird == null; frame++)
			{
				Engine.RunFrame();
				bird = Object.FindObjectOfType<DiveBird>();
			}
			Assert.NotNull(bird);
			Nest nest = NestAt(2, 1);
			Assert.Equal(2, nest.m_BeatIndicators.Count(i => i.gameObject.activeSelf));
			float startY = bird.transform.position.y;
			Player.Wait(0.2f);
			var shown = new MaterialPropertyBlock();
			nest.m_ActiveNest.m_Renderer.GetPropertyBlock(shown);
			Assert.Equal(1f, shown.GetVector("_Color").w);
			Assert.True(nest.m_SpawnGlowAnimationTarget.localScale.x > 0f);
			// After 0.2 s the nest is fully opaque, its spawn glow has grown and the bird has
			// dropped by more than 0.3.
			Assert.True(bird.transform.position.y < startY - 0.3f);

			// The note sounds in the audio of the frame the bird reaches the water; the ripple shows the next frame.
			int splashBlock = m_Blocks.Count, nextBlock = m_Blocks.Count;
			// splashBlock trails by one frame: when the ripple appears after frame N, it holds the
			// block count from before frame N − 1, the frame in which the bird reaches the water.
			// Bounded at 90 frames.
			for (int frame = 0; frame < 90 && Object.FindObjectOfType<RippleEffect>() == null; frame++)
			{
				splashBlock = nextBlock;
				nextBlock = m_Blocks.Count;
				Engine.RunFrame();
			}
			Assert.Equal(0f, Peak(m_Blocks.Take(splashBlock)));
			Assert.True(Peak(m_Blocks.Skip(splashBlock)) > 0.1f);
			Assert.True(Object.FindObjectOfType<RippleEffect>().transform.position.y <= -2f);
			// The splash emits 12 particles; 0.4 s later the bird is gone.
			Assert.Equal(12, Object.FindObjectOfType<SplashEffect>().m_ParticleSystem.particleCount);
			Player.Wait(0.4f);
			Assert.True(bird == null);
			Assert.Empty(m_Errors);
		}

		[Fact]
		public void PressingANestRemovesItAndClearAllRemovesTheRest()
		{
			Press(kCell21);
			Press(kCell00);
			// Past the nests' first spawn (within a beat, 0.5 s) and its 0.3 s animation: removing a nest while that
			// animation runs logs errors (the animation's end highlights the nest's hidden beat indicators).
			Player.Wait(0.8f);
			Button clear = GameObject.Find("ClearAll").GetComponent<Button>();
			Assert.True(IsActive(NestAt(2, 1)) && IsActive(NestAt(0, 0)) && clear.interactable);

			// Pressing an active nest's cell removes only that nest; ClearAll stays usable while
			// another nest remains.
			Press(kCell21);
			Player.Wait(0.2f);
			Assert.False(IsActive(NestAt(2, 1)));
			Assert.True(IsActive(NestAt(0, 0)) && clear.interactable);

			Player.Click("ClearAll");
			Player.Wait(0.2f);
			Assert.False(IsActive(NestAt(0, 0)));
			// With no nest left, ClearAll is disabled.
			Assert.False(clear.interactable);
			Assert.Empty(m_Errors);
		}

		[Fact]
		public void APressWithTheMouseOverTheUIMakesNoNestAndAPressReleasedWithinAFrameMakesOne()
		{
			// While pointer kMouseLeftId is down on ClearAll, a press on the cell makes no nest;
			// the up comes afterwards, so the whole press happens over the UI.
			Player.Pointer("down", UnityEngine.EventSystems.PointerInputModule.kMouseLeftId, "ClearAll", kCell21);
			Press(kCell21);
			Player.Pointer("up", UnityEngine.EventSystems.PointerInputModule.kMouseLeftId, "ClearAll", kCell21);
			Player.Wait(0.8f);
			Assert.False(IsActive(NestAt(2, 1)));

			// Down and up are both set before one frame runs, and this press still makes a nest at
			// (2, 1).
			Engine.SetMouse(kCell21, true);
			Engine.SetMouse(kCell21, false);
			Engine.RunFrame();
			Press(kCell00);
			Player.Wait(0.8f);
			Assert.True(IsActive(NestAt(2, 1)) && IsActive(NestAt(0, 0)));
			Assert.Empty(m_Errors);
		}

		[Fact]
		public void TheInstructionPlaysOnTheFirstVisitOnly()
		{
			Assert.NotNull(GameObject.Find("Instruction Pointer"));
			Player.Wait(1.5f);
			Assert.Null(GameObject.Find("Instruction Pointer"));

			// A second entry to Dive in the same run shows no instruction.
			SceneTransitionManager.SharedTransitionManager.TransitionToScene("Dive");
			Player.Wait(0.5f);
			Assert.Null(GameObject.Find("Instruction Pointer"));
			Assert.Empty(m_Errors);
		}
	}
}
