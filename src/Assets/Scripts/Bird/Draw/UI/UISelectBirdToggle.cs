/*
 * A bird selection toggle whose icon tints between selected and deselected colours and whose
 * has-path marker fades in or out, each on its own AnimationRoutine. A step indicator pulses on
 * request.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Bird.Draw
{
    public class UISelectBirdToggle : MonoBehaviour
    {
        public Toggle m_Toggle;

        public AnimationData m_AnimationData;

        public Image m_Icon;

        public Color m_SelectedColor;

        public Color m_DeselectedColor;

        public Image m_HasPathIcon;
        public Color m_HasPathIconColor;

        public UIToggleStepIndicator m_StepIndicator;

        private AnimationRoutine m_IconAnimationRoutine = new AnimationRoutine();

        private AnimationRoutine m_HasPathIconAnimationRoutine = new AnimationRoutine();

        public static UISelectBirdToggle Create(ToggleGroup toggleGroup, bool isOn)
        {
            UISelectBirdToggle prefab = Resources.Load<UISelectBirdToggle>("UI Select Bird Toggle - Draw");
            UISelectBirdToggle instance = Instantiate<UISelectBirdToggle>(prefab);
            instance.m_Toggle.group = toggleGroup;
            instance.m_Toggle.isOn = isOn;
            // New toggles start with the has-path marker hidden, with no animation.
            instance.SetHasPath(false, false);
            return instance;
        }

        public void SetHasPath(bool hasPath, bool animated = true)
        {
            // Hiding keeps the marker's hue and fades only its alpha to 0.
            Color toColor = hasPath ? m_HasPathIconColor : WELSAVAN.Utilities.ColorUtility.ColorWithAlpha(m_HasPathIconColor, 0f);

            // The marker is enabled before it fades in, but when hiding it is disabled only after
            // the fade reaches transparent, so the fade-out stays visible.
            if (hasPath)
            {
                // Immediately reveal the has path icon
                m_HasPathIcon.enabled = true;
            }

            if (animated)
            {
                // Starts from the current colour, so a reversal mid-fade continues from where it
                // is.
                Color fromColor = m_HasPathIcon.color;

                m_HasPathIconAnimationRoutine.Run(
                    this,
                    m_AnimationData.m_Duration,
                    (float progress01) =>
                    {
                        float easedProgress01 = m_AnimationData.m_Curve.Evaluate(progress01);
                        m_HasPathIcon.color = Color.Lerp(fromColor, toColor, easedProgress01);
                    },
                    () =>
                    {
                        m_HasPathIcon.color = toColor;

                        if (!hasPath) {
                            m_HasPathIcon.enabled = false;
                        }
                    });
            }
            else
            {
                m_HasPathIcon.color = toColor;

                if (!hasPath) {
                    m_HasPathIcon.enabled = false;
                }                
            }
        }

        public void OnToggleValueChanged()
        {
            Color fromColor = m_Icon.color;
            // The target colour comes from the toggle's state at the time of the call.
            Color toColor = m_Toggle.isOn ? m_SelectedColor : m_DeselectedColor;

            m_IconAnimationRoutine.Run(
                this,
                m_AnimationData.m_Duration,
                (float progress01) =>
                {
                    float easedProgress01 = m_AnimationData.m_Curve.Evaluate(progress01);
                    m_Icon.color = Color.Lerp(fromColor, toColor, easedProgress01);
                },
                () =>
                {
                    // Sets the exact target colour, whatever the last eased frame produced.
                    m_Icon.color = toColor;
                });
        }

        public void AnimateStep()
        {
            m_StepIndicator.Animate();
        }
    }
}
