using UnityEngine;

namespace Bird.Fly {
    /// <summary>
    /// Moves its transform by simple Euler steps. Forces accumulate in an acceleration, and
    /// Integrate adds them straight to velocity without a time step or mass. It then clamps the
    /// speed, moves the transform by velocity times time step, and clears the acceleration for the
    /// next frame.
    /// </summary>
    public class Integrator : MonoBehaviour {

        private Vector3 m_Acceleration;
        public Vector3 Velocity {
            get {
                return m_Velocity;
            }
        }
        private Vector3 m_Velocity;
        private Vector3 m_Position;

        public float m_MaximumVelocity = 100;

        public void ApplyForce(Vector3 force) {
            m_Acceleration += force;
        }

        public void Integrate(float timeStep) {
            // No time step here, so an applied force is a per-frame velocity change and depends on
            // frame rate.
            m_Velocity += m_Acceleration;
            m_Velocity = Vector3.ClampMagnitude(m_Velocity, m_MaximumVelocity);
            transform.position += m_Velocity * timeStep;
            m_Acceleration = Vector3.zero;
        }

    }
}
