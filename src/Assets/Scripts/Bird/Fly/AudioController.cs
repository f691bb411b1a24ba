/*
 * Routes bird note on/off calls to whichever synth is active and, while a loop button is
 * capturing, also records each note into that loop. Priming a loop swaps the active synth to that
 * loop's own synth. The next NoteOn while primed starts the capture. A list of pending bird
 * indices tracks notes held during capture. When the loop becomes Filled, NoteOffAll closes each
 * of those notes at the loop's end time.
 */
using System;
using System.Collections.Generic;
using WELSAVAN.Loopa;
using UnityEngine;

namespace Bird.Fly {
    public class AudioController : MonoBehaviour {
    
        // Synth
        public Loopa m_MainSynth;

        /// <summary>
        /// Starts null, so the first assignment in Awake skips the forced NoteOffAll.
        /// </summary>
        private Loopa m_ActiveSynth;

        public Loopa ActiveSynth {
            get {
               return m_ActiveSynth; 
            }
            // Swapping synths first forces every note off on the outgoing synth. A note held
            // during the swap would otherwise keep sounding, because its later NoteOff goes to the
            // new synth.
            set {
                if ( m_ActiveSynth != null ) {
                    m_ActiveSynth.NoteOffAll(true);
                }
                m_ActiveSynth = value;
            }
        }

        // Loops
        [Header("Loops")]
        public float m_LoopDuration;

        private UILoopButton m_ActiveLoop;
        public  UILoopButton ActiveLoop {
            get {
                return m_ActiveLoop;
            }
        }

        public bool IsCapturingLoop {
            get {
                return m_ActiveLoop != null && m_ActiveLoop.State == UILoopButtonState.Capturing;
            }
        }

        /// <summary>
        /// Birds whose NoteOn was captured with no matching NoteOff yet. List.Remove drops only the
        /// first match, so a bird pressed twice stays listed once.
        /// </summary>
        private List<int> m_ActiveLoopPendingBirdIndices;

        public event Action<AudioLoopCaptureEvent> OnLoopPlaybackEvent;
        
        private void Awake() {
            m_ActiveLoopPendingBirdIndices = new List<int>();
            ActivateMainSynth();
        }

        // Synth

        public void ActivateMainSynth() {
            ActiveSynth = m_MainSynth;
        }

        public void NoteOnForBird(NoteIdentifier note, int birdIndex) {
            // The first note after priming starts the capture. The Capturing check below then sees
            // the new state and records this same note.
            if ( m_ActiveLoop != null && m_ActiveLoop.State == UILoopButtonState.Primed ) {
                m_ActiveLoop.StartCapture();
            }

            ActiveSynth.NoteOn( (NoteId)note );

            if ( m_ActiveLoop != null && m_ActiveLoop.State == UILoopButtonState.Capturing ) {
                m_ActiveLoop.CaptureNoteOnForBird(birdIndex);
                m_ActiveLoopPendingBirdIndices.Add( birdIndex );
            }
        }

        public void NoteOffForBird(NoteIdentifier note, int birdIndex) {
            ActiveSynth.NoteOff( (NoteId)note );

            if ( m_ActiveLoop != null && m_ActiveLoop.State == UILoopButtonState.Capturing ) {
                m_ActiveLoop.CaptureNoteOffForBird(birdIndex);
                m_ActiveLoopPendingBirdIndices.Remove( birdIndex );
            }
        }

        public void NoteOffAll(bool force = false) {
            ActiveSynth.NoteOffAll(force);

            // Only after the loop has turned Filled: each still-held bird gets a NoteOff at time
            // 1, the end of the loop, so its replayed note is closed. The list is then emptied.
            if ( m_ActiveLoop != null && m_ActiveLoop.State == UILoopButtonState.Filled ) {
                foreach ( int birdIndex in m_ActiveLoopPendingBirdIndices ) {
                    m_ActiveLoop.CaptureNoteOffForBirdAtTime( birdIndex, 1f);
                }
                m_ActiveLoopPendingBirdIndices.Clear();
            }
        }

        public void ApplyEnvelopeSettingsToMainSynth(EnvelopeSettings newSettings) {
            // Only attack, release and sustain are copied, onto the settings object read from the
            // main synth. Other envelope fields are left as they were.
            EnvelopeSettings targetSettings = m_MainSynth.EnvelopeSettings;
            targetSettings.m_AttackDurationMS = newSettings.m_AttackDurationMS;
            targetSettings.m_ReleaseDurationMS = newSettings.m_ReleaseDurationMS;
            targetSettings.m_SustainAmplitude = newSettings.m_SustainAmplitude;
        }

        // Loops

        public void PrimeLoopCapture( UILoopButton loop, AudioLoopController loopController ) {
            m_ActiveLoop = loop;
            // Goes through the ActiveSynth setter, so any notes still held on the previous synth
            // are forced off.
            ActiveSynth = loopController.m_Synth;
        }

        public void CancelLoopCapture() {
            // Dropping the loop reference stops all capture recording, and the main synth takes
            // over again.
            m_ActiveLoop = null;
            ActivateMainSynth();
        }

        public void RaiseLoopPlaybackEvent(AudioLoopCaptureEvent captureEvent) {
            // The null check covers the case where nothing has subscribed yet.
            if ( OnLoopPlaybackEvent != null ) {
                OnLoopPlaybackEvent(captureEvent);
            }
        }

    }
}
