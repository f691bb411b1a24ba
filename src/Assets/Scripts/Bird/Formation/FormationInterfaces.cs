/*
 * Formation interfaces: a grid index being selected, and input beginning, moving and ending at
 * Vector3 positions.
 */
using Bird.Fly;
using UnityEngine;

namespace Bird.Formation
{
	public interface IGridResponder
	{
		void OnIndexSelected(GridIndex index);
	}

	public interface IGridInputResponder
	{
		void OnInputBegan(Vector3 position);
		void OnInputMoved(Vector3 position);
		void OnInputEnded(Vector3 position);
	}
}
