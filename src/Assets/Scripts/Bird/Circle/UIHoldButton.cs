/*
 * Repeats a pulse while the button is held. The first press calls the responder at once, and
 * Update pulses again each time m_PulseInterval has passed since the last pulse, until the same
 * pointer is released. Only one pointer is tracked; presses from other pointers while held are
 * logged and ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Bird.Circle {

	public class UIHoldButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

		private class TrackedInput {

			public int m_PointerId;
			public float m_LastPulseTime;

			public TrackedInput(int pointerId, float lastPulseTime) {
				m_PointerId = pointerId;
				m_LastPulseTime = lastPulseTime;
			}

		}

		public GameObject m_ResponderObject;
		private IUIHoldButtonResponder m_Responder;

		public float m_PulseInterval = 0.2f;

        private TrackedInput m_TrackedInput;

		private void Awake() {
			m_Responder = m_ResponderObject.GetComponent<IUIHoldButtonResponder>();
			if (m_Responder == null) {
				Debug.Log("UIHoldButton has no responder.");
				return;
			}
		}

		private void Update() {
			if (m_TrackedInput != null) {
                var currentTime = Time.time;
				var elapsedTime = currentTime - m_TrackedInput.m_LastPulseTime;
				if (elapsedTime >= m_PulseInterval) {
					// The timer restarts from the frame's time, not the due time. With a 0.2 s
					// interval and frames every 0.15 s, pulses land at 0, 0.3 and 0.6.
					m_TrackedInput.m_LastPulseTime = currentTime;
					if (m_Responder != null) {
						m_Responder.OnHoldButtonPulse(this);
                    }
				}
			}
		}

        public void OnPointerDown(PointerEventData eventData) {
			if (m_TrackedInput == null) {
				m_TrackedInput = new TrackedInput(eventData.pointerId, Time.time);
				if (m_Responder != null) {
					m_Responder.OnHoldButtonPulse(this);
                }
			}
			else {
				Debug.Log("Already tracking a touch");
			}
        }

		public void OnPointerUp(PointerEventData eventData) {
			int pointerId = eventData.pointerId;
            if (m_TrackedInput != null && m_TrackedInput.m_PointerId == pointerId) {
				m_TrackedInput = null;
            }
        }

	}

}
