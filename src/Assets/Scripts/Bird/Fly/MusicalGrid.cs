/*
 * Turns presses and drags on a box-collider area into grid cells and notes. Awake fits the object
 * and its collider to the world rectangle covered by a camera viewport rectangle, and only then
 * asks the renderer to lay out cells, because the renderer reads m_WorldRect. Each pointer id is
 * tracked from press to release. A press maps the hit point to a normalized position and then to a
 * cell, highlights that cell and reports the translated note. A drag reports only when the cell
 * changes, and a release removes the highlight and reports the end.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using WELSAVAN.Utilities;
using System.Collections.Generic;
using Bird.Fly;

namespace Bird.Fly
{
	[RequireComponent(typeof(BoxCollider))]
	public class MusicalGrid : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
	{
		#pragma warning disable 0649
		[Header("Responder")]
		public GameObject m_ResponderObject;
		/// <summary>
		/// Awake looks this up from m_ResponderObject, replacing any value set before. If it stays
		/// null, input still highlights cells but no one is told.
		/// </summary>
		public IMusicalGridResponder m_Responder;

		[Header("Sizing")]
		public Rect m_ViewportRect;
		public Camera m_Camera;
		public Rect m_WorldRect;

		[Header("Grid")]
		public GridData m_GridData;

		[Header("Translator")]
		public MusicalGridTranslator m_Translator;
		public MusicalGridRenderer m_GridRenderer;
		#pragma warning restore 0649

		private BoxCollider m_Collider;
		/// <summary>
		/// The value is the cell the pointer is on now. Drags compare against it to detect a cell
		/// change, and release uses it to remove the highlight.
		/// </summary>
		private Dictionary<int,GridIndex> m_TrackedPointers; // keyed by pointerId

		public int CellCount
		{
			// For example, 4 columns and 3 rows give 12 cells.
			get { return m_GridData.m_NumberOfColumns * m_GridData.m_NumberOfRows; }
		}

		private void Awake()
		{
			m_TrackedPointers = new Dictionary<int, GridIndex>();

			m_Responder = m_ResponderObject.GetComponent<IMusicalGridResponder>();
			if (m_Responder == null)
			{
				Debug.LogError("GridInput responder is null.");
			}

			// Sizing has to come first, because Layout divides m_WorldRect.size by the column and
			// row counts.
			SizeToFitViewportRect();
			m_GridRenderer.Layout();
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			int pointerId = eventData.pointerId;
			// A second press from a pointer id that is already tracked is logged and ignored, so a
			// cell is never highlighted twice for one pointer.
			if (!m_TrackedPointers.ContainsKey(pointerId))
			{
				Vector3 worldPosition = eventData.pointerCurrentRaycast.worldPosition;
				// Unity clamps the normalized point to the range 0 to 1, so a hit on the edge
				// still gives a valid fraction.
				Vector2 position01 = Rect.PointToNormalized(m_WorldRect, worldPosition);
				GridIndex currentIndex = Position01ToGridIndex(position01);
				m_TrackedPointers.Add(pointerId, currentIndex);

				m_GridRenderer.SetCellAtIndexHighlighted(currentIndex, true);

				NoteIdentifier note = m_Translator.GridIndexToMusicalNote(currentIndex, m_GridData);

				if (m_Responder != null)
				{
					m_Responder.OnMusicalGridBeginInput(this, pointerId, note, position01, currentIndex);
				}
			}
			else
			{
				Debug.LogError("Already tracking pointer " + pointerId);
			}
		}

		public void OnDrag(PointerEventData eventData)
		{
			if (eventData.pointerCurrentRaycast.isValid)
			{
				// Drag raycasts that land on another object are ignored, so the pointer keeps its
				// last cell until it comes back or is released.
				if (eventData.pointerCurrentRaycast.gameObject.Equals(this.gameObject))
				{
					Vector3 worldPosition = eventData.pointerCurrentRaycast.worldPosition;
					Vector2 position01 = Rect.PointToNormalized(m_WorldRect, worldPosition);
					GridIndex currentIndex = Position01ToGridIndex(position01);

					int pointerId = eventData.pointerId;
					GridIndex previousIndex;
					if (m_TrackedPointers.TryGetValue(pointerId, out previousIndex))
					{
						// Moving within one cell produces no events. Only crossing into a new cell
						// does.
						if (!previousIndex.IsEqualToIndex(currentIndex))
						{
							// The stored cell is updated before the responder is called, so a
							// later release removes the highlight from the new cell.
							m_TrackedPointers[pointerId] = currentIndex;

							m_GridRenderer.SetCellAtIndexHighlighted(previousIndex, false);
							m_GridRenderer.SetCellAtIndexHighlighted(currentIndex, true);

							NoteIdentifier previousNote = m_Translator.GridIndexToMusicalNote(previousIndex, m_GridData);
							NoteIdentifier newNote = m_Translator.GridIndexToMusicalNote(currentIndex, m_GridData);

							if (m_Responder != null)
							{
								m_Responder.OnMusicalGridChangeNote(this, pointerId, previousNote, newNote, position01, previousIndex, currentIndex);
							}
						}
					}
					else
					{
						Debug.LogFormat("Cannot update tracked pointerId {0}. Ignoring…", pointerId);
					}
				}
			}
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			int pointerId = eventData.pointerId;
			GridIndex currentIndex;
			// A release from a pointer that was never tracked, such as one whose press was
			// rejected, is logged and ignored.
			if (m_TrackedPointers.TryGetValue(pointerId, out currentIndex))
			{
				// The pointer is removed before the responder runs, so the same id can start a new
				// press right away.
				m_TrackedPointers.Remove(pointerId);

				m_GridRenderer.SetCellAtIndexHighlighted(currentIndex, false);
				NoteIdentifier note = m_Translator.GridIndexToMusicalNote(currentIndex, m_GridData);

				if (m_Responder != null)
				{
					m_Responder.OnMusicalGridEndInput(this, pointerId, note, currentIndex);
				}
			}
			else
			{
				Debug.LogFormat("Cannot remove tracked pointerId {0}. Ignoring…", pointerId);
			}
		}

		private void SizeToFitViewportRect()
		{
			// The object is moved to the rectangle's center and its collider is sized to the
			// rectangle, so presses are caught over the whole grid area.
			m_WorldRect = m_ViewportRect.ViewportRectToWorldRect(m_Camera);
			transform.position = m_WorldRect.center;

			m_Collider = GetComponent<BoxCollider>();
			m_Collider.size = m_WorldRect.size;
		}

		private GridIndex WorldPositionToGridIndex(Vector3 worldPosition)
		{
			Vector2 position01 = Rect.PointToNormalized(m_WorldRect, worldPosition);
			return Position01ToGridIndex(position01);
		}

		private GridIndex Position01ToGridIndex(Vector3 position01)
		{
			// A value of 1 in x would give a column equal to the column count, so it is clamped to
			// the last column. For example, with 4 columns, x 0.6 gives floor(2.4) = 2 and x 1.0
			// gives 4, clamped to 3.
			int column = Mathf.Clamp(Mathf.FloorToInt(m_GridData.m_NumberOfColumns * position01.x), 0, m_GridData.m_NumberOfColumns - 1);
			int row = Mathf.Clamp(Mathf.FloorToInt(m_GridData.m_NumberOfRows * position01.y), 0, m_GridData.m_NumberOfRows - 1);
			GridIndex index = new GridIndex();
			index.column = column;
			index.row = row;

			return index;
		}
	}
}
