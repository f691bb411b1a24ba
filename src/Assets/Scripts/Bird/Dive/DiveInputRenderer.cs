/*
 * Shows a DivePointer for each pointer that the grid input is tracking, creating it when tracking
 * begins and destroying it when tracking ends. It is reached through the
 * IDiveSimulationGridInputPointerHandler interface. Pointers are matched by calling Equals on the
 * TrackedPointer instance.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Bird.Dive
{
	public class DiveInputRenderer : MonoBehaviour, IDiveSimulationGridInputPointerHandler
	{
		public DiveSimulation m_Simulation;

		List<DivePointer> m_Pointers;

		void Awake()
		{
			m_Pointers = new List<DivePointer>();
		}

		void Update()
		{

		}

		// Pointer handler:
		public void OnBeganTrackingPointer(TrackedPointer trackedPointer)
		{
			CreateDivePointer(trackedPointer);
		}

		public void OnEndedTrackingPointer(TrackedPointer trackedPointer)
		{
			DestroyDivePointer(trackedPointer);
		}

		// Helpers
		void CreateDivePointer(TrackedPointer trackedPointer)
		{
			DivePointer pointer = DivePointer.Create(trackedPointer, m_Simulation);
			// Passing false keeps the prefab's local transform. The position is then set to the
			// tracked cell's world position, so the pointer appears there instead of lerping in
			// from elsewhere.
			pointer.transform.SetParent(transform, false);

			pointer.transform.position = trackedPointer.m_WorldPosition;

			m_Pointers.Add(pointer);
		}

		void DestroyDivePointer(TrackedPointer trackedPointer)
		{
			DivePointer pointer = null;
			// The index is only used when a matching pointer was found; the null check below
			// guards the removal.
			int indexOfPointer = 0;

			for (int i = 0; i < m_Pointers.Count; i++)
			{
				DivePointer p = m_Pointers[i];
				if (p.TrackedPointer.Equals(trackedPointer))
				{
					pointer = p;
					indexOfPointer = i;
					break;
				}
			}

			if (pointer != null)
			{
				Destroy(pointer.gameObject);
				m_Pointers.RemoveAt(indexOfPointer);
			}
			else
			{
				Debug.LogError("DivePointer not found for OnEndedTrackingPointer event.");
			}
		}
	}
}
