/*
 * Serializable duration in seconds and easing curve shared by the scale animations.
 */
using System;
using UnityEngine;

namespace Bird
{
	[Serializable]
	public class AnimationData
	{
		public float m_Duration;
		public AnimationCurve m_Curve;
	}
}
