/*
 * Base grid cell whose highlight and selection hooks do nothing until overridden.
 */
using UnityEngine;

namespace Bird.Formation
{
	public class GridCell : MonoBehaviour
	{
		public virtual void SetHighlighted(bool highlighted)
		{
			// do nothing
		}

		public virtual void SetSelected(bool selected)
		{
			// do nothing
		}
	}
}
