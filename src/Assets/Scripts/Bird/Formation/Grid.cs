/*
 * Lays out a columns-by-rows grid of cells centred on this object and turns input positions into
 * column and row indices. Each column keeps one selected row: cells up to it are shown as
 * selected, and the responder hears about each change. WorldSize must be set before Layout, and
 * Layout must run before any input, because selection reads the arrays it creates.
 */
using Bird.Fly;
using UnityEngine;

namespace Bird.Formation
{
	public class Grid : MonoBehaviour, IGridInputResponder
	{
		/// <summary>
		/// The grid is centred on the transform, so its lower-left corner is minus half the size.
		/// </summary>
		private Vector2 LocalMin { get { return -(m_Size * 0.5f); } }

		private Rect Rect { get { return new Rect(transform.position + (Vector3)LocalMin, m_Size); } }

		[Header("Configuration")]
		public int m_NumberOfColumns;

		public int m_NumberOfRows;

		public float m_Height;

		/// <summary>
		/// Also resizes the input collider, so the touch area and the laid-out cells share one
		/// size.
		/// </summary>
		public Vector2 WorldSize { set { m_Size = value; m_Input.m_Collider.size = m_Size; } }

		private Vector2 m_Size;

		[Header("Input")]
		public GridInput m_Input;

		[Header("Cells")]
		public GridCell m_CellPrefab;
		public Transform m_CellContainer;
		private GridCell[,] m_Cells;

		[Header("Responder")]
		public GameObject m_ResponderObject;
		public IGridResponder m_Responder;

		private int?[] m_SelectedRows;

		private void Awake()
		{
			m_Responder = m_ResponderObject.GetComponent<IGridResponder>();

			if (m_Responder == null)
			{
				Debug.LogError("No grid responder.");
			}
		}

		public void Layout()
		{
			m_Cells = new GridCell[m_NumberOfColumns, m_NumberOfRows];
			m_SelectedRows = new int?[m_NumberOfColumns];

			float columnWidth = m_Size.x / m_NumberOfColumns;
			float rowHeight = m_Size.y / m_NumberOfRows;

			// Cells are scaled by row height on both axes, giving square cells whatever the column
			// width.
			Vector3 cellScale = new Vector3(rowHeight, rowHeight, 1.0f);

			for (int column = 0; column < m_NumberOfColumns; ++column)
			{
				for (int row = 0; row < m_NumberOfRows; ++row)
				{
					GridCell cell = Instantiate(m_CellPrefab);
					cell.transform.SetParent(m_CellContainer);

					Vector3 cellPosition = Vector3.zero;
					// Cells sit at cell centres, e.g. width 8 with 4 columns puts column 1 at x =
					// -4 + 2 + 1 = -1.
					cellPosition.x = LocalMin.x + (columnWidth * column) + columnWidth * 0.5f;
					cellPosition.y = LocalMin.y + (rowHeight * row) + rowHeight * 0.5f;

					cell.transform.localPosition = cellPosition;
					cell.transform.localScale = cellScale;

					m_Cells[column, row] = cell;
				}
			}
		}

		private void SelectIndex(GridIndex index)
		{
			// Clear all selected up to the row.
			int? currentSelectedRow = m_SelectedRows[index.column];
			// Reselecting the current row does nothing, so dragging within one cell notifies the
			// responder once.
			if (currentSelectedRow == null || (currentSelectedRow != null && currentSelectedRow.Value != index.row))
			{
				int row = index.row;
				m_SelectedRows[index.column] = row;

				for (int ii = 0; ii < m_NumberOfRows; ++ii)
				{
					// Fills the column from row 0 up to the chosen row.
					bool selected = ii <= row;
					m_Cells[index.column, ii].SetSelected(selected);
				}

				if (m_Responder != null)
				{
					m_Responder.OnIndexSelected(index);
				}
			}
		}

		#region IGridInputResponder

		public void OnInputBegan(Vector3 position)
		{
			SelectIndex(PositionToIndex(position));
		}

		public void OnInputMoved(Vector3 position)
		{
			SelectIndex(PositionToIndex(position));
		}

		public void OnInputEnded(Vector3 position)
		{
			SelectIndex(PositionToIndex(position));
		}

		private GridIndex PositionToIndex(Vector3 position)
		{
			// Rect.PointToNormalized clamps to 0..1, and the clamps below catch x or y of exactly
			// 1, e.g. 8 columns at x = 1 give floor 8, which becomes 7.
			Vector2 normalizedPosition = Rect.PointToNormalized(Rect, position);

			int column = Mathf.Clamp(Mathf.FloorToInt(m_NumberOfColumns * normalizedPosition.x), 0, m_NumberOfColumns - 1);
			int row = Mathf.Clamp(Mathf.FloorToInt(m_NumberOfRows * normalizedPosition.y), 0, m_NumberOfRows - 1);

			GridIndex index;
			index.column = column;
			index.row = row;
			return index;
		}

		#endregion
	}
}
