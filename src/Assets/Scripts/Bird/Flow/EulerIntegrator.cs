/*
 * Moves a single point by semi-implicit Euler steps: forces build up an acceleration, and
 * Integrate turns it into a speed-capped velocity and then a new position. Integrate also keeps
 * the values from the previous step. Forces added between two Integrate calls act on the next step
 * only.
 */
using UnityEngine;

namespace Bird.Flow
{
	/// <summary>
	/// Euler integrator.
	/// </summary>
	public class EulerIntegrator : IAffectable
	{
		public float m_MaximumVelocity = 1.0f;

		private Vector3 m_Acceleration;

		private Vector3 m_Velocity;

		private Vector3 m_PreviousVelocity;

		private Vector3 m_Position;

		private Vector3 m_PreviousPosition;

		public EulerIntegrator(float maximumVelocity)
		{
			m_MaximumVelocity = maximumVelocity;
		}

		public Vector3 Position { get { return m_Position; } }

		public Vector3 PreviousPosition { get { return m_PreviousPosition; } }

		public Vector3 Velocity { get { return m_Velocity; } }

		public Vector3 PreviousVelocity { get { return m_PreviousVelocity; } }

		public void Integrate(float timeStep)
		{
			m_PreviousVelocity = m_Velocity;
			m_Velocity = m_Velocity + m_Acceleration * timeStep;
			m_Velocity = Vector3.ClampMagnitude(m_Velocity, m_MaximumVelocity);

			m_PreviousPosition = m_Position;
			// The position uses the velocity just updated and clamped, not the old one, so the
			// speed cap also limits how far the point moves in one step.
			m_Position = m_Position + m_Velocity * timeStep;

			// Acceleration is cleared so each step needs its forces applied again.
			m_Acceleration = Vector3.zero;
		}

		public void ApplyForce(Vector3 force)
		{
			m_Acceleration += force;
		}

		public void SteerTowards(Vector3 direction)
		{
			// For a unit direction this is the desired velocity minus the current one, e.g. max
			// 10, velocity (4,0,0), direction (1,0,0) gives force (6,0,0).
			Vector3 steering = direction * m_MaximumVelocity - m_Velocity;
			ApplyForce(steering);
		}

		/// <summary>
		/// Setting the previous value too leaves no jump between previous and current after a
		/// teleport.
		/// </summary>
		public void SetPosition(Vector3 position)
		{
			m_Position = position;
			m_PreviousPosition = position;
		}

		public void SetVelocity(Vector3 velocity)
		{
			m_Velocity = velocity;
			m_PreviousVelocity = velocity;
		}

		public void Reset()
		{
			m_Acceleration = Vector3.zero;
			SetVelocity(Vector3.zero);
			SetPosition(Vector3.zero);
		}

		#region IAffectable

		public Vector3 AffectablePosition()
		{
			return Position;
		}

		#endregion
	}
}
