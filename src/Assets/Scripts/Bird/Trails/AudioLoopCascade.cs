/*
 * Records the audio passing through this object's filter into a buffer m_LoopDuration seconds long
 * and mixes it back as decaying repeats. Events are raised when a recording starts and when its
 * duration has passed. Awake sizes the DecayLoopBuffer from the output sample rate.
 * OnAudioFilterRead hands every audio block to the buffer on the audio thread, while RecordLoop
 * and the finishing coroutine run on the main thread.
 */
using UnityEngine;
using System.Collections;

namespace Bird.Trails
{
	[RequireComponent(typeof(AudioSource))]
    public class AudioLoopCascade : MonoBehaviour
	{
        public event System.Action OnAudioLoopRecordingBegan;

        public event System.Action OnAudioLoopRecordingFinished;

        float m_OutputSampleRate;

		int m_ChannelCount = 2;

		public float m_LoopDuration;

        [Range(0.1f, 0.99f)]
        public float m_CascadeMultiplier;

        DecayLoopBuffer m_DecayLoopBuffer;

        public bool IsRecording
        {
            get
            {
                return m_DecayLoopBuffer.IsRecording;
            }
        }

		public void Awake()
		{
            m_OutputSampleRate = AudioSettings.outputSampleRate;

            m_DecayLoopBuffer = new DecayLoopBuffer();

            // Filter buffers interleave channels, so the length counts samples for every channel;
            // for example, 48000 Hz × 2 × 4 s gives 384000 floats.
            int bufferLength = Mathf.RoundToInt(m_OutputSampleRate * m_ChannelCount * m_LoopDuration);

            m_DecayLoopBuffer.Init(bufferLength, m_ChannelCount, m_CascadeMultiplier);
		}

		void OnAudioFilterRead(float[] bufferData, int bufferChannelCount)
		{
			// Blocks with a different channel count pass through unchanged, because the buffer's
			// layout assumes this interleaved channel count.
			if (bufferChannelCount != m_ChannelCount)
			{
				Debug.LogErrorFormat("Output channel count ({0}) doesn't match audio loop cascade channel count ({1}).", bufferChannelCount, m_ChannelCount);
                return;
			}

            m_DecayLoopBuffer.au_ProcessBuffer(bufferData);
        }

        public void RecordLoop()
        {
            if (IsRecording)
            {
                Debug.LogError("Cannot record loop. Already recording.");
                return;
            }

            if (OnAudioLoopRecordingBegan != null)
            {
                OnAudioLoopRecordingBegan();
            }

            m_DecayLoopBuffer.RecordLoop();

            StartCoroutine(WaitForRecordingToFinish());
        }

        IEnumerator WaitForRecordingToFinish()
        {
            // The finished event is timed on game time, separately from the buffer, which stops
            // writing after the loop length plus its crossfade samples.
            yield return new WaitForSeconds(m_LoopDuration);

            if (OnAudioLoopRecordingFinished != null)
            {
                OnAudioLoopRecordingFinished();
            }
        }
    }
}
