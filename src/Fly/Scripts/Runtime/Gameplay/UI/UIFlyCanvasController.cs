using UnityEngine;

namespace Bird.Fly
{
	public class UIFlyCanvasController : WELSAVAN.UI.UICanvasController
	{
		[HideInInspector]
		public AudioController m_AudioController;

		public void OnBackButtonPressed()
		{
			SceneTransitionManager.SharedTransitionManager.TransitionToMenu();
		}
	}
}
