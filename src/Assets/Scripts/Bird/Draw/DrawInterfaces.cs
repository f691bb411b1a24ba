/*
 * Draw interfaces: the path drawer's responder hears begin, update, complete and cancel for the
 * whole path and for each Bezier segment, while the canvas responder and data source cover bird
 * selection, playback, beat division and scale.
 */
using UnityEngine;

namespace Bird.Draw
{
	public interface IPathDrawerResponder
	{
		void OnPathBegan(Vector3 origin);
		void OnPathUpdated(ContinuousBezierPath path);
		void OnPathCompleted();
		void OnPathCancelled();
		void OnPathSegmentBegan(Vector3 position);
		void OnPathSegmentUpdated(BezierCurve curve);
		void OnPathSegmentCompleted();
		void OnPathSegmentCancelled();
	}

	public interface IDrawCanvasControllerResponder
	{
		void OnSelectBird(int index);
		void OnTogglePlayback();
		void OnToggleBeatDivision();
		void OnToggleMusicalScale();
	}

	public interface IDrawCanvasControllerDataSource
	{
		Bird CurrentlySelectedBird();
		Sprite IconForBeatDenominator(int beatDenominator);
	}
}
