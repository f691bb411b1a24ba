/*
 * Drives the flying scene. It creates one bird for each cell across two musical grids and turns
 * grid touches into three things: a flock target, bird glow, and synth notes. The left grid's
 * positions map onto the left half of the flock rectangle and the right grid's onto the right
 * half. Bird indices follow the same split. Replayed loop events relight birds through the audio
 * controller's event. Loop buttons are locked to the pressed one while priming. On the first scene
 * transition ever, instruction pointers play once, remembered in PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WELSAVAN.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Bird.Fly {
    public class FlyController : MonoBehaviour, IMusicalGridResponder, IUILoopButtonResponder, ISceneTransitionResponder {

        [Header("Objects")]
        public MusicalGrid m_LeftMusicalGrid;
        public MusicalGrid m_RightMusicalGrid;
        public AudioController m_AudioController;
        public Flock m_Flock;
        public UILoopButton[] m_LoopButtons;

        // UI
        [Header("UI")]
        public UINavigationController m_NavigationController;
        public InstructionPointer[] m_InstructionPointers;

        void Awake() {
            // Indices 0 to left count − 1 belong to the left grid, and the rest to the right grid.
            int numberOfBirds = m_LeftMusicalGrid.CellCount + m_RightMusicalGrid.CellCount;
            m_Flock.GenerateBirds(numberOfBirds);

            // Paired with the unsubscribe in OnDestroy so a destroyed controller is not called.
            m_AudioController.OnLoopPlaybackEvent += OnLoopPlaybackEvent;

            foreach (UILoopButton loopButton in m_LoopButtons) {
                loopButton.Init(m_AudioController);
                loopButton.m_Responder = this;
            }

            // The callback receives the created canvas controller and gives it the shared audio
            // controller.
            m_NavigationController.PushCanvasController("UIFlyCanvasController", (UICanvasController canvasController) => {
                UIFlyCanvasController flyCanvasController = (UIFlyCanvasController)canvasController;
                flyCanvasController.m_AudioController = m_AudioController;
            });
        }

        void OnDestroy() {
            m_AudioController.OnLoopPlaybackEvent -= OnLoopPlaybackEvent;    
        }

        public void OnMusicalGridBeginInput(MusicalGrid grid, int pointerId, NoteIdentifier note, Vector2 gridPosition01, GridIndex gridIndex) {
            Vector2 flockPosition = gridPosition01;
            // Squeezes the grid's 0–1 x into half the flock rectangle. For example, x 0.4 on the
            // right grid becomes 0.2 + 0.5 = 0.7.
            flockPosition.x *= 0.5f;

            if ( grid.Equals(m_RightMusicalGrid)) {
                flockPosition.x += 0.5f;
            }

            m_Flock.SetFlockTarget01(flockPosition);

            int birdIndex = GridIndexToBirdIndex(grid, gridIndex);
            m_Flock.SetBirdAtIndexEmitting(birdIndex, true);

            m_AudioController.NoteOnForBird(note, birdIndex);
        }

        public void OnMusicalGridChangeNote(MusicalGrid grid, int pointerId, NoteIdentifier fromNote, NoteIdentifier toNote, Vector2 gridPosition01, GridIndex fromGridIndex, GridIndex toGridIndex) {
            Vector2 flockPosition = gridPosition01;
            flockPosition.x *= 0.5f;

            if ( grid.Equals(m_RightMusicalGrid)) {
                flockPosition.x += 0.5f;
            }

            m_Flock.SetFlockTarget01(flockPosition);

            int fromBirdIndex = GridIndexToBirdIndex(grid, fromGridIndex);
            // The old bird and its note are released before the new ones start. During capture,
            // the pending list and recorded events then see NoteOff before NoteOn.
            m_Flock.SetBirdAtIndexEmitting(fromBirdIndex, false);

            int toBirdIndex = GridIndexToBirdIndex(grid, toGridIndex);
            m_Flock.SetBirdAtIndexEmitting(toBirdIndex, true);

            m_AudioController.NoteOffForBird(fromNote, fromBirdIndex);
            m_AudioController.NoteOnForBird(toNote, toBirdIndex);
        }

        public void OnMusicalGridEndInput(MusicalGrid grid, int pointerId, NoteIdentifier note, GridIndex gridIndex) {
            // Lifting a finger sends the flock target back to the origin.
            m_Flock.ResetFlockTarget();

            int birdIndex = GridIndexToBirdIndex(grid, gridIndex);
            m_Flock.SetBirdAtIndexEmitting(birdIndex, false);

            m_AudioController.NoteOffForBird(note, birdIndex);
        }

        private int GridIndexToBirdIndex(MusicalGrid grid, GridIndex gridIndex) {
            // Column-major flattening, offset for the right grid. For example, with 4 rows, column
            // 2 row 1 gives 9; on the right grid with 16 left cells it gives 25.
            int result = gridIndex.ToSingleDimension(grid.m_GridData.m_NumberOfRows);

            if ( grid.Equals(m_RightMusicalGrid)) {
                result += m_LeftMusicalGrid.CellCount;
            }

            return result;
        }

        void OnLoopPlaybackEvent(AudioLoopCaptureEvent capturedEvent) {
            bool isNoteOn = capturedEvent.m_Type == AudioLoopCaptureEventType.NoteOn;
            // Replayed NoteOn lights the bird and NoteOff dims it. This goes through the bird's
            // retain count, so live and replayed notes on the same bird balance.
            m_Flock.SetBirdAtIndexEmitting(capturedEvent.m_BirdIndex, isNoteOn);
        }
        
        public void OnLoopButtonPressed(UILoopButton pressedLoopButton) {
            // De-activate all other loop buttons while priming
            if ( pressedLoopButton.State == UILoopButtonState.Primed ) {
                foreach (UILoopButton loopButton in m_LoopButtons) {
                    // Only the pressed button stays interactable.
                    loopButton.m_Button.interactable = loopButton.Equals(pressedLoopButton);
                }
            }
            // Unlock all loop buttons
            else {
                SetAllLoopButtonsInteractable();
            }
        }

        public void OnEnterFilledState() {
            // Once a loop is filled, every button is unlocked again.
            SetAllLoopButtonsInteractable();
        }

        private void SetAllLoopButtonsInteractable() {
            foreach (UILoopButton loopButton in m_LoopButtons) {
                loopButton.m_Button.interactable = true;
            }
        }

        public void OnSceneTransitionComplete() {
            // The key is written before playing, so the instructions show only on the first
            // completed transition that finds no stored key.
            if ( PlayerPrefs.HasKey("FlockInstructionShown") == false ) {
                PlayerPrefs.SetInt("FlockInstructionShown", 1);
                PlayInstruction();
            }
        }

        private void PlayInstruction() {
            StartCoroutine(PlayInstructionRoutine());
        }

        private IEnumerator PlayInstructionRoutine() {
            // A short 0.3 second pause before all pointers start together.
            yield return new WaitForSeconds(0.3f);
            foreach (InstructionPointer instructionPointer in m_InstructionPointers) {
                instructionPointer.Play();
            }
        }

    }
}
