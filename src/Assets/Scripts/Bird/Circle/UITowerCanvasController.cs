/*
 * Forwards tower canvas input to a responder. Each pulse is matched against the raise, lower and
 * change-bird buttons to pick the call, and Back pops this canvas before notifying the responder.
 */
using WELSAVAN.UI;

namespace Bird.Circle {

	public class UITowerCanvasController : UICanvasController, IUIHoldButtonResponder {

		public ITowerCanvasControllerResponder m_Responder;

		public UIHoldButton m_RaiseButton;
		public UIHoldButton m_LowerButton;
		public UIHoldButton m_ChangeBirdButton;

		/// <summary>
		/// A pulse from any other button is ignored.
		/// </summary>
		public void OnHoldButtonPulse(UIHoldButton holdButton) {
			if (holdButton.Equals(m_RaiseButton)) {
				if (m_Responder != null) {
					m_Responder.OnRaiseBirdPressed();
                }
			} else if (holdButton.Equals(m_LowerButton)) {
				if (m_Responder != null) {
					m_Responder.OnLowerBirdPressed();
				}
			} else if (holdButton.Equals(m_ChangeBirdButton)) {
				if (m_Responder != null) {
					m_Responder.OnChangeSelectedBirdPressed();
				}
			}
		}

		public void OnBackButtonPressed() {
			m_NavigationController.PopCanvasController();
			if (m_Responder != null) {
				m_Responder.OnBackPressed();
			}
		}

	}

}
