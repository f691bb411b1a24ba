using UnityEngine;

namespace Bird
{
	/// <summary>
	/// This class is used to calculate accurate simulated time in systems that need to run at a specific rate.
	/// It acts as a simple state machine that the owning system can query for the time elapsed time to trigger
	/// whatever calculations are needed to accurately simulate the system over the elapsed time, even when the
	/// time is acutually somewhat inconsistent due rendering rate (timeStep). The widely accepted method is to 
	/// query FixedUpdate for the elapsed time but that (1) generally does not as smoothly and (2) actually
	/// runs the calculations more frequent than every fixed update because of interpolation.
	/// </summary>
	public class SimulationTime
	{
		/// <summary>
		/// An invalid timeStep means there is not enough information yet to calculate the timeStep.
		/// This is applicable to systems that require scaled time calculations (e.g. physics)
		/// </summary>
		/// <value>The invalid time step.</value>
		public static double InvalidTimeStep { get { return -1d; } }
		double m_PreviousTime = InvalidTimeStep;
		
		public double AdvanceToTime( double time )
		{
			// The first call only records the time and returns InvalidTimeStep. For example, times
			// 1.0 then 1.25 return -1 then 0.25. A time of exactly -1 looks the same as the unset
			// state.
			if( m_PreviousTime == InvalidTimeStep )
			{
				m_PreviousTime = time;
				return InvalidTimeStep;
			}
			
			double deltaTime = time - m_PreviousTime;
			m_PreviousTime = time;
			return deltaTime;
		}
	}
}
