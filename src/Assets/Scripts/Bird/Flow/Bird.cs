/*
 * Copies its Actor's position to the transform each frame, so Init must be called first.
 */
using UnityEngine;

namespace Bird.Flow {

	public class Bird : MonoBehaviour {

		public Actor m_Actor;

		public void Init(Actor actor) {
			m_Actor = actor;
		}

		private void Update() {
			transform.position = m_Actor.Position;
		}

	}

}
