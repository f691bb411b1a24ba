/*
 * Places a ring of birds on an ellipse inside m_WorldBounds and spins the whole flock around its
 * up axis. It also keeps one optional selected bird, whose height level can be stepped between
 * kMinimumHeight and m_MaximumHeight. A tower drives it: the tower builds the flock, calls Rotate
 * every frame while playing, and changes the selection and height.
 */
using UnityEngine;

namespace Bird.Circle {

	public class CirclingFlock : MonoBehaviour {

		public Bounds m_WorldBounds;
		public float m_RotationsPerMinute = 1f;
		public bool m_Clockwise;
		public Transform m_BirdsContainer;

		public int m_MaximumHeight;
		private int kMinimumHeight = -1;

		private Bird[] m_Birds;

		private Bird m_SelectedBird;

		public Bird SelectedBird {
			get { return m_SelectedBird; }
		}

		public void InstantiateFlock(int numberOfBirds) {
			m_Birds = new Bird[numberOfBirds];

			// Birds are spread evenly, starting half a turn round. With 4 birds the step is π/2
			// and bird 0 sits at angle π, so x is 0 and z is -extents.z.
			float stepRadians = 2*Mathf.PI / numberOfBirds;
			float angleOffset = Mathf.PI;

			for (int i = 0; i < numberOfBirds; i ++) {
				var bird = Bird.Create(i);
				bird.transform.SetParent(m_BirdsContainer);

				float angle = i * stepRadians + angleOffset;
				float x = Mathf.Sin(angle) * m_WorldBounds.extents.x;
				float z = Mathf.Cos(angle) * m_WorldBounds.extents.z;

                var point = new Vector3(x,
                                        bird.transform.InverseTransformPoint
                                            (m_WorldBounds.min).y,
					                    z);

				bird.transform.localPosition = point;

                // The facing angle leaves out angleOffset, so with 4 birds bird 0 faces 0° and
                // bird 1 faces 90°.
                float birdAngle = i * stepRadians * Mathf.Rad2Deg;
                bird.transform.localRotation = Quaternion.AngleAxis(birdAngle, Vector3.up);
                m_Birds[i] = bird;
			}
		}

		public void SelectFirstBird() {
			SelectBirdAtIndex(0);
		}

		public void SelectBirdAtNextStep() {
			int nextIndex = 0;
			if (m_SelectedBird != null) {
				// Wraps past the last bird: with 8 birds, Step 7 gives index 0.
				nextIndex = (m_SelectedBird.Step + 1) % m_Birds.Length;
			}
			SelectBirdAtIndex(nextIndex);
		}

		private void SelectBirdAtIndex(int index) {
			if (m_SelectedBird != null) {
				m_SelectedBird.Selected = false;
			}

			m_SelectedBird = m_Birds[index];
			m_SelectedBird.Selected = true;
		}

		public void DeselectBird() {
			if (m_SelectedBird != null) {
				m_SelectedBird.Selected = false;
				m_SelectedBird = null;
			}
		}

		public void Rotate() {
			// 1 rotation per minute is 6 degrees per second, scaled by deltaTime, so this must be
			// called once per frame.
			float degreesPerSecond = 360 * (m_RotationsPerMinute / 60);
			float sign = m_Clockwise ? 1 : -1;
			transform.Rotate(Vector3.up * sign * degreesPerSecond * Time.deltaTime);
        }

        public void ResetRotation() {
            transform.rotation = Quaternion.identity;
        }

		public bool RaiseSelectedBird() {
			return SetBirdHeight(m_SelectedBird, m_SelectedBird.Height + 1);
		}

		public bool LowerSelectedBird() {
			return SetBirdHeight(m_SelectedBird, m_SelectedBird.Height - 1);
		}

		private bool SetBirdHeight(Bird bird, int height) {
			if (height < kMinimumHeight || height > m_MaximumHeight) {
				return false;
			}

			// Levels map evenly over the bounds height, with level -1 at zero. A size.y of 10 and
			// m_MaximumHeight of 4 give 2 units per level, so level 2 sits at 6.
			float worldHeight = m_WorldBounds.size.y / (m_MaximumHeight - kMinimumHeight) * (height + 1);
			bird.SetHeight(height, worldHeight);

			return true;
		}

		private void OnDrawGizmos() {
			Gizmos.DrawWireCube(transform.position + m_WorldBounds.center, m_WorldBounds.size);
        }

	}

}
