/*
 * Records one pointer drag as a list of world points, shows it in a LineRenderer kept per
 * m_EditableActorId, and reports begin, update, end or cancel to the responder. Input is ignored
 * while the event system's selected object is on a blocking layer. A new point is kept only when
 * it is more than kMinimumPathSegmentLength from the last one, and the list stops growing at
 * kMaximumPathSegmentCount. A path with fewer than kMinimumPathSegmentCount points is reported as
 * cancelled rather than ended.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.EventSystems;

namespace Bird.Flow {

	public class PathDrawer : MonoBehaviour {

		static int kInvalidTouchId = -1;
		static float kMinimumPathSegmentLength = 1;
        /// <summary>
        /// Static initializers run in text order, so kMinimumPathSegmentLength must stay above
        /// these. With a length of 1 they are 5 and 500; with 0.5 they would be 10 and 1000, which
        /// keeps paths at about 5 to 500 units.
        /// </summary>
        static int kMinimumPathSegmentCount = Mathf.RoundToInt(5 / kMinimumPathSegmentLength);
        static int kMaximumPathSegmentCount = Mathf.RoundToInt(500 / kMinimumPathSegmentLength);

		public IPathDrawerResponder m_Responder;

        public Camera m_WorldCamera;
        public LayerMask m_BlockingLayer;

        List<Vector3> m_CurrentPath;
		int m_TrackedTouchId = kInvalidTouchId;

		public LineRenderer m_PathRendererPrefab;
		Dictionary<int, LineRenderer> m_PathRenderers;
        [HideInInspector]
		public int m_EditableActorId;

		public bool IsDrawing {
			get { return m_TrackedTouchId != kInvalidTouchId; }
		}

		private void Awake() {
			m_CurrentPath = new List<Vector3>();
			m_PathRenderers = new Dictionary<int, LineRenderer>();
		}

		private void Update() {
            EventSystem eventSystem = EventSystem.current;
            if (eventSystem != null) {
                GameObject selectedGameObject = eventSystem.currentSelectedGameObject;
                // Layer test: an object on layer 5 gives bit 32, which blocks input only if that
                // bit is set in the mask.
                if (selectedGameObject != null && ((1 << selectedGameObject.layer) & m_BlockingLayer.value) != 0) {
                    return;
                }
            }

			if (Input.touchSupported) {
				if (Input.touchCount > 0) {

					// With no drag in progress, only a touch in its Began phase starts one; other
					// fingers are ignored until that drag ends.
					if (m_TrackedTouchId == kInvalidTouchId) {
						foreach (Touch touch in Input.touches) {
							if (touch.phase == TouchPhase.Began) {
								m_TrackedTouchId = touch.fingerId;
                                var point = ScreenToWorldPoint(touch.position);
								BeginPath(point);
								break;
							}
						}
					} else {
						Touch? trackedTouch = null;
						foreach (Touch candidate in Input.touches) {
							if (candidate.fingerId == m_TrackedTouchId) {
								trackedTouch = candidate;
								break;
							}
						}

						// If the tracked finger is gone from the touch list, tracking is reset
						// without telling the responder.
						if (trackedTouch == null) {
							Debug.LogError("Can't find tracked touch.");
							m_TrackedTouchId = kInvalidTouchId;
							return;
						}

						var touch = (Touch)trackedTouch;
						switch (touch.phase) {
							case TouchPhase.Moved: {
                                var point = ScreenToWorldPoint(touch.position);
								if (IsPositionValidForPath(point)) {
									UpdatePath(point);
								}
								break;
							}
							case TouchPhase.Ended:
							case TouchPhase.Canceled: {
                                // The release point is added, if it is far enough away, before the
                                // path is ended.
                                var point = ScreenToWorldPoint(touch.position);
                                if (IsPositionValidForPath(point)) {
                                    UpdatePath(point);
                                }
                                EndPath();
								m_TrackedTouchId = kInvalidTouchId;
								break;
							}
						}
					}
				}
			} else {
				int pointerId = 0; // Left mouse button
				if (Input.GetMouseButtonDown(pointerId)) {
					m_TrackedTouchId = pointerId;
					var point = ScreenToWorldPoint(Input.mousePosition);
					BeginPath(point);

				} else if (Input.GetMouseButton(pointerId)) {
					var point = ScreenToWorldPoint(Input.mousePosition);
					if (IsPositionValidForPath(point)) {
						UpdatePath(point);
					}

				}
				// This is checked separately from the down branch, so a press and release in one
				// frame ends the path at once.
				if (Input.GetMouseButtonUp(pointerId)) {
                    var point = ScreenToWorldPoint(Input.mousePosition);
					if (IsPositionValidForPath(point)) {
						UpdatePath(point);
					}
					EndPath();
					m_TrackedTouchId = kInvalidTouchId;

				}
			}
		}

		/// <summary>
		/// Ends the drag like a release: the responder is told the path ended or was cancelled,
		/// depending on the point count.
		/// </summary>
		public void InterruptDrawing() {
			EndPath();
            m_TrackedTouchId = kInvalidTouchId;
		}

		private void BeginPath(Vector3 worldPosition) {
			m_CurrentPath.Clear();
            m_CurrentPath.Add(worldPosition);

			LineRenderer pathRenderer = null;
			// Renderers are reused per editable actor id, so redrawing for the same id replaces
			// its old line.
			if (m_PathRenderers.ContainsKey(m_EditableActorId)) {
				pathRenderer = m_PathRenderers[m_EditableActorId];
            } else {
				pathRenderer = Object.Instantiate(m_PathRendererPrefab);
				pathRenderer.transform.SetParent(transform);
				m_PathRenderers.Add(m_EditableActorId, pathRenderer);
			}

			pathRenderer.positionCount = m_CurrentPath.Count;
			pathRenderer.SetPositions(m_CurrentPath.ToArray());

			if (m_Responder != null) {
				m_Responder.OnPathDrawerBeganNewPath(worldPosition);
			}
		}

		private void UpdatePath(Vector3 worldPosition) {
			if (m_CurrentPath.Count < kMaximumPathSegmentCount) {
				m_CurrentPath.Add(worldPosition);
				// A new array is made for each added point and handed to both the renderer and the
				// responder.
				var path = m_CurrentPath.ToArray();

				var pathRenderer = m_PathRenderers[m_EditableActorId];
				pathRenderer.positionCount = m_CurrentPath.Count;
				pathRenderer.SetPositions(path);

                if (m_Responder != null) {
					m_Responder.OnPathDrawerUpdatedCurrentPath(path);
				}
			}
		}

		private void EndPath() {
			if (m_CurrentPath.Count < kMinimumPathSegmentCount) {
				if (m_Responder != null) {
					m_Responder.OnPathDrawerCancelledCurrentPath();
				}
			} else {
				if (m_Responder != null) {
                    m_Responder.OnPathDrawerEndedCurrentPath(m_CurrentPath.ToArray());
				}
			}
		}

        private Vector3 ScreenToWorldPoint(Vector2 screenPoint) {
            var screenPosition = (Vector3)screenPoint;
            // The camera-to-drawer distance is used as the screen depth, so points are placed at
            // that distance along the pointer's ray.
            var distanceFromCamera = (transform.position - m_WorldCamera.transform.position).magnitude;
			screenPosition.z = distanceFromCamera;
            return m_WorldCamera.ScreenToWorldPoint(screenPosition);
        }

        private bool IsPositionValidForPath(Vector3 position) {
            // Needs at least one point in the path, which BeginPath provides.
            var lastPathPoint = m_CurrentPath[m_CurrentPath.Count - 1];
            var distance = (position - lastPathPoint).magnitude;
			return distance > kMinimumPathSegmentLength;
        }

	}

}
