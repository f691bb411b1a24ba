/*
 * Glow dot for one beat: SetHighlighted fades the sprite's colour toward m_GlowColor or toward a
 * fully transparent copy of it, starting from the sprite's colour at the moment of the call.
 */
using UnityEngine;
using WELSAVAN.Utilities;

namespace Bird.Dive {
	
	public class NestBeatIndicator : MonoBehaviour {
		
		public SpriteRenderer m_GlowSprite;
		public Color m_GlowColor;
		public AnimationData m_HighlightAnimationData;
		
		private AnimationRoutine m_HighlightRoutine = new AnimationRoutine();
		
		public void SetActive(bool active) {
			gameObject.SetActive(active);
		}

		public void SetHighlighted(bool highlighted, bool animated = true) {
			Color toColor = highlighted ? m_GlowColor : ColorUtility.ColorWithAlpha(m_GlowColor, 0f);
			if (animated) {
				Color fromColor = m_GlowSprite.color;
				m_HighlightRoutine.Run(
					this, 
					m_HighlightAnimationData.m_Duration, 
					(progress01) => {
						float easedProgress = m_HighlightAnimationData.m_Curve.Evaluate(progress01);
						m_GlowSprite.color = Color.Lerp(fromColor, toColor, easedProgress);
					}, 
					() => {
						m_GlowSprite.color = toColor;
					}
				);
			}
			else {
				// A non-animated call sets the final colour at once.
				m_GlowSprite.color = toColor;
			}
		}
	}
}
