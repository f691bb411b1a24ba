/*
 * Holds one recorded note on or off for a bird, with its position in the loop and a flag that
 * playback uses to raise it once per pass.
 */
using UnityEngine;

namespace Bird.Fly {
    public class AudioLoopCaptureEvent {
        public AudioLoopCaptureEventType m_Type;
        public int m_BirdIndex;
        public float m_Time01;
        public bool m_Reported;

        public AudioLoopCaptureEvent(AudioLoopCaptureEventType type, int birdIndex, float time01) {
            m_Type = type;
            m_BirdIndex = birdIndex;
            m_Time01 = time01;
            m_Reported = false;
        }
    }
}
