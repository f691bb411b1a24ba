/*
 * Moves a target transform along a chain of Bezier curves over time and turns a separate transform
 * to face the direction of travel, adding a banking roll when the heading changes. FollowPath or
 * FollowPathFromIndex stops any current run, then starts one coroutine that walks the curves in
 * order and spends m_StepDuration seconds on each through a nested coroutine. That nested routine
 * reports progress each frame through OnUpdate with the curve index. m_CurrentCurveIndex and
 * m_PreviousRotationAngle carry state between curves, and IsFollowingPath is true only while the
 * outer coroutine handle is stored.
 */
using System.Collections;
using UnityEngine;

namespace Bird.Draw
{
    public class PathFollower : MonoBehaviour
    {
        [Header("Position")]
        public Transform m_TargetTransform;
        /// <summary>
        /// Seconds spent on each curve, not on the whole path; a path of 4 curves at 1 second takes
        /// about 4 seconds.
        /// </summary>
        [HideInInspector] public float m_StepDuration = 1f;

        [Header("Rotation")]
        [Range(0f, 1f)] public float m_RotationLookAheadTime;
        public float m_RotationalSpeed = 14f;
        public float m_BankingMultiplier = 7f;
        public float m_MaximumBankingAngle = 45f;
        /// <summary>
        /// Heading in degrees from the last frame that had a nonzero direction; it persists across
        /// curves and runs, so the first banking of a new run is measured against wherever the
        /// previous run left off.
        /// </summary>
        private float m_PreviousRotationAngle;
        public Transform m_TargetRotationTransform;

        private IEnumerator m_FollowPathRoutine;
        public int m_CurrentCurveIndex;

        public bool IsFollowingPath
        {
            get
            {
                return m_FollowPathRoutine != null;
            }
        }

        public void FollowPath(ContinuousBezierPath path, System.Action<float, int> OnUpdate)
        {
            FollowPathFromIndex(path, 0, OnUpdate);
        }

        public void FollowPathFromIndex(ContinuousBezierPath path, int index, System.Action<float, int> OnUpdate)
        {
            Stop();

            m_FollowPathRoutine = FollowPathRoutine(path, index, OnUpdate);
            StartCoroutine(m_FollowPathRoutine);
        }

        private IEnumerator FollowPathRoutine(ContinuousBezierPath path, int index, System.Action<float, int> OnUpdate)
        {
            for (int i = index; i < path.Length; i++)
            {
                BezierCurve curve = path.Curves[i];

                BezierCurve nextCurve = null;
                if (i < path.Length - 1)
                {
                    nextCurve = path.Curves[i + 1];
                }

                m_CurrentCurveIndex = i;
                // Yielding the nested enumerator makes the coroutine run that curve to completion
                // before the loop moves on to the next one.
                yield return FollowCurveRoutine(curve, nextCurve, i, OnUpdate);
            }

            m_FollowPathRoutine = null;
        }

        public void Stop()
        {
            if (m_FollowPathRoutine != null)
            {
                StopCoroutine(m_FollowPathRoutine);
                m_FollowPathRoutine = null;
                m_CurrentCurveIndex = 0;
            }
        }

        private IEnumerator FollowCurveRoutine(BezierCurve curve, BezierCurve nextCurve, int curveIndex, System.Action<float, int> OnUpdate)
        {
            float elapsedTime = 0;
            // Uses <= so a frame at exactly the duration still runs; elapsed time grows in frame
            // steps, so progress usually stops short of 1, and the settle step after the loop
            // covers the rest.
            while (elapsedTime <= m_StepDuration)
            {
                float progress01 = elapsedTime / m_StepDuration;
                m_TargetTransform.position = curve.Evaluate(progress01);

                // Update rotation

                Vector3 curveDirection;
                // Near the end of a curve the look-ahead spills onto the next one: with look-ahead
                // 0.2 and progress 0.9, 0.9 >= 0.8 holds and the next curve is sampled at 0.1.
                if (nextCurve != null && progress01 >= 1f - m_RotationLookAheadTime) {
                    float nextCurveProgress01 = progress01 - 1f + m_RotationLookAheadTime;
                    Vector3 nextPointOnCurve = nextCurve.Evaluate(nextCurveProgress01);
                    curveDirection = nextPointOnCurve - m_TargetTransform.position;
                } else {
                    curveDirection = curve.Evaluate(progress01 + m_RotationLookAheadTime) - m_TargetTransform.position;
                }

                if (curveDirection != Vector3.zero)
                {
                    // Rotate to face curve direction

                    float angle = Mathf.Atan2(curveDirection.y, curveDirection.x) * Mathf.Rad2Deg;
                    Quaternion baseRotation = Quaternion.AngleAxis(angle, Vector3.forward);

                    // Add banking over direction changes

                    float deltaAngle = angle - m_PreviousRotationAngle;
                    // Banking scales the frame-to-frame turn: a 3 degree turn at multiplier 7
                    // gives 21 degrees, while a 10 degree turn gives 70 and is clamped to 45; the
                    // roll is applied about the x axis after the heading.
                    float bankingAngle = deltaAngle * m_BankingMultiplier;
                    float clampedBankingAngle = Mathf.Clamp(bankingAngle, -m_MaximumBankingAngle, m_MaximumBankingAngle);
                    Quaternion bankingRotation = Quaternion.AngleAxis(clampedBankingAngle, Vector3.right);

                    // Combine rotations in order

					Quaternion combinedRotation = baseRotation * bankingRotation;

                    // Only the first frame of a run from curve 0 snaps the rotation; later frames,
                    // and runs started at a later index, ease toward the target.
                    if (progress01 == 0 && curveIndex == 0)
                    {
                        m_TargetRotationTransform.rotation = combinedRotation;
                    }
                    else
                    {
                        // Each frame moves a deltaTime-scaled fraction of the way; at 60 frames
                        // per second and speed 14 that is about 0.23, so the smoothing depends on
                        // frame rate.
                        m_TargetRotationTransform.rotation = Quaternion.Slerp(m_TargetRotationTransform.rotation, combinedRotation, Time.deltaTime * m_RotationalSpeed);
                    }

                    m_PreviousRotationAngle = angle;
                }

                if (OnUpdate != null)
                {
                    OnUpdate(progress01, curveIndex);
                }

                yield return null;
                elapsedTime += Time.deltaTime;
            }

            // Ensure we settle at the end point

            m_TargetTransform.position = curve.m_End;

            if (OnUpdate != null)
            {
                OnUpdate(1f, curveIndex);
            }
        }

        /// <summary>
        /// Places the target on the curve start and sets a heading with no banking or smoothing,
        /// leaving m_PreviousRotationAngle unchanged.
        /// </summary>
        public void AlignToStartOfCurve(BezierCurve curve)
        {
            m_TargetTransform.position = curve.m_Start;

            Vector3 curveDirection = curve.Evaluate(m_RotationLookAheadTime) - curve.m_Start;
            if (curveDirection != Vector3.zero)
            {
                float angle = Mathf.Atan2(curveDirection.y, curveDirection.x) * Mathf.Rad2Deg;
                Quaternion rotation = Quaternion.AngleAxis(angle, Vector3.forward);
                m_TargetRotationTransform.rotation = rotation;
            }
        }
    }
}
