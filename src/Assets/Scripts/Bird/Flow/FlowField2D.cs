/*
 * Splits a world rect into a Width by Height grid of cells, each holding a 2D flow direction. Init
 * must run first: it stores the rect and fills every cell with the initial direction, and the
 * lookup and input methods rely on both. Positions map to cells by normalizing within the rect and
 * clamping, so points outside land on edge cells. A test input rotates directions in a square
 * around a point, and DrawGizmos draws the grid with its arrows.
 */
using UnityEngine;

namespace Bird.Flow
{
	/// <summary>
	/// 2D flow field.
	/// </summary>
	[System.Serializable]
	public class FlowField2D
	{
		[Header("Dimensions")]
		public int m_Width;

		public int m_Height;

		public Vector2 m_InitialFlowDirection;

		protected Vector2[,] m_Directions;

		protected struct Index2D
		{
			public int x;
			public int y;
		}

		private Rect m_Rect;

		public void Init(Rect rect)
		{
			m_Rect = rect;

			m_Directions = new Vector2[m_Width, m_Height];

			for (int column = 0; column < m_Width; ++column)
			{
				for (int row = 0; row < m_Height; ++row)
				{
					m_Directions[column, row] = m_InitialFlowDirection;
				}
			}
		}

		protected Index2D IndexForPosition(Vector2 position)
		{
			// Offset the position for calculation.
			position = position - m_Rect.min;

			// Normalize the position in rect space.
			position = new Vector2(position.x / m_Rect.size.x, position.y / m_Rect.size.y);

			Index2D index;
			// Example: with rect min (0,0), size (10,10) and a width of 5, x = 4.5 normalizes to
			// 0.45, and 0.45 times 5 floors to 2; x = 12 gives 6, which is clamped to 4.
			index.x = Mathf.Clamp(Mathf.FloorToInt(position.x * m_Width), 0, m_Width-1);
			index.y = Mathf.Clamp(Mathf.FloorToInt(position.y * m_Height), 0, m_Height-1);

			return index;
		}

		public Vector2 DirectionAtPosition(Vector2 position)
		{
			Index2D index = IndexForPosition(position);
			return m_Directions[index.x, index.y];
		}

		public void _TestingInput(Vector2 position, float deltaTime)
		{
			Index2D index = IndexForPosition(position);

			Debug.LogFormat("{0}, {1}", index.x, index.y);

			float rotationSpeed = 20.0f;
			int halfSquareWidth = 3;

			// The square spans up to 3 cells on each side of the centre, clipped at the grid
			// edges, so at most 7 by 7 cells change.
			int startX = Mathf.Max(index.x - halfSquareWidth, 0);
			int endX = Mathf.Min(index.x + halfSquareWidth, m_Width - 1);
			int startY = Mathf.Max(index.y - halfSquareWidth, 0);
			int endY = Mathf.Min(index.y + halfSquareWidth, m_Height - 1);
			for (int column = startX; column <= endX; ++column)
			{
				for (int row = startY; row <= endY; ++row)
				{
					Debug.LogFormat("column: {0}, row: {1}", column, row);

					Vector2 originalDirection = m_Directions[column, row];

					// Cells at or above the centre row turn one way and those below turn the
					// other, by 20 degrees per second times deltaTime.
					float rotationDirectionModifier = row >= index.y ? 1.0f : -1.0f;
					Vector2 rotatedDirection = Quaternion.AngleAxis(rotationSpeed * rotationDirectionModifier * deltaTime, Vector3.forward) * originalDirection;
					m_Directions[column, row] = rotatedDirection;
				}
			}
		}

		public void DrawGizmos()
		{
			Vector3 position = Vector3.zero;

			Vector2 cellSize = new Vector2(m_Rect.size.x / m_Width, m_Rect.size.y / m_Height);

			for (int column = 0; column < m_Width; ++column)
			{
				position.x = m_Rect.min.x + cellSize.x * column + cellSize.x * 0.5f;

				for (int row = 0; row < m_Height; ++row)
				{
					position.y = m_Rect.min.y + cellSize.y * row + cellSize.y * 0.5f;

					Gizmos.color = Color.yellow;
					Gizmos.DrawWireCube(position, cellSize);

					if (m_Directions != null)
					{
						Vector2 direction = m_Directions[column, row];

						Gizmos.color = Color.cyan;
						Gizmos.DrawLine(position, position + (Vector3)direction);
						Gizmos.DrawSphere(position + (Vector3)direction, 0.1f);
					}
				}
			}
		}
	}
}
