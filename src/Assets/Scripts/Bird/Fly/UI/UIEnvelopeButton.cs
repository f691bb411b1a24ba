/*
 * Holds a set of envelope settings and raises OnPressed with itself as the argument, so a listener
 * can read m_Envelope from the sender.
 */
using UnityEngine;
using UnityEngine.UI;
using WELSAVAN.Loopa;

namespace Bird.Fly
{
	public class UIEnvelopeButton : MonoBehaviour
	{
		#pragma warning disable 0649
		public EnvelopeSettings m_Envelope;
		public Button m_Button;
		#pragma warning restore 0649

		public event System.Action<UIEnvelopeButton> OnPressed;

		/// <summary>
		/// If no handler is subscribed, a press does nothing.
		/// </summary>
		public void OnButtonPressed()
		{
			if (OnPressed != null)
			{
				OnPressed(this);
			}
		}
	}
}
