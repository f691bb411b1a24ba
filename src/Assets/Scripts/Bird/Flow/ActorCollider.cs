/*
 * A spherical trigger at a fixed point that remembers which actors are inside it. Each time
 * detection runs, it reports only the actors that have just entered. Actors drop out once they
 * leave or lose their path, so they can enter again later.
 */
using System.Collections.Generic;

using UnityEngine;

using Debug = UnityEngine.Debug;

namespace Bird.Flow {

	public class ActorCollider : MonoBehaviour {

		public float m_RadiusSquared;
		public NoteIdentifier m_Note;

		Vector3 m_Position;
		public Vector3 Position {
			get { return m_Position; }
			set { 
				m_Position = value;
				// Setting Position also moves the transform, so the gizmos and the scene match the
				// collision point.
				transform.position = m_Position;
			}
		}

		List<Actor> m_CollidedActors;
		const int kCollidedActorsPreallocationCount = 4;

		private void Awake() {
			m_CollidedActors = new List<Actor>(kCollidedActorsPreallocationCount);
			Position = transform.position;
        }

		private void Update() {
		}

        public List<Actor> au_ProcessCollisionDetection(Actor[] actors) {
			// Remove previous entries
            for (int i = m_CollidedActors.Count - 1; i >= 0; i--) {
                var actor = m_CollidedActors[i];
                if (!IsCollidingWithActor(actor) || !actor.HasPath) {
					m_CollidedActors.Remove(actor);
				}
			}

            var newActors = new List<Actor>();
            for (int i = 0; i < actors.Length; i++) {
                var actor = actors[i];
				// Add new entries
				if (actor.HasPath && IsCollidingWithActor(actor) && !m_CollidedActors.Contains(actor)) {
					m_CollidedActors.Add(actor);
					newActors.Add(actor);
				}
            }
			return newActors;
        }

        private bool IsCollidingWithActor(Actor actor) {
            return IsPointWithinRadiusSquared(actor.Position, actor.m_RadiusSquared);
        }

        private bool IsPointWithinRadiusSquared(Vector3 point, float radiusSquared) {
            var toPoint = point - m_Position;
            var sqrDistance = toPoint.sqrMagnitude;
            // Compares the squared distance with the sum of both squared radii. Squared radii of 1
            // and 4 collide up to a squared distance of 5, about 2.24 units.
            return sqrDistance <= radiusSquared + m_RadiusSquared;
        }

        private void OnDrawGizmosSelected() {
            if (!Application.isPlaying) {
                Gizmos.DrawWireSphere(transform.position, Mathf.Sqrt(m_RadiusSquared));
            }
        }

        private void OnDrawGizmos() {
            if (Application.isPlaying) {
                Gizmos.DrawWireSphere(transform.position, Mathf.Sqrt(m_RadiusSquared));
            }
        }

	}

}
