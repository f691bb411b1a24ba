using UnityEngine;

namespace WELSAVAN.UI
{
	/// A canvas that a UINavigationController pushes by the name of its prefab.
	public class UICanvasController : MonoBehaviour
	{
		/// <summary>
		/// Set by UINavigationController when it pushes this canvas.
		/// </summary>
		[HideInInspector]
		public UINavigationController m_NavigationController;

		/// Called once the canvas is pushed and configured.
		public virtual void CanvasControllerDidLoad()
		{
		}
	}
}
