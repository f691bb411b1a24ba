/*
 * Sets up the circle scene. In Awake each tower gets the shared metronome and this object as its
 * responder, the main camera angle is applied, and the circle canvas is pushed. The towers start
 * playing only after all sound banks have loaded. Focusing a tower switches to that tower's camera
 * angle and pushes a tower canvas wired to the tower, and leaving a tower restores the main angle.
 */
using WELSAVAN.Stepp;
using WELSAVAN.UI;
using UnityEngine;

namespace Bird.Circle {
	public class CircleController : MonoBehaviour, ITowerControllerResponder {
		[Header("Scene")]
		public TowerController[] m_Towers;
		public CameraController m_CameraController;

		[Header("Audio")]
		public Metronome m_SharedMetronome;
		public SoundBank[] m_SoundBanks;

		[Header("UI")]
		public UINavigationController m_NavigationController;

		private void Awake() {
			foreach (TowerController tower in m_Towers) {
				tower.Init(m_SharedMetronome);
				tower.m_Responder = this;
			}

			m_CameraController.ApplyMainCameraAngle();

			m_NavigationController.PushCanvasController("UICircleCanvasController", null);

			SoundBank.LoadSoundBanks(this, () => {
				foreach (TowerController tower in m_Towers) {
					tower.Play();
				}
			}, m_SoundBanks);
		}

		public void OnTowerFocusPressed(TowerController towerController) {
			m_CameraController.ApplyCameraAngle(towerController.m_CameraAngle);

			m_NavigationController.PushCanvasController("UITowerCanvasController",
				(canvasController) => {
					// The cast assumes that the canvas created for this name is a
					// UITowerCanvasController.
					var towerCanvasController = (UITowerCanvasController)canvasController;
	                towerCanvasController.m_Responder = towerController;
				}
            );
		}

		public void OnTowerLeavePressed(TowerController towerController) {
			m_CameraController.ApplyMainCameraAngle();
		}
	}

}
