/*
 * Point mass moved by the audio-thread simulation: au_Update clamps velocity to m_MaximumVelocity
 * and then steps position by velocity times the time step.
 */
using UnityEngine;

namespace Bird.Dive {

	[System.Serializable]
	public class Actor {
		
		public float m_RadiusSquared;
		public float m_MaximumVelocity;
		
		private Vector3 m_Position;
		public Vector3 Position {
			get { return m_Position; }
			set { m_Position = value; }
		}
		
		private Vector3 m_Velocity;
		public Vector3 Velocity {
			get { return m_Velocity; }
			set { m_Velocity = value; }
		}
		
		public Index2D m_SpawnIndex;

		/// <summary>
		/// The parameterless constructor lets ReusePool&lt;Actor&gt; create instances.
		/// </summary>
		public Actor() {}

		public Actor(float radiusSquared, float maximumVelocity) {
			Reset();
			m_RadiusSquared = radiusSquared;
			m_MaximumVelocity = maximumVelocity;
		}
		
		public void ConfigureWithPrototype(Actor prototype) {
			m_RadiusSquared = prototype.m_RadiusSquared;
			m_MaximumVelocity = prototype.m_MaximumVelocity;
			Reset();
		}
		
		public void au_Update(float timeStep) {
			// Example: a velocity of (0,-10,0) with a maximum of 5 and a step of 0.02 is stored
			// back as (0,-5,0), and the actor moves by (0,-0.1,0).
			m_Velocity = Vector3.ClampMagnitude(m_Velocity, m_MaximumVelocity);
			m_Position += m_Velocity * timeStep;
		}
		
		public void Reset() {
			m_Velocity = Vector3.zero;
			m_Position = Vector3.zero;
		}
	}
}
