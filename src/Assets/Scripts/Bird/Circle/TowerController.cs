/*
 * Ties one step sequencer to one circling flock. Each sequencer step is a bird, the flock turns
 * once per pass through the sequence, and a bird's height level sets the note at its step.
 * Clicking the tower's world button focuses it, which selects the first bird and tells the
 * responder. The tower canvas then raises, lowers or changes the bird, and Back returns to the
 * default state.
 */
using WELSAVAN.Stepp;
using WELSAVAN.UI;
using System.Collections.Generic;
using UnityEngine;

namespace Bird.Circle {

	using Parameters = Dictionary<string, object>;

	public class TowerController : MonoBehaviour, ITowerCanvasControllerResponder {

		enum TowerState { Default, Focussed };

		[Header("Scene")]
        public CirclingFlock m_Flock;
		public CameraAngle m_CameraAngle;
		public WorldButton m_WorldButton;

		[Header("Audio")]
		public StepSequencer m_StepSequencer;
		public MusicalScale m_MusicalScale;

		[Header("UI")]
		public UINavigationController m_NavigationController;

		// Callbacks
		public ITowerControllerResponder m_Responder;
		TowerState m_State;
		/// <summary>
		/// Focussed disables the world button and selects the first bird; Default re-enables the
		/// button and clears the selection.
		/// </summary>
		TowerState State {
			get { return m_State; }
			set {
				m_State = value;
				m_WorldButton.enabled = m_State == TowerState.Default;

				if (m_State == TowerState.Focussed) {
					m_Flock.SelectFirstBird();
				} else {
					m_Flock.DeselectBird();
				}
			}
		}

		public void Init(Metronome sharedMetronome) {
			m_StepSequencer.ShareMetronome(sharedMetronome);

			int numberOfBirds = m_StepSequencer.NumberOfSteps;
			m_Flock.InstantiateFlock(numberOfBirds);

			// Example: 120 BPM gives 0.5 s per beat, and 16 steps of 1 beat make 8 s per
			// revolution, so the flock turns at 7.5 rotations per minute.
			float secondsPerBeat = 60f / sharedMetronome.BeatsPerMinute;
			float secondsPerRevolution = secondsPerBeat * (m_StepSequencer.NumberOfSteps * m_StepSequencer.NumberOfBeatsPerStep);
			float revolutionsPerMinute = 60 / secondsPerRevolution;

			m_Flock.m_RotationsPerMinute = revolutionsPerMinute;

			AddButtonListeners();
		}

        private void Update() {
            if (m_StepSequencer.IsPlaying) {
                m_Flock.Rotate();
            }
        }

        private void OnDestroy() {
			RemoveButtonListeners();
		}

		private void AddButtonListeners() {
			m_WorldButton.OnClick += OnTowerPressed;
		}

		private void RemoveButtonListeners() {
			m_WorldButton.OnClick -= OnTowerPressed;
		}

		private void OnTowerPressed(WorldButton button, Parameters userInfo) {
			State = TowerState.Focussed;
			if (m_Responder != null) {
				m_Responder.OnTowerFocusPressed(this);
			}
		}

		public void OnRaiseBirdPressed() {
			if (m_Flock.RaiseSelectedBird()) {
                UpdateSequencerForBird(m_Flock.SelectedBird);
            }
		}

		public void OnLowerBirdPressed() {
			if (m_Flock.LowerSelectedBird()) {
				UpdateSequencerForBird(m_Flock.SelectedBird);
			}
		}

        public void OnChangeSelectedBirdPressed() {
            m_Flock.SelectBirdAtNextStep();
        }

		public void OnBackPressed() {
			State = TowerState.Default;
			if (m_Responder != null) {
				m_Responder.OnTowerLeavePressed(this);
			}
		}

		public void Play() {
			m_StepSequencer.Play();
			// Resetting the rotation when playback starts keeps the flock's angle in step with the
			// sequence position.
			m_Flock.ResetRotation();
		}

		private void UpdateSequencerForBird(Bird bird) {
			int step = bird.Step;
			int noteIndex = bird.Height;

			// Level -1 means silence, so all notes at the step are removed. Levels 0 and up pick
			// that scale degree from the bird's root note.
			if (noteIndex >= 0) {
				var note = m_MusicalScale.NoteAtIndex(noteIndex, bird.m_RootNote);
				ReplaceNoteAtStep(note, step);
			} else {
				SteppUtility.RemoveAllNotesAtStep(m_StepSequencer, step);
			}
		}

		private void ReplaceNoteAtStep(NoteIdentifier newNote, int step) {
			// Notes at the step are cleared first, so the new note replaces the old ones rather
			// than being added to them.
			SteppUtility.RemoveAllNotesAtStep(m_StepSequencer, step);
			m_StepSequencer.AddNoteAtStep((NoteId)newNote, step);
		}

    }

}
