/*
 * Holds the sample data of audio clips and mixes it into an output buffer with resampling, looping
 * and envelope gain. LoopIndices marks the frame range that repeats once playback passes its end,
 * and AudioDataConfig pairs a note id with a clip and such a range. AudioData copies a clip's
 * interleaved samples once, when it is built. AddToBuffer reads them at a fractional position,
 * steps by the ratio of sample rates times playback speed, and returns the position to resume from
 * on the next call.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace WELSAVAN.Loopa
{
	[System.Serializable]
	public class LoopIndices
	{
		public int m_StartFrame;
		public int m_EndFrame;

		public LoopIndices(int startFrame, int endFrame)
		{
			m_StartFrame = startFrame;
			m_EndFrame = endFrame;
		}
	}

	[System.Serializable]
	public class AudioDataConfig
	{
		public NoteId m_NoteId;
		public AudioClip m_AudioClip;
		public LoopIndices m_LoopIndices;
	}

	/// Stores the raw audio data for a note.
	public class AudioData
	{
		private float[] m_Data;
		private int m_SampleRate;
		public LoopIndices m_LoopIndices;
		private int m_ChannelCount;

		public AudioData(AudioClip audioClip, LoopIndices loopIndices)
		{
			// audioClip.samples counts frames per channel, so the array holds frames times
			// channels of interleaved samples.
			m_Data = new float[audioClip.samples * audioClip.channels];
			audioClip.GetData(m_Data, 0);
			m_SampleRate = audioClip.frequency;
			m_ChannelCount = audioClip.channels;
			m_LoopIndices = loopIndices;
		}

		public int ChannelCount
		{
			get { return m_ChannelCount; }
		}

		public float AddToBuffer(float[] outputBuffer, int outputBufferChannelCount, int outputBufferSampleRate,
			float playbackSpeed, Envelope envelope, float dataOffset = 0f, int bufferFrameOffset = 0)
		{
			// Source frames consumed per output frame. For example, 48000 Hz data played at 44100
			// Hz and speed 1 gives about 1.088, and speed 2 doubles that.
			float sampleRateRatio = m_SampleRate / (float)outputBufferSampleRate * playbackSpeed;
			int totalFramesToOutput = outputBuffer.Length / outputBufferChannelCount;
			int channelOffset = 0;
			for (int outputFrame = bufferFrameOffset; outputFrame < totalFramesToOutput; outputFrame++)
			{
				for (int outputChannel = 0; outputChannel < outputBufferChannelCount; outputChannel++)
				{
					float dataFrame = dataOffset + (outputFrame - bufferFrameOffset) * sampleRateRatio;

					// loop
					if (dataFrame >= m_LoopIndices.m_EndFrame)
					{
						// Positions past the loop end wrap back into the loop. For example, with
						// start 100 and end 200, frame 250 becomes 100 + 150 % 100 = 150.
						dataFrame = m_LoopIndices.m_StartFrame + (dataFrame - m_LoopIndices.m_StartFrame) % (m_LoopIndices.m_EndFrame - m_LoopIndices.m_StartFrame);
					}

					// interpolate
					int floorFrame = Mathf.FloorToInt(dataFrame);
					int ceilFrame = Mathf.CeilToInt(dataFrame);
					// At the loop seam, interpolation reads the loop's first frame instead of a
					// frame past the end.
					if (ceilFrame >= m_LoopIndices.m_EndFrame)
					{
						ceilFrame = m_LoopIndices.m_StartFrame;
					}

					int floorSample = floorFrame * m_ChannelCount + channelOffset;
					int ceilSample = ceilFrame * m_ChannelCount + channelOffset;

					float firstMag = m_Data[floorSample];
					float secondMag = m_Data[ceilSample];
					// Linear interpolation between neighboring frames. A position of 10.25 takes
					// 75% of frame 10 and 25% of frame 11.
					float interpolatedMag = firstMag + (secondMag - firstMag) * (dataFrame - floorFrame);

					// output
					int outputSampleIndex = outputFrame * outputBufferChannelCount + outputChannel;
					// Samples are added, not written, so several notes mix into the same buffer.
					// The buffer starts from whatever it already holds.
					outputBuffer[outputSampleIndex] += interpolatedMag * envelope.Amplitude;

					channelOffset++;
					if (channelOffset >= m_ChannelCount)
					{
						channelOffset = 0;
					}
				}

				// update envelope
				envelope.AdvanceFrame();
			}

			// The position returned is not wrapped. Wrapping happens when it is read again on the
			// next call.
			return dataOffset + (totalFramesToOutput - bufferFrameOffset) * sampleRateRatio;
		}
	}
}
