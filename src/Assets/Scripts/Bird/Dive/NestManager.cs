/*
 * Builds and owns the grid of nests and forwards activate, beat and deactivate calls to the nest
 * at a grid index.
 */
using UnityEngine;

namespace Bird.Dive {

	public class NestManager : MonoBehaviour {

		private Nest[,] m_Nests;

		public void CreateNestGrid(DiveSimulationGridInput gridInput) {
			int totalColumns = gridInput.m_NumberOfColumns;
			int totalRows = gridInput.m_NumberOfRows;
			// Indexed [column, row], matching Index2D.x and .y. CreateNestGrid must run before the
			// other methods, and an index outside the grid throws IndexOutOfRangeException.
			m_Nests = new Nest[totalColumns, totalRows];
			for (int col = 0; col < totalColumns; col++) {
				for (int row = 0; row < totalRows; row++) {
					Index2D index;
					index.x = col;
					index.y = row;
					Vector3 position = gridInput.WorldPositionForIndex(index);
					Nest nest = Nest.Create(index, position);
					// Parented under the manager, so the nests follow its transform.
					nest.transform.SetParent(transform);
					m_Nests[col, row] = nest;
				}
			}
		}
		
		public void ActivateNestAtIndex(Index2D index, int beatsPerSpawn) {
			Nest nest = m_Nests[index.x, index.y];
			nest.Activate(beatsPerSpawn);
		}

		public void BeatNestAtIndex(Index2D index, int beat) {
			Nest nest = m_Nests[index.x, index.y];
			nest.Beat(beat);
		}

		public void DeactivateNestAtIndex(Index2D index) {
			Nest nest = m_Nests[index.x, index.y];
			nest.Deactivate();
		}
	}
}
