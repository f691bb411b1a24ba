/*
 * Dive interfaces: a press ending with its grid index, world position and beat division, and
 * pointer tracking starting and ending.
 */
using UnityEngine;

namespace Bird.Dive
{
	public interface IDiveSimulationGridInputResponder
	{
		void OnPressEnded(Index2D index, Vector3 worldPosition, int beatDivision);
	}

	public interface IDiveSimulationGridInputPointerHandler
	{
		void OnBeganTrackingPointer(TrackedPointer trackedPointer);
		void OnEndedTrackingPointer(TrackedPointer trackedPointer);
	}
}
