/*
 * Moves a point along a path at m_UnitsPerSecond, looping back to the first point.
 */
using UnityEngine;

namespace Bird.Flow {

	public class Actor {

		public float m_RadiusSquared;
		public float m_UnitsPerSecond;

		Vector3 m_Position;
		public Vector3 Position {
			get { return m_Position; }
			set { m_Position = value; }
		}

		public Vector3[] m_Path;
        int m_PathIndex;

		public bool HasPath {
			get { return !(m_Path == null); }
		}

        public Actor(float radiusSquared, float unitsPerSecond) {
			m_RadiusSquared = radiusSquared;
			m_UnitsPerSecond = unitsPerSecond;
        }

        public void au_Update(float timeStep) {
			FollowPath(timeStep);
		}

		/// <summary>
		/// Snaps the position to the first point, so the path needs at least one entry.
		/// </summary>
		public void SetPath(Vector3[] path) {
			m_Path = path;
            m_PathIndex = 0;
            m_Position = m_Path[0];
		}

		public void ClearPath() {
            m_Path = null;
			m_PathIndex = 0;
		}

		private void IncrementPathIndex() {
			m_PathIndex += 1;
			// Wrapping at Length - 1 keeps m_PathIndex + 1 a valid index in FollowPath.
			if (m_PathIndex == m_Path.Length - 1) {
				m_PathIndex = 0;
			}
		}

        private void FollowPath(float timeStep) {
			// Example with 4 points: index 0 snaps to p0, index 1 heads for p2, index 2 heads for
			// p3, and then the index wraps to 0. A frame that ends near the target only advances
			// the index.
			if (m_PathIndex == 0) {
				// Snap to first position
				m_Position = m_Path[0];
				IncrementPathIndex();
			} else {
				// Travel between points
				var start = m_Position;
				var target = m_Path[m_PathIndex + 1];
				var toTarget = target - start;
				var distance = toTarget.magnitude;

				if (distance >= m_UnitsPerSecond * timeStep) {
					var direction = toTarget.normalized;
                    m_Position += direction * m_UnitsPerSecond * timeStep;

				} else {
					IncrementPathIndex();
				}
			}
		}

	}

}
