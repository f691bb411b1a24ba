/*
 * Plays a pulse that grows the indicator from m_FromScale to m_ToScale while fading its image from
 * m_VisibleColor to fully transparent.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Bird.Draw
{
    public class UIToggleStepIndicator : MonoBehaviour
    {
        public Image m_Image;
        public AnimationData m_AnimationData;
        public Vector3 m_FromScale;
        public Vector3 m_ToScale;
        public Color m_VisibleColor;
        private AnimationRoutine m_AnimationRoutine = new AnimationRoutine();

        public void Animate()
        {
            // Every call restarts from the visible colour and the start scale, whatever the
            // previous pulse left, and ends hidden at the target scale.
            Vector3 fromScale = m_FromScale;
            Vector3 toScale = m_ToScale;
            Color hiddenColor = WELSAVAN.Utilities.ColorUtility.ColorWithAlpha(m_VisibleColor, 0f);

            m_AnimationRoutine.Run(
                this,
                m_AnimationData.m_Duration,
                (float progress01) =>
                {
                    float easedProgress01 = m_AnimationData.m_Curve.Evaluate(progress01);
                    this.transform.localScale = Vector3.LerpUnclamped(fromScale, toScale, easedProgress01);
                    // Colour uses the clamped Lerp while scale uses LerpUnclamped, so only the
                    // scale can overshoot.
                    m_Image.color = Color.Lerp(m_VisibleColor, hiddenColor, easedProgress01);
                },
                () =>
                {
                    this.transform.localScale = toScale;
                    m_Image.color = hiddenColor;
                });
        }
    }
}
