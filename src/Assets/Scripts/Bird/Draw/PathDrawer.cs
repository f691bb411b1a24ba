/*
 * Turns one touch or left-mouse drag inside a viewport rectangle into a ContinuousBezierPath. A
 * drag commits points only at fixed spacing along the pointer's direction, and shorter moves only
 * update a preview curve. Each event is passed to the responder in order: path began and segment
 * began, then repeated path updated and segment completed, plus segment updates. On release it
 * sends path completed, or cancelled for an empty path, followed by segment cancelled. Only the
 * first pointer to touch down is tracked, and the stroke ends on reaching m_MaximumLength curves.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Bird.Draw {
	public class PathDrawer : MonoBehaviour {
		// View

		[Header ("View")]
		public Camera m_Camera;

		public Rect m_ViewportRect;

		// Options

		[Header ("Options")]
		public float m_PathSegmentDistance;
		public float m_PathZOffset;
		public int m_MaximumLength; // Maximum amount of bezier curves in a path

		// Responder

		[Header ("Responder")]
		public GameObject m_ResponderObject;
		public IPathDrawerResponder m_Responder;

		// Drawing

		public Boolean DrawingInProgress {
			// A stroke is in progress while a pointer id is being tracked; HandleInputEnded clears
			// it.
			get { return m_TrackedTouchId != null; }
		}

		private int? m_TrackedTouchId;
		private ContinuousBezierPath m_SmoothedPath;

		void Awake() {
			m_Responder = m_ResponderObject.GetComponent<IPathDrawerResponder> ();
		}

		void Update() {
			if (Input.touchSupported) {
				if (Input.touchCount > 0) {
					var touches = Input.touches;

					foreach (var touch in touches) {
						switch (touch.phase) {
						case TouchPhase.Began:
							HandleInputBegan(touch.position, touch.fingerId);
							break;
						case TouchPhase.Moved:
							HandleInputMoved(touch.position, touch.fingerId);
							break;
						case TouchPhase.Ended:
						case TouchPhase.Canceled:
							HandleInputEnded(touch.fingerId);
							break;
						}
					}
				}
			} else {
				const int leftMouseButton = 0;

				// Release is checked separately from press and hold, so a click that goes down and
				// up in one frame still ends the stroke it began.
				if (Input.GetMouseButtonDown(leftMouseButton)) {
					HandleInputBegan(Input.mousePosition, PointerInputModule.kMouseLeftId);
				} else if (Input.GetMouseButton(leftMouseButton)) {
					HandleInputMoved(Input.mousePosition, PointerInputModule.kMouseLeftId);
				}
				if (Input.GetMouseButtonUp(leftMouseButton)) {
					HandleInputEnded(PointerInputModule.kMouseLeftId);
				}
			}
		}

		private void HandleInputBegan(Vector2 inputPosition, int pointerId) {
			// Ignore if touching UI
			if (m_TrackedTouchId.HasValue ||
				EventSystem.current.IsPointerOverGameObject(pointerId) ||
				!ViewportRectContainsScreenPoint(inputPosition)) {
				return;
			}

			// Only this pointer's moves and release are handled until it ends; other touches are
			// ignored.
			m_TrackedTouchId = pointerId;

			var screenPosition3D = (Vector3)inputPosition;
			// The z value is the distance from the camera, so every path point lies on one plane
			// in front of it.
			screenPosition3D.z = m_PathZOffset;
			var worldPosition = m_Camera.ScreenToWorldPoint (screenPosition3D);

			BeginPath (worldPosition);
		}

		private void HandleInputMoved(Vector2 inputPosition, int pointerId) {
			if (m_TrackedTouchId == pointerId) {
				// At the curve limit, the stroke is ended as if released, and the path completes
				// normally.
				if (m_SmoothedPath.Length == m_MaximumLength) {
					HandleInputEnded (pointerId);
					return;
				}

				// Clamping keeps a drag that leaves the drawing area on the area's edge instead of
				// ending the stroke.
				var clampedScreenPosition = ClampScreenPositionToViewport(inputPosition);

				var screenPosition3D = (Vector3)clampedScreenPosition;
				screenPosition3D.z = m_PathZOffset;
				var intendedWorldPosition = m_Camera.ScreenToWorldPoint (screenPosition3D);

				var startWorldPosition = m_SmoothedPath.EndPoint;
				var toWorldPosition = intendedWorldPosition - startWorldPosition;
				var movementDirection = toWorldPosition.normalized;
				var movementDistance = toWorldPosition.magnitude;

				if (movementDistance >= m_PathSegmentDistance) {
					// Points are placed at whole multiples of the spacing from the current end,
					// and the remainder is dropped. With spacing 1 and a 2.5 move, points go at 1
					// and 2, and the next frame measures from the point at 2.
					var numberOfSubdivisions = Mathf.FloorToInt(movementDistance / m_PathSegmentDistance);

					for (var i = 1; i <= numberOfSubdivisions; i++) {
						Vector3 subdivision = startWorldPosition + (movementDirection * (m_PathSegmentDistance * i));
						UpdatePath(subdivision);
					}
				} else if (m_Responder != null) {
					var curve = m_SmoothedPath.CurveToPosition(intendedWorldPosition);
					m_Responder.OnPathSegmentUpdated(curve);
				}
			}
		}

		private void HandleInputEnded(int pointerId) {
			if (m_TrackedTouchId == pointerId) {
				m_TrackedTouchId = null;

				CompletePath ();
			}
		}

		private void BeginPath(Vector3 worldPosition) {
			m_SmoothedPath = new ContinuousBezierPath ();
			m_SmoothedPath.m_Origin = worldPosition;

			if (m_Responder != null) {
				m_Responder.OnPathBegan (worldPosition);
				m_Responder.OnPathSegmentBegan (worldPosition);
			}
		}

		private void UpdatePath(Vector3 worldPosition) {
			// Each committed point is reported as a path update followed by a completed segment,
			// so the responder can restart its preview from the new end.
			m_SmoothedPath.AddPosition(worldPosition);

			if (m_Responder != null) {
				m_Responder.OnPathUpdated (m_SmoothedPath);
				m_Responder.OnPathSegmentCompleted ();
			}
		}

		private void CompletePath() {
			if (m_Responder != null) {
				// A stroke that never moved a full spacing has no curves and is reported as
				// cancelled instead of completed.
				if (m_SmoothedPath.Length > 0) {
					m_Responder.OnPathCompleted ();
				} else {
					m_Responder.OnPathCancelled ();
				}

				// The preview segment is removed at the end of every stroke, whether completed or
				// cancelled.
				m_Responder.OnPathSegmentCancelled ();
			}
		}

		// Screen

		private Boolean ViewportRectContainsScreenPoint(Vector2 screenPoint) {
			// m_ViewportRect is in normalised viewport coordinates (0 to 1), so screen points are
			// converted before testing.
			var viewportPoint = (Vector2)m_Camera.ScreenToViewportPoint (screenPoint);
			return m_ViewportRect.Contains (viewportPoint);
		}

		private Vector2 ClampScreenPositionToViewport(Vector2 screenPoint) {
			var viewportMin = (Vector2)m_Camera.ViewportToScreenPoint (m_ViewportRect.min);
			var viewportMax = (Vector2)m_Camera.ViewportToScreenPoint (m_ViewportRect.max);

			float clampedX = Mathf.Clamp (screenPoint.x, viewportMin.x, viewportMax.x);
			float clampedY = Mathf.Clamp (screenPoint.y, viewportMin.y, viewportMax.y);

			return new Vector2 (clampedX, clampedY);
		}

		// Gizmos

		void OnDrawGizmos() {
			if (m_SmoothedPath != null) {
				m_SmoothedPath.DrawGizmos ();
			}
		}
	}
}
