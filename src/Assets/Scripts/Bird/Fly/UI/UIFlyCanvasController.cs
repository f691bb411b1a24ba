/*
 * Hooks each envelope button up to the audio controller, so a press applies that button's envelope
 * to the main synth. The back button starts the transition to the menu.
 */
using UnityEngine;

namespace Bird.Fly
{
	public class UIFlyCanvasController : WELSAVAN.UI.UICanvasController
	{
		/// <summary>
		/// This must be assigned before any envelope button is pressed, since the handlers read it
		/// at that moment.
		/// </summary>
		[HideInInspector]
		public AudioController m_AudioController;
		public UIEnvelopeButton[] m_EnvelopeButtons;

		public override void CanvasControllerDidLoad()
		{
			foreach (UIEnvelopeButton envelopeButton in m_EnvelopeButtons)
			{
				// The lambda reads m_AudioController when the press happens, not when it
				// subscribes, so assigning it after this call still works.
				envelopeButton.OnPressed += (pressedButton) => m_AudioController.ApplyEnvelopeSettingsToMainSynth(pressedButton.m_Envelope);
			}
		}

		public void OnBackButtonPressed()
		{
			SceneTransitionManager.SharedTransitionManager.TransitionToMenu();
		}
	}
}
