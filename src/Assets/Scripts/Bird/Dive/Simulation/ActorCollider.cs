/*
 * Axis-aligned world-space box that counts an actor as touching when the actor's position lies
 * inside it.
 */
using UnityEngine;

namespace Bird.Dive {
	public class ActorCollider : MonoBehaviour {
		
		public Bounds m_Bounds;

		public bool au_IsTouchingActor(Actor actor) {
			return m_Bounds.Contains(actor.Position);
		}

		private void OnDrawGizmos() {
			Gizmos.DrawWireCube(m_Bounds.center, m_Bounds.size);
		}
	}
}
