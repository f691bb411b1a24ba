/*
 * Records the audio that passes through this object's filter callback into a circular buffer of
 * fixed duration, then plays that buffer back in a loop. OnAudioFilterRead runs on Unity's audio
 * thread, and Init must be called before it does anything. CaptureLoop sets the capture flag. When
 * the buffer has been fully written, the loop switches to playback. It keeps writing the synth's
 * decaying tail until the data source reports that it has decayed. The responder is told, from the
 * audio thread, when capture reaches full length and each time playback wraps around.
 */
using System;
using UnityEngine;

namespace Bird.Fly {
    public class AudioLoop : MonoBehaviour {

        // Buffer
        public float m_LoopDuration;
        /// <summary>
        /// Created only in Init, so it is null until then.
        /// </summary>
        private AudioCircularBuffer m_Buffer;

        // Data source
        public GameObject m_DataSourceObject;
        private IAudioLoopDataSource m_DataSource;
        
        // Responder
        public GameObject m_ResponderObject;
        private IAudioLoopResponder m_Responder;

        /// <summary>
        /// Guards the audio callback until Init has built the buffer.
        /// </summary>
        private bool m_IsInitialized;
        private bool m_IsCapturing;
        /// <summary>
        /// Set once a full loop has been captured: incoming audio is still written into the buffer
        /// so notes ringing past the end carry over into the loop.
        /// </summary>
        private bool m_IsCapturingDecay;
        private bool m_HasContent;

        public bool IsCapturing {
            get {
                return m_IsCapturing;
            }
        }

        public bool IsPlaying {
            get {
                // True only after a completed capture, and false again while a new capture runs or
                // after ClearLoop.
                return !m_IsCapturing && m_HasContent == true;
            }
        }

        public float Time01 {
            get {
                // Reports the write position while recording and the read position while playing,
                // so captured events and playback share one timeline.
                if ( m_IsCapturing ) {
                    return m_Buffer.WriteIndex01;
                } else {
                    return m_Buffer.ReadIndex01;
                }
            }
        }

        /// <summary>
        /// Fixed at stereo; the audio callback rejects any other output layout.
        /// </summary>
        private int m_ChannelCount = 2;

        public void Init (float loopDuration) {
            m_LoopDuration = loopDuration;
            // The buffer length comes from the loop duration times the output sample rate, across
            // two channels.
            m_Buffer = new AudioCircularBuffer(m_LoopDuration, AudioSettings.outputSampleRate, m_ChannelCount);
            m_IsInitialized = true;
        }

        void Awake() {
            // A missing component is only logged here; nothing stops later calls from using the
            // null reference.
            m_DataSource = m_DataSourceObject.GetComponent<IAudioLoopDataSource>();
            if ( m_DataSource == null ) {
                Debug.LogError("AudioLoop data source is null.");
            }

            m_Responder = m_ResponderObject.GetComponent<IAudioLoopResponder>();
            if ( m_Responder == null ) {
                Debug.LogError("AudioLoop responder is null.");
            }
        }

        void OnAudioFilterRead(float[] bufferData, int bufferChannelCount) {
            if ( m_IsInitialized == false ) {
                return;
            }

            if ( bufferChannelCount != m_ChannelCount ) {
                Debug.LogErrorFormat("Output channel count ({0}) doesn't match audio loop channel count ({1}).", bufferChannelCount, m_ChannelCount);
                return;
            }

            if ( m_IsCapturing == true ) {
                // au_WriteFrom reports true once the buffer has been written to its full length.
                bool isFullyWritten = m_Buffer.au_WriteFrom(bufferData);
                if ( isFullyWritten ) {
                    m_IsCapturing = false;
                    m_IsCapturingDecay = true;
                    m_HasContent = true;
                    // The read index is rewound so playback, which starts on the next callback,
                    // begins at the loop's start.
                    m_Buffer.ResetReadIndex();
                    m_Responder.au_OnCaptureReachedLoopDuration();
                }
            } else {
                if ( m_IsCapturingDecay == true ) {
                    // The live block is written before the buffer is read into the same array. The
                    // decay tail is stored first, and then the array carries loop audio.
                    m_Buffer.au_WriteFrom(bufferData);
                    if ( m_DataSource.au_HasDecayed() ) {
                        m_IsCapturingDecay = false;
                    }
                }
                // Runs on every non-capturing callback, including before any content exists.
                au_ReadInto(bufferData);
            }
        }

        void au_ReadInto(float[] buffer) {
            bool hasLooped = m_Buffer.au_ReadInto(buffer);
            if ( hasLooped ) {
                m_Responder.au_OnPlaybackLooped();
            }
        }

        public void CaptureLoop() {
            // A second CaptureLoop while one is running is rejected and logged.
            if ( m_IsCapturing == true ) {
                Debug.LogError("Capture already in progress.");
                return;
            }
            // Clears any decay capture still running from the previous take before recording
            // again.
            m_IsCapturingDecay = false;
            m_IsCapturing = true;
        }

        public void StopCapturingLoop() {
            if ( m_IsCapturing == false ) {
                Debug.LogError("No capture in progress to cancel.");
                return;
            }
            // Only the capture flag is cleared here; m_HasContent and the buffer are left as they
            // are.
            m_IsCapturing = false;
        }

        public void ClearLoop() {
            // Resets every flag and the buffer, returning to the state right after Init.
            m_IsCapturing = false;
            m_IsCapturingDecay = false;
            m_HasContent = false;
            m_Buffer.Reset();
        }
    }

}
