/*
 * A grid cell that shows selection by swapping its sprite tint between two colours and ignores
 * highlighting; it starts in the default colour from Awake.
 */
using UnityEngine;

namespace Bird.Formation
{
	public class DiamondGridCell : GridCell
	{
		public SpriteRenderer m_SpriteRenderer;

		[Header("Selection")]
		public Color m_DefaultColor;
		public Color m_SelectedColor;

		private void Awake()
		{
			m_SpriteRenderer.color = m_DefaultColor;
		}

		public override void SetHighlighted(bool highlighted)
		{
			// do nothing
		}

		public override void SetSelected(bool selected)
		{
			m_SpriteRenderer.color = selected ? m_SelectedColor : m_DefaultColor;
		}
	}
}
