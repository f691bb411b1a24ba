/*
 * Plays a one-shot hint animation. The pointer spirals outward from its current position while its
 * sprite fades in and back out, then deactivates itself.
 */
using UnityEngine;
using WELSAVAN.Utilities;

namespace Bird.Draw {
	public class InstructionPointer : MonoBehaviour {

		public Camera m_Camera;

		public SpriteRenderer m_SpriteRenderer;
		public Color m_SpriteColor;

		public float m_SpiralAmplitude;
		public float m_SpiralRevolutions;

		public AnimationData m_AnimationData;
		private AnimationRoutine m_AnimationRoutine = new AnimationRoutine();

		public void Play() {
			gameObject.SetActive (true);

			var origin = transform.position;
			Color invisibleColor = m_SpriteColor.ColorWithAlpha (0);

			m_AnimationRoutine.Run (
				this,
				m_AnimationData.m_Duration,
				delegate(float progress01) {
					// The angle completes m_SpiralRevolutions turns over the animation, and the
					// radius grows linearly from 0 to m_SpiralAmplitude. The spiral ends offset
					// from the start, and the next Play begins from that end position.
					var sin = Mathf.Sin(progress01 * 2 * Mathf.PI * m_SpiralRevolutions) * (m_SpiralAmplitude * progress01);
					var cos = Mathf.Cos(progress01 * 2 * Mathf.PI * m_SpiralRevolutions) * (m_SpiralAmplitude * progress01);
					var position = new Vector3(sin, cos, 0);
					transform.position = origin + position;

					// Alpha follows sin(πt): invisible at start and end, and fully m_SpriteColor
					// at the halfway point.
					m_SpriteRenderer.color = Color.Lerp(invisibleColor, m_SpriteColor, Mathf.Sin(progress01 * Mathf.PI));
				},
				delegate {
					gameObject.SetActive(false);
				}
			);
		}
	}
}
