using UnityEngine;

namespace WELSAVAN.Loopa
{
	/// Handles basic envelope processing for audio playback.
	public class Envelope
	{
		public EnvelopeSettings m_Settings;
		private EnvelopeStage m_Stage;

		private float m_Amplitude;
		private float m_TargetAmplitude;

		private float m_FilterTimeMS;
		private float m_FilterCoefficient;

		private float m_OutputSampleRate;
		// If we let this get too small, it may be audible as a click/crack at the end of the note
		// As long as it's nice and small, I can't hear it though.
		private float m_FilterReachThreshold = 0.001f;

		public EnvelopeStage Stage
		{
			get
			{
				return m_Stage;
			}
			// Amplitude is not reset, so each new stage glides from the current value. Off keeps
			// the previous filter time.
			set
			{
				EnvelopeStage newStage = value;

				switch (newStage)
				{
					case EnvelopeStage.Attack:
						m_FilterTimeMS = m_Settings.m_AttackDurationMS;
						m_TargetAmplitude = m_Settings.m_SustainAmplitude;
						break;
					case EnvelopeStage.Release:
						m_FilterTimeMS = m_Settings.m_ReleaseDurationMS;
						m_TargetAmplitude = 0f;
						break;
					case EnvelopeStage.Off:
						m_TargetAmplitude = 0f;
						break;
				}

				CalculateFilterCoefficient();

				// move
				m_Stage = newStage;
			}
		}

		public float Amplitude
		{
			get { return m_Amplitude; }
		}

		public bool IsOff
		{
			get { return m_Stage == EnvelopeStage.Off; }
		}

		/// <summary>
		/// Must run before Stage is set, since the coefficient depends on the sample rate and these
		/// settings.
		/// </summary>
		public void Init(EnvelopeSettings settings)
		{
			m_OutputSampleRate = AudioSettings.outputSampleRate;
			m_Settings = settings;
		}

		private void CalculateFilterCoefficient()
		{
			// low pass filter (exponential decay only; will never hit zero)
			float timeConstant = m_FilterTimeMS * m_OutputSampleRate * 0.001f;
			// The gap to the target shrinks 1000-fold over the stage time: 1000 ms at 48000 Hz
			// gives 1000^(-1/48000) ≈ 0.999856. A zero time gives 0, an instant jump.
			m_FilterCoefficient = Mathf.Pow(1f / m_FilterReachThreshold, -1f / timeConstant);
		}

		public void AdvanceFrame()
		{
			// Once Release gets within the threshold of zero it becomes Off, which keeps decaying
			// towards zero.
			if (Stage == EnvelopeStage.Release && Mathf.Abs(m_Amplitude - m_TargetAmplitude) < m_FilterReachThreshold)
			{
				Stage = EnvelopeStage.Off;
			}

			m_Amplitude = m_FilterCoefficient * m_Amplitude + (1f - m_FilterCoefficient) * m_TargetAmplitude;
		}
	}
}
