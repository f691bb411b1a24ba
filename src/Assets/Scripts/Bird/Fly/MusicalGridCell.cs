/*
 * One grid cell, with a base sprite and a glow sprite that fade between a default and a
 * highlighted color. Create instantiates the prefab loaded from Resources, and Awake applies the
 * default look at once with no animation. SetHighlighted changes both renderers together through
 * one AnimationRoutine. The glow is switched on when highlighting starts and switched off only
 * after un-highlighting has finished.
 */
using WELSAVAN.Utilities;
using UnityEngine;

namespace Bird.Fly
{
	public class MusicalGridCell : MonoBehaviour
	{
		public SpriteRenderer m_SpriteRenderer;
		public SpriteRenderer m_GlowRenderer;

		[Header("Coloring")]
		public Color m_DefaultColor;
		public Color m_HighlightedColor;

		public AnimationData m_HighlightAnimationData;
		/// <summary>
		/// Each cell has one routine, reused by every animated color change.
		/// </summary>
		private AnimationRoutine m_HighlightRoutine = new AnimationRoutine();

		public static MusicalGridCell Create()
		{
			MusicalGridCell prefab = Resources.Load<MusicalGridCell>("MusicalGridCell - Fly");
			return Instantiate(prefab);
		}

		private void Awake()
		{
			m_SpriteRenderer.color = m_DefaultColor;
			m_GlowRenderer.color = m_DefaultColor;
			SetHighlighted(false, false);
		}

		public void SetHighlighted(bool highlighted, bool animated = true)
		{
			// The fade starts from the color shown now, so a fade that is cut off continues from
			// its current color instead of jumping.
			Color fromColor = m_SpriteRenderer.color;
			Color toColor = highlighted ? m_HighlightedColor : m_DefaultColor;

			if (highlighted)
			{
				// The glow is enabled before the fade starts so it can be seen fading in.
				m_GlowRenderer.enabled = true;
			}

			if (animated)
			{
				m_HighlightRoutine.Run(this, m_HighlightAnimationData.m_Duration,
					(progress01) =>
					{
						float curveValue = m_HighlightAnimationData.m_Curve.Evaluate(progress01);
						// LerpUnclamped lets curve values outside 0 to 1 push the color past
						// either end, for example to overshoot.
						m_SpriteRenderer.color = Color.LerpUnclamped(fromColor, toColor, curveValue);
						m_GlowRenderer.color = Color.LerpUnclamped(fromColor, toColor, curveValue);
					},
					() =>
					{
						m_SpriteRenderer.color = toColor;
						m_GlowRenderer.color = toColor;
						// The glow is turned off only once the fade-out is done, so it does not
						// vanish at the start.
						if (!highlighted)
						{
							m_GlowRenderer.enabled = false;
						}
					});
			}
			else
			{
				m_SpriteRenderer.color = toColor;
				m_GlowRenderer.color = toColor;
				if (!highlighted)
				{
					m_GlowRenderer.enabled = false;
				}
			}
		}
	}
}
