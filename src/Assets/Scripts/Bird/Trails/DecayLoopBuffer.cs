using UnityEngine;

namespace Bird.Trails
{
	/// <summary>
	/// A circular buffer mixed into the audio stream; each pass scales what it plays by the cascade
	/// multiplier, so recorded loops echo and fade.
	/// </summary>
	public class DecayLoopBuffer
	{
        float[] m_Data;

        CircularIndex m_ReadIndex;

        CircularWriteIndex m_WriteIndex;

		float m_CascadeMultiplier;
        bool m_Recording;

        public bool IsRecording
        {
            get
            {
                return m_Recording;
            }
        }

		public void Init(int dataLength, int channelCount, float cascadeMultiplier)
		{
            // One slot per sample, so the loop length in samples is dataLength.
            m_Data = new float[dataLength];

            m_CascadeMultiplier = cascadeMultiplier;

            Reset();
		}

        void Reset()
        {
            m_Recording = false;
            m_ReadIndex = new CircularIndex(0, m_Data.Length);
            m_WriteIndex = new CircularWriteIndex(0, m_Data.Length);
        }

		public void au_ProcessBuffer(float[] buffer)
		{
            for (int i = 0; i < buffer.Length; i++)
            {
                // Inputted audio is always zero because this gets connected with Add mode.
                float inputValue = buffer[i];

                // Pull buffered data from the buffer at the read index into the buffer output.
                float cascadedValue = m_Data[m_ReadIndex.CurrentIndex];
                buffer[i] += cascadedValue;

                // Decay the old data at that read position.
                m_Data[m_ReadIndex.CurrentIndex] *= m_CascadeMultiplier;
                m_ReadIndex.Increment();

                if (m_Recording)
                {
                    // Write sample to the the position at the write index.
                    float amplitude = m_WriteIndex.Amplitude();
                    // The write lands on the slot just read and decayed, so it is first heard one
                    // full loop later.
                    m_Data[m_WriteIndex.CurrentIndex] += (inputValue * amplitude);

                    // Recording stops by itself once the full write length has been written.
                    if (m_WriteIndex.Increment())
                    {
                        m_Recording = false;
                    }
                }
            }
		}

        public void RecordLoop()
        {
            // Restarts the count so the new take fades in again.
            m_WriteIndex.Reset();

            // Start writing into the data at the read index, to produce a seamless, trailing effect.
            // CircularWriteIndex will still write exactly the duration defined by the loop duration.
            m_WriteIndex.CurrentIndex = m_ReadIndex.CurrentIndex;

            m_Recording = true;
        }

        class CircularIndex
        {
            int m_CurrentIndex;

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

            int m_Length;

            public CircularIndex(int currentIndex, int length)
            {
                m_CurrentIndex = currentIndex;
                m_Length = length;
            }

            /// <summary>
            /// Increment this instance.
            /// </summary>
            /// <returns><c>true</c> if write has returned to the beginning. <c>false</c> otherwise.</returns>
            public virtual bool Increment()
            {
                m_CurrentIndex++;

                if (m_CurrentIndex == m_Length)
                {
                    m_CurrentIndex = 0;
                }

                return false;
            }
        }

        /// <summary>
        /// Writes the loop length plus m_XFadeLength samples, so the last samples wrap onto the
        /// first ones written.
        /// </summary>
        class CircularWriteIndex : CircularIndex
        {
            int m_WriteLength;

            int m_WrittenCount;

            // Increment and decrement volume along the first n samples to avoid popping at the loop seams.
            int m_XFadeLength = 1024;

            public CircularWriteIndex(int currentIndex, int length) : base(currentIndex, length)
            {
                // We write extra samples so we can fade in the loop at the end.
                m_WriteLength = length + m_XFadeLength;

                Reset();
            }

            /// <summary>
            /// Counts every written sample and returns true exactly once, on the last one.
            /// </summary>
            public override bool Increment()
            {
                base.Increment();

                m_WrittenCount++;
                return m_WrittenCount == m_WriteLength;
            }

            public void Reset()
            {
                m_WrittenCount = 0;
            }

            public float Amplitude()
            {
                // Fade in at the beginning.
                if (m_WrittenCount < m_XFadeLength)
                {
                    // Rises from 0 at the first sample to 1 at sample 1023.
                    return (float)m_WrittenCount / (m_XFadeLength - 1);
                }
                // Fade out at the end.
                else if ( m_WrittenCount >= m_WriteLength - m_XFadeLength)
                {
                    // Falls from 1023/1024 to 0 at the last sample written.
                    return (float)(m_WriteLength - 1 - m_WrittenCount) / m_XFadeLength;
                }
                else
                {
                    return 1f;
                }
            }
        }
    }
}
