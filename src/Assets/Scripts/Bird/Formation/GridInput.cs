/*
 * Turns pointer down, drag and up events on this object's box collider into grid input calls with
 * the world-space hit point, forwarded to a responder found on another object in Awake.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Bird.Formation
{
	[RequireComponent(typeof(BoxCollider))]
	public class GridInput : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
	{
		public BoxCollider m_Collider;

		public GameObject m_ResponderObject;

		public IGridInputResponder m_Responder;

		private void Awake()
		{
			m_Responder = m_ResponderObject.GetComponent<IGridInputResponder>();

			// Without a responder only an error is logged; the handlers then skip forwarding.
			if (m_Responder == null)
			{
				Debug.LogError("No grid input responder.");
			}
		}

		#region IPointerDownHandler

		public void OnPointerDown(PointerEventData eventData)
		{
			if (m_Responder != null)
			{
				m_Responder.OnInputBegan(eventData.pointerCurrentRaycast.worldPosition);
			}
		}

		#endregion

		#region IDragHandler

		public void OnDrag(PointerEventData eventData)
		{
			// Drag and release are forwarded only when the pointer's raycast is valid; pointer
			// down has no such check.
			if (eventData.pointerCurrentRaycast.isValid && m_Responder != null)
			{
				m_Responder.OnInputMoved(eventData.pointerCurrentRaycast.worldPosition);
			}
		}

		#endregion

		#region IPointerUpHandler

		public void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.pointerCurrentRaycast.isValid && m_Responder != null)
			{
				m_Responder.OnInputEnded(eventData.pointerCurrentRaycast.worldPosition);
			}
		}

		#endregion
	}
}
