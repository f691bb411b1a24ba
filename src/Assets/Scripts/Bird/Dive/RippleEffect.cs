/*
 * Self-running one-shot effect: Create places the prefab, and Awake puts the ripple and glow in
 * their start state. Start then launches a coroutine that grows and fades them over the ripple
 * duration and finally destroys the whole GameObject.
 */
using UnityEngine;
using System.Collections;

namespace Bird.Dive {

	public class RippleEffect : MonoBehaviour {

		[Header("Ripple")]
		public SpriteRenderer m_Ripple;
		public AnimationData m_RippleAnimationData;
		public Vector3 m_RippleStartScale;
		public Vector3 m_RippleEndScale;
		public Color m_RippleStartColor;
		public Color m_RippleEndColor;

		[Header("Ripple")]
		public SpriteRenderer m_Glow;
		public Color m_GlowStartColor;
		public Color m_GlowEndColor;
	
		public static RippleEffect Create(Vector3 position) {
			RippleEffect prefab = Resources.Load<RippleEffect>("Ripple Effect - Dive");
			RippleEffect instance = Instantiate<RippleEffect>(prefab);
			instance.transform.position = position;
			return instance; 
		}

		private void Awake() {
			m_Ripple.color = m_RippleStartColor;
			m_Ripple.transform.localScale = m_RippleStartScale;
			m_Glow.color = m_GlowStartColor;
		}

		private void Start() {
			StartCoroutine(AnimationRoutine());
		}

		private IEnumerator AnimationRoutine() {
			float duration = m_RippleAnimationData.m_Duration;
			float timeElapsed = 0f;
			while (timeElapsed <= duration) {
				float progress = timeElapsed / duration;
				float easedProgress = m_RippleAnimationData.m_Curve.Evaluate(progress);
				// Scale follows the eased curve and can overshoot, since LerpUnclamped does not
				// clamp; the colours below use raw linear progress.
				m_Ripple.transform.localScale = Vector3.LerpUnclamped(m_RippleStartScale, m_RippleEndScale, easedProgress);
				m_Ripple.color = Color.Lerp(m_RippleStartColor, m_RippleEndColor, progress);
				m_Glow.color = Color.Lerp(m_GlowStartColor, m_GlowEndColor, progress);

				// Time advances before the yield, so the loop exits once elapsed time passes
				// duration, and no frame is drawn at exactly the end values.
				timeElapsed += Time.deltaTime;
				yield return null;
			}
			
			Destroy(gameObject);
		}
	}
}
