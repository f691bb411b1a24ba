using System;
using UnityEngine;

namespace WELSAVAN.Stepp
{
    /// <summary>
    /// Counts beats in audio frames. The first beat falls on the first frame after a start or reset.
    /// A shared metronome (m_IsShared) advances once per buffer, told apart by its DSP time, and gives every caller
    /// of that buffer the same answer.
    /// </summary>
    [Serializable]
    public class Metronome
    {
        private const int kDefaultBeatsPerMinute = 120;

        [SerializeField] private int m_BeatsPerMinute = kDefaultBeatsPerMinute;

        [HideInInspector] public bool m_IsShared;

        private bool m_IsRunning;
        private double m_FramesUntilNextBeat;
        private double m_FramesPerBeat = 1;
        private double m_LastDSPTime = -1;
        private int m_LastBeatFrame = NoBeat;

        public static int NoBeat => -1;

        public int BeatsPerMinute
        {
            get => m_BeatsPerMinute;
            set => m_BeatsPerMinute = value;
        }

        /// <summary>
        /// [0, 1] How far the current beat has gone
        /// </summary>
        public double CurrentBeatTime01 => m_IsRunning ? Math.Max(0, Math.Min(1, 1 - m_FramesUntilNextBeat / m_FramesPerBeat)) : 0;

        /// <summary>
        /// Advances by a buffer of frames and returns the frame in it where a beat falls, or NoBeat.
        /// </summary>
        public int Advance(int numberOfFrames, int sampleRate, double dspTime)
        {
            // Later callers within the same buffer get the cached frame, and the metronome doesn't
            // advance again.
            if (m_IsShared && dspTime == m_LastDSPTime)
            {
                return m_LastBeatFrame;
            }
            m_LastDSPTime = dspTime;

            // Recomputed every buffer so a tempo change applies on the next one, e.g. 48000 Hz at
            // 120 bpm gives 24000 frames.
            m_FramesPerBeat = sampleRate * 60.0 / m_BeatsPerMinute;
            if (!m_IsRunning)
            {
                m_IsRunning = true;
                // With zero frames to go, the first beat falls on frame 0 of this buffer.
                m_FramesUntilNextBeat = 0;
            }

            int beatFrame = NoBeat;
            // At most one beat is reported per buffer.
            if (m_FramesUntilNextBeat < numberOfFrames)
            {
                beatFrame = (int)m_FramesUntilNextBeat;
                m_FramesUntilNextBeat += m_FramesPerBeat;
            }
            // For example, after a beat at frame 0 with 512-frame buffers, 24000 − 512 = 23488
            // frames remain.
            m_FramesUntilNextBeat -= numberOfFrames;

            m_LastBeatFrame = beatFrame;
            return beatFrame;
        }

        public void Reset()
        {
            // Clearing m_LastDSPTime makes the next Advance count afresh, even at the same DSP
            // time.
            m_IsRunning = false;
            m_FramesUntilNextBeat = 0;
            m_LastDSPTime = -1;
            m_LastBeatFrame = NoBeat;
        }
    }
}
