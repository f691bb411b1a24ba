/*
 * Declares the Circle code's interfaces: tower focus and leave presses, the tower canvas's raise,
 * lower, change-bird and back presses, hold-button pulses, and column-based circling input, whose
 * data source supplies the number of columns.
 */
using UnityEngine;

namespace Bird.Circle {
	public interface ITowerControllerResponder {
		void OnTowerFocusPressed(TowerController towerController);
		void OnTowerLeavePressed(TowerController towerController);
	}

	public interface ITowerCanvasControllerResponder {
		void OnRaiseBirdPressed();
		void OnLowerBirdPressed();
		void OnChangeSelectedBirdPressed();
		void OnBackPressed();
	}

	public interface IUIHoldButtonResponder {
		void OnHoldButtonPulse(UIHoldButton holdButton);
	}

	public interface ICirclingInputDataSource {
		int NumberOfColumns();
	}

	public interface ICirclingInputResponder {
		void OnColumnSelected(int column);
		void OnColumnMoved(int column, Vector3 delta);
		void OnColumnDeselected(int column);
	}
}
