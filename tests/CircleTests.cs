/*
 * Plays the Circle scene through Player pointer events and waits, plus raw Engine mouse frames,
 * and checks towers, flocks, camera, canvases and the recorded audio blocks. The constructor
 * starts a fresh scene for each test. Focus clicks a tower into view before the tower tests read
 * its sequencer, flock and buttons, and Hold drives the tower canvas buttons that come up with it.
 * Columns serves as both the data source and the responder of a bare CirclingInput and records the
 * calls it receives.
 */
using System.Collections.Generic;
using System.Linq;
using Bird.Circle;
using UnityEngine;
using Xunit;

namespace Bird.Tests
{
	using Player = Bird.Player.Player;

	public class CircleTests : EngineTest
	{
		public CircleTests()
		{
			new Player().Start("Circle");
		}

		static TowerController Tower(string name)
		{
			return GameObject.Find(name).GetComponent<TowerController>();
		}

		// A click on the tower's world button, at its place on the screen.
		static TowerController Focus(string name, float x)
		{
			// Waits 0.5 s first, then sends the three phases in order to the tower's Button child,
			// all at (x, 371).
			Player.Wait(0.5f);
			foreach (string phase in new[] { "down", "up", "click" })
			{
				Player.Pointer(phase, 0, name + "/Button", new Vector2(x, 371f));
			}
			return Tower(name);
		}

		static void Hold(string button, float seconds)
		{
			// Presses and releases at one fixed point with the hold time between; 0 s gives a
			// press and a release with no wait.
			Player.Pointer("down", 0, button, new Vector2(1180f, 360f));
			Player.Wait(seconds);
			Player.Pointer("up", 0, button, new Vector2(1180f, 360f));
		}

		static int SelectedBirds()
		{
			// Counts the birds in every scene object whose selected marker is active, so a second
			// selected bird anywhere shows up.
			return Object.FindObjectsOfType<Circle.Bird>().Count(b => b.m_SelectedContent.activeSelf);
		}

		sealed class Columns : MonoBehaviour, ICirclingInputDataSource, ICirclingInputResponder
		{
			/// <summary>
			/// Each selection and deselection in the order received; moves are not recorded.
			/// </summary>
			public readonly List<string> m_Calls = new List<string>();

			public int NumberOfColumns()
			{
				return 4;
			}

			public void OnColumnSelected(int column)
			{
				m_Calls.Add("selected " + column);
			}

			public void OnColumnMoved(int column, Vector3 delta)
			{
			}

			public void OnColumnDeselected(int column)
			{
				m_Calls.Add("deselected " + column);
			}
		}

		[Fact]
		public void CirclingInputDeselectsAColumnPressedAndReleasedWithinAFrame()
		{
			Player.Wait(0.05f);
			var gameObject = new GameObject("Circling Input");
			// The object stays inactive while the fields are set, so the components enable only
			// once the camera, viewport and both interface objects are in place.
			gameObject.SetActive(false);
			Columns columns = gameObject.AddComponent<Columns>();
			CirclingInput input = gameObject.AddComponent<CirclingInput>();
			input.m_Camera = Camera.main;
			input.m_ViewportRect = new Rect(0f, 0f, 1f, 1f);
			input.m_DataSourceObject = gameObject;
			input.m_ResponderObject = gameObject;
			gameObject.SetActive(true);

			for (int click = 0; click < 2; click++)
			{
				// Down and up are both set before the single frame runs, so each press and release
				// falls in one frame; each of the two must still give a select and then a deselect
				// of column 3.
				Engine.SetMouse(new Vector2(1000f, 360f), true);
				Engine.SetMouse(new Vector2(1000f, 360f), false);
				Engine.RunFrame();
			}

			Assert.Equal(new[] { "selected 3", "deselected 3", "selected 3", "deselected 3" }, columns.m_Calls);
			Assert.Empty(m_Errors);
		}

		[Fact]
		public void TowersPlayOnceTheSoundBanksLoadAndEachFlockTurnsOnceASequence()
		{
			Player.Wait(0.05f);
			TowerController[] towers = { Tower("Tower1"), Tower("Tower2"), Tower("Tower3") };
			Assert.All(towers, t => Assert.False(t.m_StepSequencer.IsPlaying));

			// Runs frames until all three sequencers play, bounded by 1 s of game time so a bank
			// that never loads fails the assert below instead of looping.
			while (!towers.All(t => t.m_StepSequencer.IsPlaying) && Time.time < 1f)
			{
				Engine.RunFrame();
			}
			Assert.All(towers, t => Assert.True(t.m_StepSequencer.IsPlaying && t.m_StepSequencer.SoundBank.IsLoaded));

			// 120 beats a minute: Tower2's sequence of 6 steps lasts 3 s, the others' 8 beats 4 s.
			Player.Wait(3f);
			// Each flock must face its direction to within half a degree.
			Assert.True(Vector3.Angle(Vector3.forward, towers[1].m_Flock.transform.forward) < 0.5f);
			Assert.True(Vector3.Angle(Vector3.right, towers[0].m_Flock.transform.forward) < 0.5f);
			Assert.True(Vector3.Angle(Vector3.right, towers[2].m_Flock.transform.forward) < 0.5f);
			Assert.Empty(m_Errors);
		}

		[Fact]
		public void ClickingATowerFocusesItsCameraCanvasAndFirstBird()
		{
			TowerController tower = Focus("Tower2", 640f);

			Camera camera = Camera.main;
			Assert.Equal(tower.m_CameraAngle.transform.position, camera.transform.position);
			// 6 × 720 / 1280 / 2 = 1.6875 for the focused tower.
			Assert.Equal(6f * 720f / 1280f / 2f, camera.orthographicSize);
			Assert.NotNull(GameObject.Find("UI/UITowerCanvasController(Clone)/Raise"));
			Assert.Null(GameObject.Find("UICircleCanvasController(Clone)"));
			Assert.Equal(0, tower.m_Flock.SelectedBird.Step);
			Assert.True(tower.m_Flock.SelectedBird.m_SelectedContent.activeSelf);
			Assert.Equal(1, SelectedBirds());
			// The world button is disabled while its tower is focused; the Back test checks that
			// it comes back.
			Assert.False(tower.m_WorldButton.enabled);
			Assert.Empty(m_Errors);
		}

		[Fact]
		public void HoldingRaiseAndLowerMovesTheBirdWithinBoundsAndSetsTheNoteAtItsStep()
		{
			TowerController tower = Focus("Tower1", 213f);
			var steps = new List<int>();
			// Added after Focus and after the base handler, so steps[k] is the step playing when
			// m_Blocks[start + k] was mixed.
			Engine.AudioBlockMixed += block => steps.Add(tower.m_StepSequencer.CurrentStep);
			int start = m_Blocks.Count;

			// A zero-length hold still presses and releases ChangeBird, which moves the selection
			// to the bird at step 1.
			Hold("ChangeBird", 0f);
			Circle.Bird bird = tower.m_Flock.SelectedBird;
			Assert.Equal(1, bird.Step);
			Assert.Equal(1, SelectedBirds());

			// A pulse on the press, then one each 0.2 s, up to the top height (4) and no further.
			Hold("Raise", 0.3f);
			Assert.Equal(1, bird.Height);
			// Two more seconds would pass 4, so this checks the cap: height 4 puts the target at
			// local y 3 and the integrated body within 0.05 of it.
			Hold("Raise", 2f);
			Assert.Equal(4, bird.Height);
			Assert.Equal(3f, bird.m_TargetTransform.localPosition.y);
			Assert.True(Mathf.Abs(bird.m_Integrator.transform.position.y - 3f) < 0.05f);
			// Height 4 gives the scale note four above C4, stored at step 1.
			NoteIdentifier note = tower.m_MusicalScale.NoteAtIndex(4, NoteIdentifier.C4);
			Assert.Equal(new[] { (WELSAVAN.Stepp.NoteId)note }, tower.m_StepSequencer.Sequence.NotesForStepNonAlloc(1));

			Player.Wait(4f);
			// The first audible block since start must have been mixed while step 1 played.
			int first = Enumerable.Range(start, m_Blocks.Count - start).First(i => Peak(new[] { m_Blocks[i] }) > 0f);
			Assert.Equal(1, steps[first - start]);

			Hold("Lower", 2f);
			Assert.Equal(-1, bird.Height);
			Assert.Equal(0f, bird.m_TargetTransform.localPosition.y);
			Assert.Empty(tower.m_StepSequencer.Sequence.NotesForStepNonAlloc(1));
			Player.Wait(0.5f);
			// After 0.5 s for the change to settle, 4 s of blocks, a full 8-beat sequence at 120
			// beats a minute, must be silent.
			int silence = m_Blocks.Count;
			Player.Wait(4f);
			Assert.Equal(0f, Peak(m_Blocks.Skip(silence)));
			Assert.Empty(m_Errors);
		}

		[Fact]
		public void BackPopsTheTowerCanvasDeselectsTheBirdAndReturnsTheCamera()
		{
			TowerController tower = Focus("Tower3", 1067f);
			Player.Click("Back");
			Player.Wait(0.1f);

			CameraAngle mainAngle = Object.FindObjectOfType<CameraController>().m_MainCameraAngle;
			Assert.Equal(mainAngle.transform.position, Camera.main.transform.position);
			// 18 × 720 / 1280 / 2 = 5.0625, the main view's size.
			Assert.Equal(18f * 720f / 1280f / 2f, Camera.main.orthographicSize);
			Assert.Null(GameObject.Find("UITowerCanvasController(Clone)"));
			Assert.NotNull(GameObject.Find("UICircleCanvasController(Clone)"));
			Assert.Null(tower.m_Flock.SelectedBird);
			Assert.Equal(0, SelectedBirds());
			Assert.True(tower.m_WorldButton.enabled);
			Assert.Empty(m_Errors);
		}
	}
}
