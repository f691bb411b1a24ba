/*
 * Shows one curve of a drawn path as a line with a note sprite at its start and an end marker, and
 * plays the note, colour and destroy animations on it. Create loads the prefab, sets colour and
 * padding, then lays a straight padded line from start to end and turns the note toward the
 * curve's initial direction. The note pulse and the destroy fade each run through their own
 * AnimationRoutine. SetColor recolours the line, note and end marker together, and the destroy
 * fade reuses it every frame.
 */
using UnityEngine;

namespace Bird.Draw
{
    public class PathLine : MonoBehaviour
    {
        [Header("Line Renderer")]
        public LineRenderer m_LineRenderer;
        public int m_Resolution;
        /// <summary>
        /// Set only by Create; it insets both ends of the straight line.
        /// </summary>
        private float m_LinePadding;

        [Header("Note Asset")]
        public Transform m_AssetTransform;
        public SpriteRenderer m_AssetRenderer;

        [Header("Note Animation")]
        public AnimationData m_NoteAnimationData;
        public Transform m_NoteAnimationTransform;
        public Vector3 m_NoteAnimationDefaultScale;
        public Vector3 m_NoteAnimationMaximumScale;
        private AnimationRoutine m_NoteAnimationRoutine = new AnimationRoutine();
        public float m_NoteAnimationRotationCount = 1f;

        [Header("Destroy Animation")]
        public AnimationData m_DestroyAnimationData;
        public Vector3 m_DestroyScale;
        private AnimationRoutine m_DestroyAnimationRoutine = new AnimationRoutine();

        public SpriteRenderer m_PathEnd;
        public AnimationCurve m_PathEndAnimationCurve;
        public Vector3 m_PathEndMaximumScale;

        public static PathLine Create(BezierCurve curve, Color lineColor, float linePadding)
        {
            PathLine prefab = Resources.Load<PathLine>("Path Line - Draw");
            PathLine instance = Instantiate<PathLine>(prefab);
            instance.SetColor(lineColor);
            instance.m_LinePadding = linePadding;
            instance.m_AssetTransform.position = curve.m_Start;
            // Padding is assigned above because this call reads it.
            instance.StraightLineOverCurve(curve);
            instance.m_PathEnd.transform.position = curve.m_End;
            Vector3 initialCurveDirection = BezierCurve.DirectionAtStartOfCurve(curve);
            instance.AssetFaceDirection(initialCurveDirection);
            return instance;
        }

        /// <summary>
        /// Samples the curve at m_Resolution evenly spaced points that include both ends, so 5
        /// gives progress 0, 0.25, 0.5, 0.75 and 1; the divisor needs a resolution of at least 2,
        /// and no padding is applied here.
        /// </summary>
        public void FitLineToCurve(BezierCurve curve)
        {
            Vector3[] newPositions = new Vector3[m_Resolution];
            for (int i = 0; i < m_Resolution; i++)
            {
                float progress01 = (float)i / (m_Resolution - 1);
                newPositions[i] = curve.Evaluate(progress01);
            }

            m_LineRenderer.positionCount = m_Resolution;
            m_LineRenderer.SetPositions(newPositions);
        }

        public void StraightLineOverCurve(BezierCurve curve)
        {
            int newResolution = 2;

            Vector3[] newPositions = new Vector3[newResolution];

            Vector3 startPoint = curve.m_Start;
            Vector3 endPoint = curve.m_End;

            // Both ends move inward along the start-to-end direction: start (0,0,0), end (10,0,0)
            // and padding 1 give a line from (1,0,0) to (9,0,0); padding beyond half the length
            // makes the ends pass each other.
            if (m_LinePadding > 0f)
            {
                Vector3 direction = (curve.m_End - curve.m_Start).normalized;
                startPoint = startPoint + direction * m_LinePadding;
                endPoint = endPoint - direction * m_LinePadding;
            }

            newPositions[0] = startPoint;
            newPositions[1] = endPoint;

            m_LineRenderer.positionCount = newResolution;
            m_LineRenderer.SetPositions(newPositions);
        }

        public void AssetFaceDirection(Vector3 direction)
        {
            if (direction == Vector3.zero)
            {
                // Invalid; can't face this direction
                return;
            }

            // Heading angle in the x-y plane, so direction (0,1,0) gives 90 degrees about the z
            // axis.
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            Quaternion quaternion = Quaternion.AngleAxis(angle, Vector3.forward);
            SetDirectionRotation(quaternion);
        }

        private void SetDirectionRotation(Quaternion rotation)
        {
            m_AssetTransform.rotation = rotation;
        }

        public void SetColor(Color color)
        {
            m_LineRenderer.startColor = color;
            m_LineRenderer.endColor = color;
            m_AssetRenderer.color = color;
            m_PathEnd.color = color;
        }

        public void DestroyPathLine(bool animated)
        {
            // Shared by both branches, so the object is destroyed either at once or when the fade
            // completes.
            System.Action destroyObject = delegate ()
            {
                Destroy(this.gameObject);
            };

            if (animated)
            {
                // In world space the line position is offset, so switch to local space for this animation
                m_LineRenderer.useWorldSpace = false;

                // The whole object scales toward m_DestroyScale while every coloured part fades to
                // alpha 0 from the note colour; LerpUnclamped lets an overshooting curve pass the
                // target scale.
                Vector3 fromScale = this.transform.localScale;
                Vector3 toScale = m_DestroyScale;
                Color fromColor = m_AssetRenderer.color;
                Color toColor = fromColor;
                toColor.a = 0f;

                m_DestroyAnimationRoutine.Run(
                    this,
                    m_DestroyAnimationData.m_Duration,
                    (float progress01) =>
                    {
                        float easedProgress01 = m_DestroyAnimationData.m_Curve.Evaluate(progress01);

                        this.transform.localScale = Vector3.LerpUnclamped(fromScale, toScale, easedProgress01);
                        this.SetColor(Color.Lerp(fromColor, toColor, easedProgress01));
                    },
                    destroyObject);
            }
            else
            {
                destroyObject();
            }
        }

        public void AnimateNoteTriggered()
        {
            Vector3 fromScale = m_NoteAnimationDefaultScale;
            Vector3 toScale = m_NoteAnimationMaximumScale;
            // Captured at the call, so each pulse spins relative to where the note faced when it
            // was triggered.
            Quaternion startRotation = m_NoteAnimationTransform.rotation;

            m_NoteAnimationRoutine.Run(
                this,
                m_NoteAnimationData.m_Duration,
                (float progress01) =>
                {
                    float easedProgress01 = m_NoteAnimationData.m_Curve.Evaluate(progress01);

                    m_NoteAnimationTransform.localScale = Vector3.LerpUnclamped(fromScale, toScale, easedProgress01);

                    // The spin follows raw progress while the scale follows eased progress; with a
                    // count of 1 the note turns from 0 to 360 degrees.
                    float rotation = Mathf.Lerp(0, 360 * m_NoteAnimationRotationCount, progress01);
                    Quaternion quaternion = Quaternion.AngleAxis(rotation, Vector3.forward);
                    m_NoteAnimationTransform.rotation = startRotation * quaternion;

                    // The end marker only pulses once MakePathEndVisible has enabled it.
                    if (m_PathEnd.enabled)
                    {
                        float easedProgress01ForPathEnd = m_PathEndAnimationCurve.Evaluate(progress01);
                        m_PathEnd.transform.localScale = Vector3.LerpUnclamped(Vector3.one, m_PathEndMaximumScale, easedProgress01ForPathEnd);
                    }
                },
                () =>
                {
                    // The completion restores both scales but leaves the note rotation as the last
                    // frame set it.
                    m_NoteAnimationTransform.localScale = fromScale;

                    if (m_PathEnd.enabled)
                    {
                        m_PathEnd.transform.localScale = Vector3.one;
                    }
                });
        }

        public void MakePathEndVisible()
        {
            m_PathEnd.enabled = true;
        }
    }
}
