/*
 * Index2D is a value pair compared field by field; Spawner holds a grid cell's spawn settings plus
 * a beat counter that au_Beat cycles.
 */
using UnityEngine;

namespace Bird.Dive {
	
	public struct Index2D {
		
		public int x;
		public int y;
		
		public bool IsEqualToIndex(Index2D index) {
			return (index.x == x && index.y == y);
		}
	}

	public class Spawner {
		
		public Index2D m_Index;

		public Vector3 m_Position;
		
		private int? m_Beat;
		public int Beat { get { return m_Beat.Value;} }

		public int m_BeatsPerSpawn;

		public Vector3 m_SpawnVelocity;

		public Spawner() {}

		public Spawner(Index2D index, Vector3 position, int beatsPerSpawn, Vector3 spawnVelocity) {
			m_Beat = null;
			m_Index = index;
			m_Position = position;
			m_BeatsPerSpawn = beatsPerSpawn;
			m_SpawnVelocity = spawnVelocity;
		}
		
		public void ConfigureWithPrototype(Spawner prototype) {
			m_Beat = null;
			m_Index = prototype.m_Index;
			m_Position = prototype.m_Position;
			m_BeatsPerSpawn = prototype.m_BeatsPerSpawn;
			m_SpawnVelocity = prototype.m_SpawnVelocity;
		}

		public bool au_Beat() {
			// The first call starts at 0 and returns true; with 3 beats per spawn, calls return
			// true, false, false, true and so on. Beat throws before the first call, and an
			// m_BeatsPerSpawn of 0 throws DivideByZeroException from the second call on.
			if (!m_Beat.HasValue) {
				m_Beat = 0;
			}
			else {
				m_Beat = (m_Beat + 1) % m_BeatsPerSpawn;
			}
			return (m_Beat == 0);
		}
	}
}
