/*
 * Plays a single hint animation at a fixed viewport position. The object is activated and placed
 * at the camera's world point for m_ViewportPosition. It then scales from one toward m_toScale
 * while its sprite fades in and back out, and it is deactivated when the routine finishes.
 */
using UnityEngine;

namespace Bird.Dive
{
	public class InstructionPointer : MonoBehaviour
	{
		public Camera m_Camera;

		public SpriteRenderer m_SpriteRenderer;

        public Color m_SpriteColor;

		public Vector3 m_ViewportPosition;

		public Vector3 m_toScale;

		public AnimationData m_AnimationData;

		AnimationRoutine m_AnimationRoutine = new AnimationRoutine();

		public void Play()
		{
			gameObject.SetActive(true);

			// The z of m_ViewportPosition is the distance from the camera. Storing the result in a
			// Vector2 drops the world z, so the pointer is placed at z 0.
			Vector2 worldPoint = m_Camera.ViewportToWorldPoint(m_ViewportPosition);
			transform.position = worldPoint;

			Color invisibleColor = WELSAVAN.Utilities.ColorUtility.ColorWithAlpha(m_SpriteColor, 0f);

			m_AnimationRoutine.Run(this, m_AnimationData.m_Duration, delegate(float progress01) {

				float t = m_AnimationData.m_Curve.Evaluate(progress01);

				transform.localScale = Vector3.Lerp(Vector3.one, m_toScale, t);

				// sin(tπ) is 0 at t 0 and t 1 and reaches 1 at t 0.5, so the sprite is fully
				// visible mid-animation and invisible at both ends.
				m_SpriteRenderer.color = Color.Lerp(invisibleColor, m_SpriteColor, Mathf.Sin(t * Mathf.PI));

			}, delegate() {

                gameObject.SetActive(false);

			});
		}
	}
}
