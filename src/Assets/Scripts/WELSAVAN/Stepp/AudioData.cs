/*
 * Copies an AudioClip's interleaved samples once, then mixes them into an output buffer. It
 * resamples by the ratio of the sample rates times the playback speed and interpolates linearly
 * between neighbouring frames.
 */
using UnityEngine;

namespace WELSAVAN.Stepp
{
    /// Stores the raw audio data of a clip, played once from its start.
    public class AudioData
    {
        private float[] m_Data;
        private int m_SampleRate;
        private int m_ChannelCount;

        public AudioData(AudioClip audioClip)
        {
            // Samples are interleaved frame by frame, so a stereo clip of 1000 samples takes 2000
            // floats.
            m_Data = new float[audioClip.samples * audioClip.channels];
            audioClip.GetData(m_Data, 0);
            m_SampleRate = audioClip.frequency;
            m_ChannelCount = audioClip.channels;
        }

        public int FrameCount => m_Data.Length / m_ChannelCount;

        /// <summary>
        /// Adds the data from dataOffset (in frames of the data) into the buffer from bufferFrameOffset on, and returns
        /// the data offset reached.
        /// </summary>
        public double AddToBuffer(float[] outputBuffer, int outputBufferChannelCount, int outputBufferSampleRate, float playbackSpeed, double dataOffset, int bufferFrameOffset)
        {
            // A 22050 Hz clip played into a 44100 Hz buffer at speed 1 gives a ratio of 0.5, so
            // each data frame spans two output frames.
            double sampleRateRatio = m_SampleRate / (double)outputBufferSampleRate * playbackSpeed;
            int totalFramesToOutput = outputBuffer.Length / outputBufferChannelCount;
            double dataFrame = dataOffset;

            for (int outputFrame = bufferFrameOffset; outputFrame < totalFramesToOutput; outputFrame++)
            {
                // The frame after floorFrame is also read, so mixing stops one frame short of the
                // end and returns FrameCount as the position reached.
                if (dataFrame >= FrameCount - 1)
                {
                    return FrameCount;
                }

                int floorFrame = (int)dataFrame;
                float fraction = (float)(dataFrame - floorFrame);

                for (int outputChannel = 0; outputChannel < outputBufferChannelCount; outputChannel++)
                {
                    // Mono data feeds every output channel from channel 0, and data channels
                    // beyond the output's count are left out.
                    int dataChannel = Mathf.Min(outputChannel, m_ChannelCount - 1);
                    float firstMagnitude = m_Data[floorFrame * m_ChannelCount + dataChannel];
                    float secondMagnitude = m_Data[(floorFrame + 1) * m_ChannelCount + dataChannel];
                    // Adding rather than assigning lets several notes mix into one buffer: a
                    // fraction of 0.25 between 0.2 and 0.6 adds 0.3.
                    outputBuffer[outputFrame * outputBufferChannelCount + outputChannel] += firstMagnitude + (secondMagnitude - firstMagnitude) * fraction;
                }

                dataFrame += sampleRateRatio;
            }

            // The fractional position is returned so the next call resumes from where this buffer
            // ended.
            return dataFrame;
        }
    }
}
