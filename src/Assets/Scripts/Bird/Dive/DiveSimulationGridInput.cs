/*
 * Turns touch and mouse presses over a viewport region into grid cells and world positions for the
 * dive simulation. A press that starts outside UI and inside m_ViewportRect becomes a
 * TrackedPointer keyed by pointer id. Moves update its cell and its cell-centred world position,
 * and each frame its held duration is converted into a cycling beat division. On release, the
 * final cell, position and beat division go to the responder before the pointer handler is told.
 * Cells divide the viewport rect evenly into columns and rows in screen space, and world depth
 * changes with screen height across m_DepthProjectionSpan.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Bird.Dive
{
	/// <summary>
	/// Mutable per-press state. The same instance is handed to the pointer handler, so DivePointer
	/// reads the cell, position and beat values that this input class writes every frame.
	/// </summary>
	public class TrackedPointer
	{
		public int m_PointerId;

		public Index2D m_GridIndex;

		public Vector3 m_WorldPosition;

		float m_BeganTime;
		public float m_Duration;

		public int m_BeatDivision;
		public float m_BeatDivision01;

		public TrackedPointer(int pointerId, Index2D gridIndex, Vector3 worldPosition, float beganTime, int beatDivision, float beatDivision01)
		{
			m_PointerId = pointerId;
			m_GridIndex = gridIndex;
			m_WorldPosition = worldPosition;

			m_BeganTime = beganTime;

			UpdateDuration(beatDivision, beatDivision01);
		}

		public void UpdateDuration(int beatDivision, float beatDivision01)
		{
			m_BeatDivision = beatDivision;
			m_BeatDivision01 = beatDivision01;

			// Duration is measured from the began time on each call, so it only advances when
			// UpdateDuration runs, which Update does every frame for every tracked pointer.
			m_Duration = Time.time - m_BeganTime;
		}
	}

	public class DiveSimulationGridInput : MonoBehaviour
	{
		[Header("Grid")]
		public int m_NumberOfColumns;
		public int m_NumberOfRows;

		[Header("View")]
		public Camera m_Camera;
		public Rect m_ViewportRect;
		public float m_DepthProjectionSpan;

		[Header("Responders")]
		public GameObject m_ResponderObject;
		IDiveSimulationGridInputResponder m_Responder;

		public GameObject m_PointerHandlerObject;
		IDiveSimulationGridInputPointerHandler m_PointerHandler;

		public InputDurationToBeatDivision m_InputDurationConverter;

		Dictionary<int, TrackedPointer> m_TrackedPointers;

		void Awake()
		{
			m_TrackedPointers = new Dictionary<int, TrackedPointer>();

			// Both interfaces are looked up once. A missing one is only logged, and later calls
			// check for null, so input keeps working with either absent.
			m_Responder = m_ResponderObject.GetComponent<IDiveSimulationGridInputResponder>();
			if (m_Responder == null)
			{
				Debug.LogError("DiveSimulationGridInput responder is null.");
			}

			m_PointerHandler = m_PointerHandlerObject.GetComponent<IDiveSimulationGridInputPointerHandler>();
			if (m_PointerHandler == null)
			{
				Debug.LogError("DiveSimulationGridInput pointer handler is null.");
			}
		}

		void Update()
		{
			// Devices that support touch read only touches; the mouse is used only when touch is
			// unsupported. Stationary touches fall through the switch, keeping their last cell
			// while their duration still grows below.
			if (Input.touchSupported)
			{
				if (Input.touchCount > 0)
				{
					foreach (Touch touch in Input.touches)
					{
						switch (touch.phase)
						{
							case TouchPhase.Began:
							{
								HandleInputBegan(touch.position, touch.fingerId);
								break;
							}

							case TouchPhase.Moved:
							{
								HandleInputMoved(touch.position, touch.fingerId);
								break;
							}

							case TouchPhase.Ended:
							case TouchPhase.Canceled:
							{
								HandleInputEnded(touch.fingerId);
								break;
							}
						}
					}
				}
			}
			else
			{
				// The mouse uses the EventSystem's left-mouse pointer id, so the
				// IsPointerOverGameObject check tests the same pointer the UI uses.
				int kMouseButtonLeft = 0;
				int kMousePointerId = UnityEngine.EventSystems.PointerInputModule.kMouseLeftId;

				if (Input.GetMouseButtonDown(kMouseButtonLeft))
				{
					HandleInputBegan(Input.mousePosition, kMousePointerId);
				}
				else if (Input.GetMouseButton(kMouseButtonLeft))
				{
					HandleInputMoved(Input.mousePosition, kMousePointerId);
				}
				// This is a separate if, not an else-if, so a press and release within one frame
				// still begin and then end tracking.
				if (Input.GetMouseButtonUp(kMouseButtonLeft))
				{
					HandleInputEnded(kMousePointerId);
				}
			}

			foreach (var pointer in m_TrackedPointers.Values)
			{
				int beatDivision = m_InputDurationConverter.NumberOfBeatsForInputDuration(pointer.m_Duration);
				float beatDivision01 = m_InputDurationConverter.BeatDivision01ForInputDuration(pointer.m_Duration);

				pointer.UpdateDuration(beatDivision, beatDivision01);
			}
		}

		void HandleInputBegan(Vector2 inputPosition, int pointerId)
		{
			// Presses over UI or outside the viewport rect are never tracked, so their later moves
			// and release are ignored too.
			if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(pointerId))
			{
				if (ViewportRectContainsScreenPoint(inputPosition))
				{
					Index2D index = IndexForScreenPosition(inputPosition);
					Vector3 worldPosition = WorldPositionForIndex(index);

					// A duration of 0 selects cycle 0, the first entry of the available divisions
					// list.
					int beatDivision = m_InputDurationConverter.NumberOfBeatsForInputDuration(0f);

					TrackedPointer trackedPointer = new TrackedPointer(pointerId, index, worldPosition, Time.time, beatDivision, /* beatDivision01 */ 0f);
					// Assumes the id is not already tracked, since Dictionary.Add throws on a
					// duplicate key. The removal on release keeps ids unique.
					m_TrackedPointers.Add(pointerId, trackedPointer);

					if (m_PointerHandler != null)
					{
						m_PointerHandler.OnBeganTrackingPointer(trackedPointer);
					}
				}
			}
		}

		void HandleInputMoved(Vector2 inputPosition, int pointerId)
		{
			TrackedPointer trackedPointer;

			if (m_TrackedPointers.TryGetValue(pointerId, out trackedPointer))
			{
				// Moves are not limited to the viewport. IndexForScreenPosition clamps, so
				// dragging outside pins the pointer to the nearest edge cell.
				Index2D index = IndexForScreenPosition(inputPosition);
				Vector3 worldPosition = WorldPositionForIndex(index);

				trackedPointer.m_GridIndex = index;
				trackedPointer.m_WorldPosition = worldPosition;
			}
		}

		void HandleInputEnded(int pointerId)
		{
			TrackedPointer trackedPointer;

			if (m_TrackedPointers.TryGetValue(pointerId, out trackedPointer))
			{
				// The pointer is removed before the callbacks, so the responder and handler see it
				// already untracked.
				m_TrackedPointers.Remove(pointerId);

				if (m_Responder != null)
				{
					// Only the final cell, position and beat division reach the responder;
					// intermediate moves are never reported.
					m_Responder.OnPressEnded(trackedPointer.m_GridIndex, trackedPointer.m_WorldPosition, trackedPointer.m_BeatDivision);
				}

				if (m_PointerHandler != null)
				{
					m_PointerHandler.OnEndedTrackingPointer(trackedPointer);
				}
			}
		}

		bool ViewportRectContainsScreenPoint(Vector2 screenPoint)
		{
			// m_ViewportRect is in viewport units, where 0 to 1 spans the camera's view.
			Vector2 viewportPoint = m_Camera.ScreenToViewportPoint(screenPoint);
			return m_ViewportRect.Contains(viewportPoint);
		}

		Vector3 ScreenToWorldPoint(Vector2 screenPoint)
		{
			Vector3 screenPoint3D = screenPoint;

			Vector2 screenBottomLeft = m_Camera.ViewportToScreenPoint(m_ViewportRect.min);
			Vector2 screenTopRight = m_Camera.ViewportToScreenPoint(m_ViewportRect.max);

			Vector2 screenSize = screenTopRight - screenBottomLeft;

			float normalizedY = (screenPoint.y - screenBottomLeft.y) / screenSize.y;
			// Depth is centred on this object's z. For example, with z 10 and span 4, the bottom
			// edge maps to 8, the middle to 10 and the top to 12.
			float depth = transform.position.z + (m_DepthProjectionSpan * normalizedY) - (m_DepthProjectionSpan / 2f);

			// For a camera facing +z, this sets the point's z to the distance from the camera to
			// that depth, which ScreenToWorldPoint uses as its distance.
			screenPoint3D += (m_Camera.transform.forward * (depth - m_Camera.transform.position.z));

			return m_Camera.ScreenToWorldPoint(screenPoint3D);
		}

		Index2D IndexForScreenPosition(Vector2 position)
		{
			Vector2 screenBottomLeft = m_Camera.ViewportToScreenPoint(m_ViewportRect.min);
			Vector2 screenTopRight = m_Camera.ViewportToScreenPoint(m_ViewportRect.max);
			Vector2 screenSize = screenTopRight - screenBottomLeft;

			float normalizedX = (position.x - screenBottomLeft.x) / screenSize.x;
			float normalizedY = (position.y - screenBottomLeft.y) / screenSize.y;

			Index2D index;
			// With 4 columns, normalizedX 0.6 gives floor(2.4) = 2. Clamping maps the right edge
			// (1.0 → 4) and points outside the rect into 0..3.
			index.x = Mathf.Clamp(Mathf.FloorToInt(normalizedX * m_NumberOfColumns), 0, m_NumberOfColumns - 1);
			index.y = Mathf.Clamp(Mathf.FloorToInt(normalizedY * m_NumberOfRows), 0, m_NumberOfRows - 1);

			return index;
		}

		Vector3 ScreenPointForIndex2D(Index2D index)
		{
			Vector2 screenBottomLeft = m_Camera.ViewportToScreenPoint(m_ViewportRect.min);
			Vector2 screenTopRight = m_Camera.ViewportToScreenPoint(m_ViewportRect.max);
			Vector2 screenSize = screenTopRight - screenBottomLeft;

			Vector2 cellSize = new Vector2(screenSize.x / m_NumberOfColumns, screenSize.y / m_NumberOfRows);

			Vector2 indexPosition = new Vector2(index.x * cellSize.x + screenBottomLeft.x, index.y * cellSize.y + screenBottomLeft.y);
			// Returns the cell centre. For a rect 400 px wide starting at x 100 with 4 columns,
			// cells are 100 px wide, so index 1 gives 100 + 100 + 50 = 250.
			return indexPosition + (cellSize / 2f);
		}

		/// <summary>
		/// Positions snap to cell centres, so the world position reflects the cell, not the exact
		/// finger location.
		/// </summary>
		public Vector3 WorldPositionForIndex(Index2D index)
		{
			Vector2 inputPosition = ScreenPointForIndex2D(index);
			return ScreenToWorldPoint(inputPosition);
		}

		void OnDrawGizmos()
		{
			// Draws the depth span as a thin box centred on this object.
			Gizmos.DrawWireCube(transform.position, new Vector3(0.1f, 0.1f, m_DepthProjectionSpan));
		}
    }

	[System.Serializable]
	public class InputDurationToBeatDivision
	{
		public float m_InputSecondsPerBeatDivision;
		public int[] m_AvailableBeatDivisions;

		public int NumberOfBeatsForInputDuration(float duration)
		{
			// Holding a press cycles through the list. With 0.5 s per division and divisions [1,
			// 2, 4], a duration of 1.2 s gives floor(2.4) = 2, and 2 % 3 = 2, which selects 4. A
			// duration of 1.6 s gives 3 % 3 = 0, which selects 1.
			int cycle = Mathf.FloorToInt(duration / m_InputSecondsPerBeatDivision) % m_AvailableBeatDivisions.Length;

			return m_AvailableBeatDivisions[cycle];
		}

		public float BeatDivision01ForInputDuration(float duration)
		{
			// Progress through a full cycle: with a 1.5 s cycle, 1.2 s gives 0.8, and 1.6 s wraps
			// to 0.1 s, giving about 0.067.
			float cycleDuration = m_InputSecondsPerBeatDivision * m_AvailableBeatDivisions.Length;
			float cycleProgress = Mathf.Repeat(duration, cycleDuration);
			return cycleProgress / cycleDuration;
		}
	}
}
