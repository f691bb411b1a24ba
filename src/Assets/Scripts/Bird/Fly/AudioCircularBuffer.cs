/*
 * A fixed-size ring of float samples with separate write and read cursors that wrap to 0 at the
 * end. au_WriteFrom adds incoming samples into the ring, and au_ReadInto adds ring samples into a
 * destination. Each advances its own cursor and reports whether it reached the last slot.
 * ResetReadIndex restarts reading at 0 with a fade-in over the next read call, and Reset zeroes
 * the samples and both cursors.
 */
using UnityEngine;

namespace Bird.Fly
{
    public class AudioCircularBuffer
    {
        private class CircularIndex
        {
            private int m_CurrentIndex;
            private int m_Length;

            public CircularIndex(int currentIndex, int length)
            {
                m_CurrentIndex = currentIndex;
                m_Length = length;
            }

            public int CurrentIndex
            {
                get
                {
                    return m_CurrentIndex;
                }

                set
                {
                    m_CurrentIndex = value;
                }
            }

            public int Length
            {
                get
                {
                    return m_Length;
                }
            }

            public bool IsCurrentIndexAtWrapIndex
            {
                get
                {
                    return m_CurrentIndex == m_Length - 1;
                }
            }

            public void Increment()
            {
                m_CurrentIndex++;

                // Wraps to 0 when stepping past the last slot; the setter does no such range
                // check.
                if (m_CurrentIndex == m_Length)
                {
                    m_CurrentIndex = 0;
                }
            }
        }

        private float[] m_Buffer;
        private CircularIndex m_WriteIndex;
        private CircularIndex m_ReadIndex;
        private bool m_RampReadOverNextBuffer;

        public AudioCircularBuffer(int bufferLength)
        {
            m_Buffer = new float[bufferLength];
            m_WriteIndex = new CircularIndex(0, bufferLength);
            m_ReadIndex = new CircularIndex(0, bufferLength);
        }

        /// <summary>
        /// The length counts samples across all channels: 1 second at 48000 Hz with 2 channels
        /// gives 96000 floats.
        /// </summary>
        public AudioCircularBuffer(float duration, float sampleRate, int channelCount) : this(Mathf.RoundToInt(sampleRate * channelCount * duration))
        {
            // Make it the size of a certain length of audio e.g. 1 second
        }

        public float WriteIndex01
        {
            get
            {
                // Position as a fraction of the last index: length 5 with index 2 gives 0.5.
                return (float)m_WriteIndex.CurrentIndex / (m_WriteIndex.Length - 1);
            }
        }

        public float ReadIndex01
        {
            get
            {
                return (float)m_ReadIndex.CurrentIndex / (m_ReadIndex.Length - 1);
            }
        }

        public bool au_WriteFrom(float[] sourceBuffer)
        {
            bool didComplete = false;

            for (int i = 0; i < sourceBuffer.Length; i++)
            {
                // Adds rather than replaces, so samples written on earlier passes stay mixed in
                // until Reset zeroes them.
                m_Buffer[m_WriteIndex.CurrentIndex] += sourceBuffer[i];
                m_WriteIndex.Increment();

                // True if any step in this call lands on the last slot: with length 8, writing 4
                // samples from index 4 visits 5, 6, 7 and 0, and 7 sets the flag.
                if (m_WriteIndex.IsCurrentIndexAtWrapIndex)
                {
                    didComplete = true;
                }
            }

            return didComplete;
        }

        public bool au_ReadInto(float[] destinationBuffer)
        {
            bool didComplete = false;

            for (int i = 0; i < destinationBuffer.Length; i++)
            {
                float rampProgress01 = 1f;

                if (m_RampReadOverNextBuffer)
                {
                    // Linear fade-in across this one destination buffer: 5 samples get gains 0,
                    // 0.25, 0.5, 0.75 and 1.
                    rampProgress01 = (float)(i) / (destinationBuffer.Length - 1);
                }

                // Adds into the destination and leaves the ring slot unchanged, so reading does
                // not consume samples.
                destinationBuffer[i] += m_Buffer[m_ReadIndex.CurrentIndex] * rampProgress01;
                m_ReadIndex.Increment();

                if (m_ReadIndex.IsCurrentIndexAtWrapIndex)
                {
                    didComplete = true;
                }
            }

            // The ramp applies to one read call only.
            if (m_RampReadOverNextBuffer)
            {
                m_RampReadOverNextBuffer = false;
            }

            return didComplete;
        }

        public void Reset()
        {
            for (int i = 0; i < m_Buffer.Length; i++)
            {
                m_Buffer[i] = 0f;
            }

            m_WriteIndex.CurrentIndex = 0;
            m_ReadIndex.CurrentIndex = 0;
        }

        public void ResetReadIndex()
        {
            m_ReadIndex.CurrentIndex = 0;
            m_RampReadOverNextBuffer = true;
        }
    }
}
