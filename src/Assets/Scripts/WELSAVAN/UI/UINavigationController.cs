/*
 * Keeps a stack of canvas controllers instantiated from Resources prefabs under this object.
 * Pushing hides the current top and shows the new one, and popping destroys the top and
 * reactivates the one below. A push sets the back-reference, then runs the caller's configure
 * callback, then CanvasControllerDidLoad.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WELSAVAN.UI
{
	/// A stack of canvases: the top one shows, the ones beneath it hide until it is popped.
	public class UINavigationController : MonoBehaviour
	{
		private Stack<UICanvasController> m_CanvasControllers = new Stack<UICanvasController>();

		public void PushCanvasController(string prefabName, Action<UICanvasController> configure)
		{
			UICanvasController prefab = Resources.Load<UICanvasController>(prefabName);
			if (prefab == null)
			{
				Debug.LogErrorFormat("Cannot push canvas controller. There is no canvas controller named '{0}'.", prefabName);
				return;
			}

			if (m_CanvasControllers.Count > 0)
			{
				// The old top is hidden, not destroyed, so its state survives until the canvas
				// above it is popped.
				m_CanvasControllers.Peek().gameObject.SetActive(false);
			}

			UICanvasController canvasController = Instantiate(prefab);
			canvasController.transform.SetParent(transform, false);
			canvasController.m_NavigationController = this;
			m_CanvasControllers.Push(canvasController);

			if (configure != null)
			{
				// Configure runs before CanvasControllerDidLoad, so the load hook sees what the
				// caller set.
				configure(canvasController);
			}
			canvasController.CanvasControllerDidLoad();
		}

		public void PopCanvasController()
		{
			if (m_CanvasControllers.Count == 0)
			{
				Debug.LogError("Cannot pop canvas controller. There is none.");
				return;
			}

			Destroy(m_CanvasControllers.Pop().gameObject);

			if (m_CanvasControllers.Count > 0)
			{
				m_CanvasControllers.Peek().gameObject.SetActive(true);
			}
		}
	}
}
