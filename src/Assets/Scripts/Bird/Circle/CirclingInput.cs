/*
 * Turns pointer presses inside a viewport rectangle into column selections. The screen width is
 * split into as many columns as the data source reports, and each touch or left mouse press is
 * mapped to the column where it started. The responder gets select, move and deselect calls for
 * that column. Moves are reported as world-space deltas, so a drag keeps its first column even
 * after crossing others. Besides the last mouse position, m_SelectedIndices is the only state kept
 * across frames; it maps each pointer or finger id to its column.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

namespace Bird.Circle {

	public class CirclingInput : MonoBehaviour {

		private class TrackedPointer {
			public int m_Column;
			public int m_PointerId;
			public TrackedPointer(int column, int pointerId) {
				m_Column = column;
				m_PointerId = pointerId;
			}
		}

		public Camera m_Camera;
		public Rect m_ViewportRect;

		private int m_NumberOfColumns;

		public GameObject m_DataSourceObject;
		/// <summary>
		/// Interfaces are looked up on assigned GameObjects because Unity does not serialize
		/// interface-typed fields.
		/// </summary>
		private ICirclingInputDataSource m_DataSource;

		public GameObject m_ResponderObject;
		private ICirclingInputResponder m_Responder;

		private Dictionary<int, int> m_SelectedIndices;

		Vector2 m_PreviousMousePosition;

		private void Awake() {
			m_SelectedIndices = new Dictionary<int, int>();

            m_DataSource = m_DataSourceObject.GetComponent<ICirclingInputDataSource>();
			if (m_DataSource == null) {
				Debug.LogError("No data source set.");
                return;
			}

            m_Responder = m_ResponderObject.GetComponent<ICirclingInputResponder>();
			if (m_Responder == null) {
				Debug.Log("CirclingInput has no responder.");
				return;
            }

            // The column count is read only once, here, so a later change in the data source is
            // not picked up.
            m_NumberOfColumns = m_DataSource.NumberOfColumns();
		}

		private void Update() {
			if (Input.touchSupported) {
				if (Input.touchCount > 0) {
					foreach (Touch touch in Input.touches) {
						switch (touch.phase) {
							case TouchPhase.Began: {
								if (ViewportRectContainsScreenPoint(touch.position)) {
									int column = ColumnForScreenPosition(touch.position);
									m_SelectedIndices.Add(touch.fingerId, column);

									if (m_Responder != null) {
										m_Responder.OnColumnSelected(column);
									}
								}
								break;
							}

							case TouchPhase.Moved: {
								// Only fingers that began inside the viewport are in the
								// dictionary, so other fingers are ignored until they end.
								if (m_SelectedIndices.TryGetValue(touch.fingerId, out int column)) {
									if (m_Responder != null) {
										var delta = ScreenMovementToWorldMovement(touch.position, touch.deltaPosition);
										m_Responder.OnColumnMoved(column, delta);
									}
								}
								break;
							}

							case TouchPhase.Ended:
							case TouchPhase.Canceled: {
								if (m_SelectedIndices.TryGetValue(touch.fingerId, out int column)) {
									m_SelectedIndices.Remove(touch.fingerId);
									if (m_Responder != null) {
										m_Responder.OnColumnDeselected(column);
									}
								}
								break;
							}
						}
					}
				}
			} else {
				int pointerId = 0; // Left mouse button
				if (Input.GetMouseButtonDown(pointerId)) {
					Vector2 mousePosition = Input.mousePosition;
					if (ViewportRectContainsScreenPoint(mousePosition)) {
						int column = ColumnForScreenPosition(mousePosition);
						m_SelectedIndices.Add(pointerId, column);
						// The mouse has no delta of its own, so the last position is kept to
						// compute one on each held frame.
						m_PreviousMousePosition = mousePosition;
						
						if (m_Responder != null) {
							m_Responder.OnColumnSelected(column);
						}
					}
				} else if (Input.GetMouseButton(pointerId)) {
					if (m_SelectedIndices.TryGetValue(pointerId, out int column)) {
						Vector2 mousePosition = Input.mousePosition;
						Vector2 movement = mousePosition - m_PreviousMousePosition;
						var delta = ScreenMovementToWorldMovement(mousePosition, movement);
						m_PreviousMousePosition = mousePosition;
						if (m_Responder != null) {
							m_Responder.OnColumnMoved(column, delta);
						}
					}
				}
				// This is checked on its own rather than in the else chain, so a press and release
				// in the same frame still selects and then deselects.
				if (Input.GetMouseButtonUp(pointerId)) {
					if (m_SelectedIndices.TryGetValue(pointerId, out int column)) {
						m_SelectedIndices.Remove(pointerId);
						if (m_Responder != null) {
							m_Responder.OnColumnDeselected(column);
						}
					}
				}
			}
		}

		private int ColumnForScreenPosition(Vector2 position) {
			var screenWidth = Screen.width;
			var screenFraction = position.x / screenWidth;
			// Example: with a width of 1000 and 4 columns, x 620 gives floor(2.48) = 2, and x 1000
			// gives 4, which is clamped to 3.
			return Mathf.Clamp(Mathf.FloorToInt(screenFraction * m_NumberOfColumns), 0, m_NumberOfColumns - 1);
        }

        private bool ViewportRectContainsScreenPoint(Vector2 screenPoint) {
            var viewportPoint = m_Camera.ScreenToViewportPoint(screenPoint);
            return m_ViewportRect.Contains(viewportPoint);
        }

        private Vector3 ScreenMovementToWorldMovement(Vector2 screenPosition, Vector2 screenDelta) {
			// Both points are converted at screen depth zero, because the Vector2 to Vector3
			// conversion sets z to 0; the result is the difference between the two world points.
			Vector3 previousScreenPosition = screenPosition - screenDelta;
			Vector3 previousWorldPosition = m_Camera.ScreenToWorldPoint(previousScreenPosition);
            Vector3 currentWorldPosition = m_Camera.ScreenToWorldPoint(screenPosition);
			return currentWorldPosition - previousWorldPosition;
		}

    }

}
