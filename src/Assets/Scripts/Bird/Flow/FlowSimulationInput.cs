/*
 * Reads touch or mouse-button-0 input each frame, projects the screen point into the world at this
 * object's distance from the camera, and reports press and release positions to a responder. Input
 * is dropped for the frame when the EventSystem's selected object lies on a blocking layer. Touch
 * is used whenever the platform supports it, and the mouse only otherwise.
 */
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
			// Without a responder, every frame logs an error and does nothing.
			if (m_Responder == null)
			{
				Debug.LogError("No input responder.");
				return;
			}

			{
				EventSystem eventSystem = EventSystem.current;
				if (eventSystem != null)
				{
					GameObject selectedGameObject = eventSystem.currentSelectedGameObject;
					if (selectedGameObject != null)
					{
						// A layer number becomes a single bit so it can be tested against the
						// LayerMask, e.g. layer 5 gives 32.
						int selectedLayerMask = 1 << selectedGameObject.layer;
						if ((selectedLayerMask & m_BlockingLayer.value) != 0)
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
							// The camera distance is used as screen-point depth, so world points
							// land on a plane that far in front of the camera.
							float distanceToSimulation = (transform.position - m_WorldCamera.transform.position).magnitude;
							screenPoint.z = distanceToSimulation;

							Vector3 touchPosition = m_WorldCamera.ScreenToWorldPoint(screenPoint);
							m_Responder.OnTouchBegan(touchPosition);
							break;

						case TouchPhase.Ended:
						// A cancelled touch is reported like an ended one. Moved and stationary
						// phases are not reported.
						case TouchPhase.Canceled:
							Vector3 endedScreenPoint = touch.position;
							float distance = (transform.position - m_WorldCamera.transform.position).magnitude;
							endedScreenPoint.z = distance;

							Vector3 endedTouchPosition = m_WorldCamera.ScreenToWorldPoint(endedScreenPoint);
							m_Responder.OnTouchEnded(endedTouchPosition);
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
				// Down and up are checked separately, so a press and a release in the same frame
				// report both.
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
