/*
 * Marks a boundary point with a scaled circle sprite that animates in on Start and animates out
 * before removing itself. Colours and scales are taken from index 0 for the initial look, 1 for
 * visible and 2 for the outgoing state, so both arrays need at least three entries. Only one
 * animation coroutine runs at a time, because starting another stops the current one.
 */
using System.Collections;
using UnityEngine;

namespace Bird.Draw
{
    public class PathSegmentBoundary : MonoBehaviour
    {
        public SpriteRenderer m_Sprite;
        public Color[] m_Colors;
        public Vector3[] m_Scales;
        public Transform m_ScaleTransform;
        public AnimationData m_AnimationData;
        private IEnumerator m_AnimationRoutine;
        private bool m_IsBeingDestroyed;

        public static PathSegmentBoundary Create(Vector3 position, float radius)
        {
            PathSegmentBoundary prefab = Resources.Load<PathSegmentBoundary>("Path Segment Boundary - Draw");
            PathSegmentBoundary instance = Instantiate<PathSegmentBoundary>(prefab);
            instance.transform.position = position;
            // Scale is the diameter, so radius 0.5 gives a uniform scale of 1.
            instance.transform.localScale = Vector3.one * (radius * 2f);
            return instance;
        }

        private void Awake()
        {
            m_Sprite.color = m_Colors[0];
            m_ScaleTransform.localScale = m_Scales[0];
        }

        private void Start()
        {
            // Destroy can be called right after Create, before Start; this flag keeps Start from
            // replacing the outgoing animation with the appear animation.
            if (m_IsBeingDestroyed)
            {
                return;
            }

            Animate(true);
        }

        public void Destroy()
        {
            m_IsBeingDestroyed = true;

            Animate(false, delegate ()
            {
                // Called with an argument, this resolves to Unity's Object.Destroy, not to this
                // class's parameterless method.
                Destroy(this.gameObject);
            });
        }

        private void Animate(bool visible, System.Action completion = null)
        {
            if (m_AnimationRoutine != null)
            {
                StopCoroutine(m_AnimationRoutine);
                m_AnimationRoutine = null;
            }

            m_AnimationRoutine = this.AnimationRoutine(visible, completion);
            StartCoroutine(m_AnimationRoutine);
        }

        private IEnumerator AnimationRoutine(bool visible, System.Action completion = null)
        {
            // Starting from the current colour and scale lets a reversal continue smoothly from a
            // half-finished animation.
            Color fromColor = m_Sprite.color;
            Color toColor = visible ? m_Colors[1] : m_Colors[2];

            Vector3 fromScale = m_ScaleTransform.localScale;
            Vector3 toScale = visible ? m_Scales[1] : m_Scales[2];

            float duration = m_AnimationData.m_Duration;
            float elapsedTime = 0;

            while (elapsedTime <= duration)
            {
                float progress01 = elapsedTime / duration;
                float easedProgress01 = m_AnimationData.m_Curve.Evaluate(progress01);
                m_Sprite.color = Color.Lerp(fromColor, toColor, easedProgress01);
                m_ScaleTransform.localScale = Vector3.LerpUnclamped(fromScale, toScale, easedProgress01);
                yield return null;
                elapsedTime += Time.deltaTime;
            }

            // The loop can end short of progress 1, so these lines snap to the exact targets
            // before the completion runs.
            m_Sprite.color = toColor;
            m_ScaleTransform.localScale = toScale;

            if (completion != null)
            {
                completion();
            }
        }
    }
}
