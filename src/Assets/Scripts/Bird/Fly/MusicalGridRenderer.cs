/*
 * Builds and keeps the grid's cell objects and passes highlight requests on to them. Layout reads
 * the column count, row count and world rectangle from the owning MusicalGrid, so it must run
 * after that grid has sized itself. It creates one cell for each column and row pair, puts it
 * under m_CellContainer, centers it in its slot and scales it to the slot's size.
 */
using UnityEngine;

namespace Bird.Fly
{
	public class MusicalGridRenderer : MonoBehaviour
	{
		#pragma warning disable 0649
		public MusicalGrid m_MusicalGrid;
		public Transform m_CellContainer;
		#pragma warning restore 0649

		/// <summary>
		/// Indexed as [column, row], the same order as GridIndex. It stays null until Layout runs.
		/// </summary>
		private MusicalGridCell[,] m_Cells;

		public void Layout()
		{
			int columns = m_MusicalGrid.m_GridData.m_NumberOfColumns;
			int rows = m_MusicalGrid.m_GridData.m_NumberOfRows;
			Vector2 areaSize = m_MusicalGrid.m_WorldRect.size;

			m_Cells = new MusicalGridCell[columns, rows];

			float cellWidth = areaSize.x / columns;
			float cellHeight = areaSize.y / rows;

			Vector3 cellScale = new Vector3(cellWidth, cellHeight, 1f);

			for (int column = 0; column < columns; column++)
			{
				for (int row = 0; row < rows; row++)
				{
					MusicalGridCell cell = MusicalGridCell.Create();
					cell.transform.SetParent(m_CellContainer);

					Vector3 localPosition = Vector3.zero;
					// Each cell is centered in its slot, relative to the container's origin. For
					// example, a width of 8 with 4 columns gives cellWidth 2, so column 0 sits at
					// 0 + 1 - 4 = -3 and column 3 at 6 + 1 - 4 = 3.
					localPosition.x = (cellWidth * column) + (cellWidth * 0.5f) - (areaSize.x * 0.5f);
					localPosition.y = (cellHeight * row) + (cellHeight * 0.5f) - (areaSize.y * 0.5f);
					cell.transform.localPosition = localPosition;
					cell.transform.localScale = cellScale;

					m_Cells[column, row] = cell;
				}
			}
		}

		private void DestroyCells()
		{
			foreach (MusicalGridCell cell in m_Cells)
			{
				Destroy(cell.gameObject);
			}
		}

		public void SetCellAtIndexHighlighted(GridIndex index, bool highlighted)
		{
			// The index must lie inside the laid-out bounds. MusicalGrid clamps its indices for
			// this reason.
			MusicalGridCell cell = m_Cells[index.column, index.row];
			cell.SetHighlighted(highlighted);
		}
	}
}
