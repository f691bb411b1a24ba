/*
 * Accumulates elapsed time and reports true once it reaches the interval, then restarts from zero,
 * dropping any overshoot.
 */
using UnityEngine;

namespace Bird.Flow
{
	[System.Serializable]
	public class IntervalTimer
	{
		public double m_Interval;

		private double m_TimeSinceLastInterval;

		public bool Advance(double timeStep)
		{
			bool didReachInterval = false;

			m_TimeSinceLastInterval += timeStep;
			if (m_TimeSinceLastInterval >= m_Interval)
			{
				didReachInterval = true;
				m_TimeSinceLastInterval = 0.0;
			}

			return didReachInterval;
		}
	}
}
