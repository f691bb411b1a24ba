/*
 * Moves its particle system to a position and emits a burst of m_SplashParticleCount particles
 * there.
 */
using UnityEngine;

namespace Bird.Dive {
	public class SplashEffect : MonoBehaviour {

		public ParticleSystem m_ParticleSystem;
		public int m_SplashParticleCount;

		public void EmitSplash(Vector3 position) {
			transform.position = position;
			m_ParticleSystem.Emit(m_SplashParticleCount);
		}
	}
}
