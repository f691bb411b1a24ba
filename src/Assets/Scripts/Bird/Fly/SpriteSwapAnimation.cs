/*
 * Cycles a SpriteRenderer through a list of sprites at a set rate. Each instance gets a random
 * frame-time offset within plus or minus the variance, and can start on a random frame, so copies
 * do not animate in step.
 */
using UnityEngine;

namespace Bird.Fly
{
	public class SpriteSwapAnimation : MonoBehaviour
	{
		public SpriteRenderer m_SpriteRenderer;
		public Sprite[] m_Sprites;
		public float m_SecondsPerFrame;
		public float m_SecondsPerFrameVariance;
		public bool m_RandomStartPosition = false;

		private int m_CurrentSpriteIndex = 0;
		private float m_LastFrameTime = 0f;

		private float m_SecondsPerFrameOffset;

		private void Awake()
		{
			// Random.value in the range 0 to 1 is mapped to -1 to 1 and then scaled. For example,
			// 0.1 seconds with 0.02 variance gives frames of 0.08 to 0.12 seconds.
			m_SecondsPerFrameOffset = (Random.value * 2 - 1) * m_SecondsPerFrameVariance;

			if (m_RandomStartPosition)
			{
				m_CurrentSpriteIndex = Random.Range(0, m_Sprites.Length);
			}

			m_SpriteRenderer.sprite = m_Sprites[m_CurrentSpriteIndex];
		}

		private void Update()
		{
			float requiredDuration = m_SecondsPerFrame + m_SecondsPerFrameOffset;
			// At most one frame advances per Update, so a low frame rate slows the animation
			// instead of skipping sprites.
			if (Time.time - m_LastFrameTime >= requiredDuration)
			{
				m_LastFrameTime = Time.time;
				AdvanceFrame();
			}
		}

		private void AdvanceFrame()
		{
			// The modulo wraps from the last sprite back to the first.
			int nextFrameIndex = (m_CurrentSpriteIndex + 1) % m_Sprites.Length;
			m_SpriteRenderer.sprite = m_Sprites[nextFrameIndex];
			m_CurrentSpriteIndex = nextFrameIndex;
		}
	}
}
