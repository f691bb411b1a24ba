/*
 * Owns the birds and routes input between the path drawer, the selected bird and the draw canvas
 * UI. Awake creates every bird, gives each its depth offset, octave, beat denominator and volume,
 * selects the default bird and pushes the draw canvas. Path drawer callbacks always go to the
 * selected bird. Canvas callbacks change the selection, playback, beat division or scale of that
 * bird. Bird step events are mapped back to a bird index for the UI.
 */
using System.Collections;
using UnityEngine;
using WELSAVAN.UI;

namespace Bird.Draw {
	public class DrawController : MonoBehaviour, IPathDrawerResponder, IDrawCanvasControllerResponder, IDrawCanvasControllerDataSource, ISceneTransitionResponder {
		// Birds

		[Header ("Birds")]
		public int m_BirdCount;
		public int m_DefaultBirdIndex;
		private Bird[] m_Birds;
		private int m_SelectedBirdIndex;

		Bird SelectedBird {
			get { return m_Birds [m_SelectedBirdIndex]; }
		}

		// Drawer

		[Header ("Path Drawing")]
		public PathDrawer m_PathDrawer;

		// Audio

		[Header ("Audio")]
		public AudioController m_AudioController;
		public float[] m_BirdAmplitudes;
		public MusicalScale[] m_MusicalScales;

		// UI

		[Header ("UI")]
		public UINavigationController m_NavigationController;

		[HideInInspector]
		public UIDrawCanvasController m_DrawCanvasController;

		public InstructionPointer m_InstructionPointer;

		// Init

		private void Awake() {
			m_Birds = new Bird[m_BirdCount];

			for (int i = 0; i < m_BirdCount; i++) {
				// Model
				var offset = i * 0.1f;
				var bird = Bird.Create(offset);
				bird.transform.SetParent(transform);

				// Path
				bird.m_PathSegmentDistance = m_PathDrawer.m_PathSegmentDistance;

				// Music Generator
				var octave = m_BirdCount - 1 - i;
				bird.InitMusicalSequenceGenerator(octave);

				// Audio
                var beatDenominatorIndex = i;
                // Bird 0 uses the second-to-last beat denominator, and the others use their own
                // index. With 5 denominators, bird 0 takes index 3 and bird 1 takes index 1.
                if (beatDenominatorIndex == 0) {
                    beatDenominatorIndex = m_AudioController.m_BeatDenominators.Length - 2;
                }
				var defaultBeatDenominator = m_AudioController.BeatDenominatorAtIndex(beatDenominatorIndex).m_BeatsPerStep;
				bird.InitStepSequencer(m_AudioController.m_Metronome, m_AudioController.m_SoundBank, defaultBeatDenominator);
				bird.OnBirdAdvancedStep += OnBirdAdvancedStep;

				// The amplitude array is indexed per bird, so it needs at least m_BirdCount
				// entries.
				bird.m_StepSequencer.AudioSource.volume = m_BirdAmplitudes[i];

				// Register
				m_Birds[i] = bird;
			}

			m_SelectedBirdIndex = m_DefaultBirdIndex;
			// Only the default bird is marked selected; the others keep their prefab colours until
			// a selection change animates them.
			SelectedBird.SetSelected(true);

			// The canvas reference is set only inside this callback. The handlers below that use
			// m_DrawCanvasController rely on it having run.
			m_NavigationController.PushCanvasController("UIDrawCanvasController", delegate(UICanvasController canvasController) {
				var drawCanvasController = (UIDrawCanvasController)canvasController;
				drawCanvasController.Init(m_BirdCount, m_SelectedBirdIndex);

				drawCanvasController.m_Responder = this;
				drawCanvasController.m_DataSource = this;

				m_DrawCanvasController = drawCanvasController;
			});
		}

        // Bird Step Sequencer Delegate

        public void OnBirdAdvancedStep(Bird bird, int step) {
            // Birds are identified by reference, since the step event carries the bird and the UI
            // works by index.
            var index = System.Array.IndexOf(m_Birds, bird);

            if (index == -1) {
                Debug.LogError("Cannot find bird index.");
                return;
            }

            m_DrawCanvasController.OnBirdAdvancedStep(index);
        }

		// Path Drawer Responder

		public void OnPathBegan(Vector3 origin) {
			var currentBird = SelectedBird;
			currentBird.BeginPath(origin);
			// The canvas is told drawing has started and which bird's path changed; completion and
			// cancellation send the matching updates.
			m_DrawCanvasController.DrawingInProgress = true;

			m_DrawCanvasController.OnSelectedBirdPathChanged(currentBird, m_SelectedBirdIndex);
		}

		public void OnPathUpdated(ContinuousBezierPath path) {
			var currentBird = SelectedBird;
			currentBird.UpdatePath(path);
		}

		public void OnPathCompleted() {
			var currentBird = SelectedBird;
			currentBird.CompletePath();
			m_DrawCanvasController.DrawingInProgress = false;

			m_DrawCanvasController.OnSelectedBirdPathChanged(currentBird, m_SelectedBirdIndex);
		}

		public void OnPathCancelled() {
			var currentBird = SelectedBird;
			currentBird.CancelPath();
			m_DrawCanvasController.DrawingInProgress = false;

			m_DrawCanvasController.OnSelectedBirdPathChanged(currentBird, m_SelectedBirdIndex);
		}

		public void OnPathSegmentBegan(Vector3 position) {
			var currentBird = SelectedBird;
			currentBird.BeginPathSegment (position);
		}

		public void OnPathSegmentUpdated(BezierCurve curve) {
			var currentBird = SelectedBird;
			currentBird.UpdatePathSegment (curve);
		}

		public void OnPathSegmentCompleted() {
			var currentBird = SelectedBird;
			currentBird.CompletePathSegment ();
		}

		public void OnPathSegmentCancelled() {
			var currentBird = SelectedBird;
			currentBird.CancelPathSegment ();
		}

		// Draw Canvas Controller Responder

		public void OnSelectBird(int index) {
			// Switching birds mid-stroke would send the rest of the stroke's callbacks to a
			// different bird, so selection is refused while a touch is being tracked.
			if (m_PathDrawer.DrawingInProgress) {
				Debug.Log ("Cannot select bird whilst drawing.");
				return;
			}

			if (index == m_SelectedBirdIndex) {
				return;
			}

			var previousBird = SelectedBird;
			previousBird.SetSelected (false);

			m_SelectedBirdIndex = index;
			var currentBird = SelectedBird;
			currentBird.SetSelected (true);
		}

		public void OnTogglePlayback() {
			var currentBird = SelectedBird;

			if (currentBird.m_StepSequencer.IsPlaying) {
				currentBird.Stop();
			} else {
				currentBird.Play();
			}
		}

		public void OnToggleBeatDivision() {
			var currentBird = SelectedBird;
			// The audio controller picks the denominator after the current one. The
			// BeatDenominator setter then retimes and realigns the bird.
			var nextBeatDenominator = m_AudioController.NextBeatDenominator(currentBird.BeatDenominator).m_BeatsPerStep;
			currentBird.BeatDenominator = nextBeatDenominator;
		}

		public void OnToggleMusicalScale() {
			var currentBird = SelectedBird;
			var index = System.Array.IndexOf(m_MusicalScales, currentBird.m_MusicalSequenceGenerator.m_MusicalScale);
			// The next scale wraps around. If the current scale is not in the array, IndexOf gives
			// -1, so (−1 + 1) % n selects the first scale.
			currentBird.SetMusicalScale(m_MusicalScales[(index + 1) % m_MusicalScales.Length]);
		}

		// Draw Canvas Controller Datasource

		public Bird CurrentlySelectedBird() {
			return SelectedBird;
		}

		public Sprite IconForBeatDenominator(int beatDenominator) {
			return m_AudioController.IconForBeatDenominator (beatDenominator);
		}

		// Scene Transition Responder

		public void OnSceneTransitionComplete() {
			// The stored key limits the instruction to the first completed scene transition on
			// this device.
			if (!PlayerPrefs.HasKey ("SkyInstructionShown")) {
				PlayerPrefs.SetInt ("SkyInstructionShown", 1);

				PlayInstruction ();
			}
		}

		private void PlayInstruction() {
			StartCoroutine (PlayInstructionRoutine ());
		}

		private IEnumerator PlayInstructionRoutine() {
			// A short pause before the pointer starts, after the transition has finished.
			yield return new WaitForSeconds (0.3f);

			m_InstructionPointer.Play ();
		}
	}
}
