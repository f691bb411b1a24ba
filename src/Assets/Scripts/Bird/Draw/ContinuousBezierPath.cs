/*
 * Builds a smooth chain of Bezier curves from a sequence of drawn points, starting at m_Origin.
 * Each new point adds a curve from the previous end. The shared joint then gets matching tangent
 * controls, so the previous curve's second control and the new curve's first control lie on one
 * line through the joint. CurveToPosition makes a preview curve with the same first-control rule
 * without storing it. Control arm lengths scale with the neighbouring segment but are clamped to a
 * fixed range.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Bird.Draw
{
	public class ContinuousBezierPath {
		private List<BezierCurve> m_Curves;
		public Vector3 m_Origin;

		/// <summary>
		/// Arm length is a quarter of the neighbouring segment's length, clamped to between 8 and
		/// 10 world units.
		/// </summary>
		private float m_ControlPointLength01 = 0.25f;
		private float m_MinimumControlPointLength = 8f;
		private float m_MaximumControlPointLength = 10f;

		public ContinuousBezierPath() {
			m_Curves = new List<BezierCurve> ();
		}

		public List<BezierCurve> Curves {
			get { return m_Curves; }
		}

		public int Length {
			get { return m_Curves.Count; }
		}

		public BezierCurve EndCurve {
			// Throws on an empty path; callers check Length or HasPath first.
			get { return m_Curves [Length - 1]; }
		}

		public Vector3 EndPoint {
			get {
				if (m_Curves.Count == 0) {
					return m_Origin;
				} else {
					return m_Curves [m_Curves.Count - 1].m_End;
				}
			}
		}

		// Curves

		public void AddPosition(Vector3 worldPosition) {
			// The first curve has no previous curve, so its controls are left as the BezierCurve
			// constructor sets them.
			if (m_Curves.Count == 0) {
				var newCurve = new BezierCurve (m_Origin, worldPosition);
				m_Curves.Add (newCurve);
			} else {
				// Get last curve
				var lastCurve = m_Curves [m_Curves.Count - 1];
				var point = lastCurve.m_End;
				var nextPoint = worldPosition;

				var newCurve = new BezierCurve (point, nextPoint);

				// Adding a point rewrites the previous curve's second control. The joint's tangent
				// depends on the new point, so the last curve only gets its final shape once
				// another point follows it.
				var controlPoints = ControlPointsForPoint (point, lastCurve.m_Start, nextPoint);
				lastCurve.m_Control2 = controlPoints [0];
				newCurve.m_Control1 = controlPoints [1];

				m_Curves.Add (newCurve);
			}
		}

		public BezierCurve CurveToPosition(Vector3 position) {
			Vector3 previousPoint;
			Vector3 point;

			// With no curves, the previous point equals the joint. The direction to previous is
			// then zero after normalising, so the tangent simply points at the target.
			if (m_Curves.Count == 0) {
				previousPoint = m_Origin;
				point = m_Origin;
			} else {
				var lastCurve = m_Curves [m_Curves.Count - 1];
				previousPoint = lastCurve.m_Start;
				point = lastCurve.m_End;
			}

			var fromPoint = point;
			var toPoint = position;
			var curve = new BezierCurve (fromPoint, toPoint);

			var controlPoints = ControlPointsForPoint (fromPoint, previousPoint, toPoint);
			curve.m_Control1 = controlPoints [1];

			return curve;
		}

		// Control Points

		private Vector3[] ControlPointsForPoint(Vector3 point, Vector3 previousPoint, Vector3 nextPoint) {
			var directionToPrevious = previousPoint - point;
			var normalizedDirectionToPrevious = directionToPrevious.normalized;

			var directionToNext = nextPoint - point;
			var normalizedDirectionToNext = directionToNext.normalized;

			// The difference of the two unit directions is the joint's tangent, pointing back
			// towards the previous point. Control 0 goes that way and control 1 goes the opposite
			// way, so both lie on one line through the joint.
			var bisectingDirection = (normalizedDirectionToPrevious - normalizedDirectionToNext).normalized;

			var controlPoints = new Vector3[2];
			controlPoints[0] = ControlPointPosition(point, previousPoint, normalizedDirectionToPrevious, bisectingDirection);
			controlPoints[1] = ControlPointPosition(point, nextPoint, normalizedDirectionToNext, -bisectingDirection);

			return controlPoints;
		}

		private Vector3 ControlPointPosition(Vector3 point, Vector3 otherPoint, Vector3 directionToOther, Vector3 directionToControlPoint) {
			var angle = Vector3.Angle (directionToOther, directionToControlPoint) * Mathf.Deg2Rad;
			var desiredLength = (otherPoint - point).magnitude * m_ControlPointLength01;
			// The desired length is divided by the cosine of the angle between the tangent and the
			// neighbour direction, then clamped. Neighbour 40 away at 0° gives 10. At 60° it gives
			// 20, clamped to 10. Neighbour 20 away at 0° gives 5, raised to 8. Angles at or past
			// 90° give huge or negative values that clamp to the limits.
			var controlPointOffset = Mathf.Clamp(desiredLength / Mathf.Cos(angle), m_MinimumControlPointLength, m_MaximumControlPointLength);
			return point + (directionToControlPoint * controlPointOffset);
		}

		// Utility

		public void Clear() {
			m_Curves.Clear ();
		}

		// Debug

		public void DrawGizmos() {
		}
	}
}
