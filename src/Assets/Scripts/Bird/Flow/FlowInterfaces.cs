/*
 * Flow interfaces: path drawer events carrying the path as a point array, touch begin and end
 * positions, and an affectable object's position.
 */
using UnityEngine;

namespace Bird.Flow {
	public interface IPathDrawerResponder {
		void OnPathDrawerBeganNewPath(Vector3 origin);
		void OnPathDrawerUpdatedCurrentPath(Vector3[] path);
		void OnPathDrawerEndedCurrentPath(Vector3[] path);
		void OnPathDrawerCancelledCurrentPath();
	}

	public interface IFlowSimulationInputResponder {
		void OnTouchBegan(Vector3 position);
		void OnTouchEnded(Vector3 position);
	}

	public interface IAffectable {
		Vector3 AffectablePosition();
	}
}
