using UnityEngine;

namespace Bird.Fly {
    /// <summary>
    /// Plays a one-shot hint animation. The sprite travels from the top center to the bottom center
    /// of a viewport rectangle, swinging sideways and fading in then out. It then deactivates
    /// itself. The rectangle is converted to world space on each Play, so camera changes are picked
    /// up.
    /// </summary>
    public class InstructionPointer : MonoBehaviour {
        public Camera m_Camera;
        public Rect m_MovementViewportRect;
        public SpriteRenderer m_SpriteRenderer;
        public Color m_SpriteColor;
        public AnimationData m_AnimationData;
        public bool m_DirectionRightFirst;

        private AnimationRoutine m_AnimationRoutine = new AnimationRoutine();
        
        public void Play() {

            gameObject.SetActive(true);
            
            // The viewport corners become world corners; the rectangle is rebuilt from them in
            // case the y axis flips.
            Vector2 rectMin = m_Camera.ViewportToWorldPoint(m_MovementViewportRect.min);
            Vector2 rectMax = m_Camera.ViewportToWorldPoint(m_MovementViewportRect.max);
            Rect rect = Rect.MinMaxRect(rectMin.x, rectMin.y, rectMax.x, rectMax.y);

            Vector2 fromPosition = new Vector2(rect.center.x, rect.max.y);
            Vector2 toPosition = new Vector2(rect.center.x, rect.min.y);

            // Half the width, so the sideways swing reaches the rectangle's edges.
            float horizontalOscillationAmplitude = rect.width / 2f;

            Color invisibleColor = WELSAVAN.Utilities.ColorUtility.ColorWithAlpha(m_SpriteColor, 0);

            m_AnimationRoutine.Run(this, m_AnimationData.m_Duration, (float progress01) => {
                float amount = m_AnimationData.m_Curve.Evaluate(progress01);
                
                // Position
                Vector3 position = Vector3.LerpUnclamped(fromPosition, toPosition, amount);
                // 2.4π over the whole run gives 1.2 sine cycles, driven by raw progress rather
                // than the curve. The flag picks whether the first swing goes right or left.
                position.x += Mathf.Sin(progress01 * 2.4f * Mathf.PI) * horizontalOscillationAmplitude * (m_DirectionRightFirst ? 1 : -1);
                transform.position = position;

                // Sprite color
                m_SpriteRenderer.color = Color.Lerp(invisibleColor, m_SpriteColor, Mathf.Sin(progress01 * Mathf.PI));

            }, () => {
                // The pointer hides itself when done, so Play must activate it again.
                gameObject.SetActive(false);
            });
        }
    }
}
