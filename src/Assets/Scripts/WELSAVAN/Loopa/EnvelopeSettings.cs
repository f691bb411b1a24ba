/*
 * Attack and release durations in milliseconds, and the amplitude held once the attack is done.
 */
using UnityEngine;

namespace WELSAVAN.Loopa
{
	[System.Serializable]
	public class EnvelopeSettings
	{
		public float m_AttackDurationMS = 1000f;
		public float m_ReleaseDurationMS = 1000f;
		public float m_SustainAmplitude = 1f;
	}
}
