/*
 * Holds one camera and applies either a given CameraAngle or the configured main angle to it.
 */
using UnityEngine;

namespace Bird.Circle {

	public class CameraController : MonoBehaviour {

		public Camera m_Camera;
		public CameraAngle m_MainCameraAngle;

		public void ApplyCameraAngle(CameraAngle cameraAngle) {
			cameraAngle.ApplyToCamera(m_Camera);
		}

		public void ApplyMainCameraAngle() {
			m_MainCameraAngle.ApplyToCamera(m_Camera);
		}

	}
}
