/*
 * Cubic Bezier curve with public endpoints and control points. The constructor puts each control
 * point on its endpoint, which gives a straight segment until the controls are moved.
 */
using UnityEngine;

namespace Bird.Draw {

	public class BezierCurve {
		
		public Vector3 m_Start;
		public Vector3 m_End;
		public Vector3 m_Control1;
		public Vector3 m_Control2;

		private const float kDirectionLookAheadTime = 0.1f;

		public BezierCurve(Vector3 start, Vector3 end) {
			m_Start = start;
			m_End = end;
			m_Control1 = m_Start;
			m_Control2 = m_End;
		}

		public Vector3 Evaluate(float t) {
			t = Mathf.Clamp01(t);
			float oneMinusT = (1f - t);
			float oneMinusTSquared = oneMinusT * oneMinusT;
			float oneMinusTCubed = oneMinusTSquared * oneMinusT;
			// These are the Bernstein weights; at t = 0.5 they are 0.125, 0.375, 0.375 and 0.125.
			return (oneMinusTCubed * m_Start) + (3f * oneMinusTSquared * t * m_Control1) + (3f * oneMinusT * t * t * m_Control2) + (t * t * t * m_End);
		}

		public static Vector3 DirectionAtStartOfCurve(BezierCurve curve) {
			Vector3 position = curve.m_Start;
			// Approximates the start tangent by sampling at t = 0.1; if that point equals the
			// start, normalized returns the zero vector.
			Vector3 lookAhead = curve.Evaluate(kDirectionLookAheadTime);
			return (lookAhead - position).normalized;
		}
		
		public static Vector3 StraightDirectionOfCurve(BezierCurve curve) {
			return (curve.m_End - curve.m_Start).normalized;
		}
	}
}
