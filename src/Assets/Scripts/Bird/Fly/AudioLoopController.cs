using System.Collections.Generic;
using WELSAVAN.Loopa;
using UnityEngine;

namespace Bird.Fly {
    /// <summary>
    /// Pairs one AudioLoop with its own synth and keeps the list of note events captured into that
    /// loop. It serves as the loop's data source, treating decay as done when the synth has no
    /// active notes. It is also the loop's responder. Capture methods stamp each event with the
    /// loop's current write position. During playback, Update raises each event once when the read
    /// position passes it. After a wrap, signalled from the audio thread by a flag, it resets those
    /// marks for the next pass. Init must run before capture or Update use the event list.
    /// </summary>
    public class AudioLoopController : MonoBehaviour, IAudioLoopDataSource, IAudioLoopResponder {

        public AudioSource m_AudioSource;

        public Loopa m_Synth;

        public AudioLoop m_Loop;

        public IAudioLoopControllerResponder m_Responder;

        private List<AudioLoopCaptureEvent> m_LoopEventSequence;

        public void Init( float loopDuration, Loopa synthTemplate ) {
            m_Loop.Init(loopDuration);
            // Copies the sound bank and envelope settings from the template, so the loop synth
            // sounds like the one it replaces.
            MirrorSynthConfiguration(synthTemplate);

            m_LoopEventSequence = new List<AudioLoopCaptureEvent>();
        }

        void Update() {
            if ( m_Loop.IsPlaying ) {
                // Handle playback looped
                if ( m_HandlePlaybackLoopedOnMainThread ) {
                    foreach ( AudioLoopCaptureEvent loopEvent in m_LoopEventSequence ) {
                        if ( loopEvent.m_Reported == false ) {
                            m_Responder.OnAudioLoopPlaybackEvent(loopEvent);
                            loopEvent.m_Reported = true;
                        }
                        loopEvent.m_Reported = false;
                    }
                    m_HandlePlaybackLoopedOnMainThread = false;
                }

                // Raise capture events
                float loopTime = m_Loop.Time01;
                foreach (AudioLoopCaptureEvent captureEvent in m_LoopEventSequence ) {
                    if ( captureEvent.m_Reported == false ) {
                        // Each event fires on the first frame whose loop time reaches its stamp.
                        // Because frames are discrete, it can fire slightly late but never twice
                        // in a pass.
                        if ( loopTime >= captureEvent.m_Time01 ) {
                            m_Responder.OnAudioLoopPlaybackEvent(captureEvent);
                            captureEvent.m_Reported = true;
                        }
                    }
                }
            }
        }

        public bool au_HasDecayed() {
            // Decay counts as finished once the loop synth has no sounding notes.
            return m_Synth.ActiveNoteCount == 0;
        }

        public void au_OnCaptureReachedLoopDuration() {
            // Turns the loop synth's control flag off once capture is complete; CaptureLoop turns
            // it back on for the next take.
            m_Synth.m_ControlEnabled = false;
            if ( m_Responder != null ) {
                m_Responder.au_OnAudioLoopCaptured();
            }
        }

        /// <summary>
        /// Written on the audio thread and consumed in Update, so the responder is only called on
        /// the main thread.
        /// </summary>
        private bool m_HandlePlaybackLoopedOnMainThread;
        public void au_OnPlaybackLooped() {
            m_HandlePlaybackLoopedOnMainThread = true;
        }

        private void MirrorSynthConfiguration (Loopa synth) {
            m_Synth.SoundBank = synth.SoundBank;
            m_Synth.EnvelopeSettings = synth.EnvelopeSettings;
        }

        // Capture
        
        public void CaptureLoop() {
            // Re-enables the synth's control flag before recording, in case an earlier capture
            // turned it off.
            m_Synth.m_ControlEnabled = true;
            m_Loop.CaptureLoop();
        }

        public void StopCapturingLoop() {
            m_Loop.StopCapturingLoop();
        }

        public void ClearLoop() {
            m_Loop.ClearLoop();
            // Unreported NoteOffs are raised before the list is discarded. Birds switched on by a
            // replayed NoteOn would otherwise stay lit.
            foreach ( AudioLoopCaptureEvent loopEvent in m_LoopEventSequence ) {
                // Free up any emitters that remain on because of pending NoteOff events
                if ( loopEvent.m_Type == AudioLoopCaptureEventType.NoteOff && loopEvent.m_Reported == false ) {
                    m_Responder.OnAudioLoopPlaybackEvent(loopEvent);
                }
            }
            m_LoopEventSequence.Clear();
        }

        public void CaptureNoteOnForBird (int birdIndex) {
            // Called while capturing, so Time01 is the loop's write position.
            AudioLoopCaptureEvent captureEvent = new AudioLoopCaptureEvent(AudioLoopCaptureEventType.NoteOn, birdIndex, m_Loop.Time01 );
            m_LoopEventSequence.Add(captureEvent);
        }

        public void CaptureNoteOffForBird (int birdIndex) {
            AudioLoopCaptureEvent captureEvent = new AudioLoopCaptureEvent(AudioLoopCaptureEventType.NoteOff, birdIndex, m_Loop.Time01);
            m_LoopEventSequence.Add(captureEvent);
        }

        public void CaptureNoteOffForBirdAtTime (int birdIndex, float time01 ) {
            // Takes an explicit time; AudioController uses 1 to close notes at the loop's end.
            AudioLoopCaptureEvent captureEvent = new AudioLoopCaptureEvent(AudioLoopCaptureEventType.NoteOff, birdIndex, time01 );
            m_LoopEventSequence.Add(captureEvent);
        }
    }
}
