using UnityEngine;
using UnityEngine.EventSystems;

namespace Bird.Flow
{
	/// <summary>
	/// Flow simulation input.
	/// Processes input globally (in screen space) and forwards to a responder in world space.
	/// </summary>
	public class FlowSimulationInput : MonoBehaviour
	{
		public IFlowSimulationInputResponder m_Responder;

		public Camera m_WorldCamera;

		public LayerMask m_BlockingLayer;

		private void Update()
		{
			if (m_Responder == null)
			{
				Debug.LogError("No input responder.");
				return;
			}

			{
				EventSystem es = EventSystem.current;
				if (es != null)
				{
					GameObject selectedGameObject = es.currentSelectedGameObject;
					if (selectedGameObject != null)
					{
						int affectedLayer = 1 << selectedGameObject.layer;
						if ((affectedLayer & m_BlockingLayer.value) != 0)
						{
							Debug.Log("Touched blocking layer.");
							return;
						}
					}
				}
			}

			if (Input.touchSupported)
			{
				if (Input.touchCount > 0)
				{
					foreach (Touch touch in Input.touches)
					{
						switch (touch.phase)
						{
						case TouchPhase.Began:
							Vector3 screenPoint = touch.position;
							float distanceToSimulation = (transform.position - m_WorldCamera.transform.position).magnitude;
							screenPoint.z = distanceToSimulation;

							Vector3 touchPosition = m_WorldCamera.ScreenToWorldPoint(screenPoint);
							m_Responder.OnTouchBegan(touchPosition);
							break;

						case TouchPhase.Ended:
						case TouchPhase.Canceled:
							Vector3 screenPoint2 = touch.position;
							float distance = (transform.position - m_WorldCamera.transform.position).magnitude;
							screenPoint2.z = distance;

							Vector3 touchPosition2 = m_WorldCamera.ScreenToWorldPoint(screenPoint2);
							m_Responder.OnTouchEnded(touchPosition2);
							break;
						}
					}
				}
			}
			else
			{
				int mouseButtonIndex = 0;
				if (Input.GetMouseButtonDown(mouseButtonIndex))
				{
					Vector3 screenPoint = Input.mousePosition;
					float distanceToSimulation = (transform.position - m_WorldCamera.transform.position).magnitude;
					screenPoint.z = distanceToSimulation;

					Vector3 worldPoint = m_WorldCamera.ScreenToWorldPoint(screenPoint);
					m_Responder.OnTouchBegan(worldPoint);
				}
				if (Input.GetMouseButtonUp(mouseButtonIndex))
				{
					Vector3 screenPoint = Input.mousePosition;
					float distanceToSimulation = (transform.position - m_WorldCamera.transform.position).magnitude;
					screenPoint.z = distanceToSimulation;

					Vector3 worldPoint = m_WorldCamera.ScreenToWorldPoint(screenPoint);
					m_Responder.OnTouchEnded(worldPoint);
				}
			}
		}
	}
}
