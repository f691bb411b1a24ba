/*
 * Drives one grid cell's visuals: a nest that switches between an inactive and an active cube, a
 * row of beat indicators that light up as beats arrive, and a rotate-and-glow animation on each
 * spawn beat. Create instantiates the prefab and starts it deactivated. Activate shows the first
 * beatsPerSpawn indicators highlighted. Beat then highlights one indicator per non-zero beat, and
 * on beat 0 it runs AnimateSpawnRoutine, which clears every highlight once the rotation finishes.
 * m_BeatsPerSpawn is shared between Activate and that coroutine, so Activate must set it before
 * beat 0 arrives.
 */
using UnityEngine;
using System.Collections;

namespace Bird.Dive {

	public class Nest : MonoBehaviour {

		private Index2D m_GridIndex;
		public Index2D GridIndex { get { return m_GridIndex; }}

		public NestBeatIndicator[] m_BeatIndicators;
		private int m_BeatsPerSpawn;

		public NestCube m_InactiveNest;
		public NestCube m_ActiveNest;

		[Header("Spawn Rotation")]

		public AnimationData m_RotationAnimationData;
		public Transform m_RotationTransform;
		public Vector3 m_RotationAxis;
		public float m_RotationDegrees;
	
		[Header("Spawn Glow")]

		public Transform m_SpawnGlowAnimationTarget;
		public AnimationData m_SpawnGlowAnimationData;
		public AnimationRoutine m_SpawnGlowRoutine = new AnimationRoutine();

		public static Nest Create(Index2D index, Vector3 position) {
			Nest prefab = Resources.Load<Nest>("Nest - Dive");
			Nest instance = Instantiate<Nest>(prefab);
			instance.m_GridIndex = index;
			instance.transform.position = position;
			// Every new nest starts in the inactive state, with the inactive cube shown and the
			// indicator objects switched off.
			instance.Deactivate();
			return instance; 
		}

		public void Activate(int beatsPerSpawn) {
			// beatsPerSpawn may equal the indicator count; a larger value logs an error and
			// returns, leaving m_BeatsPerSpawn and the nest's visibility unchanged.
			if (beatsPerSpawn > m_BeatIndicators.Length) {
				Debug.LogError("Unsupported 'beats per spawn'. Must be less than available beat indicators.");
				return;
			}
			m_BeatsPerSpawn = beatsPerSpawn;
			for (int beat = 0; beat < m_BeatIndicators.Length; beat++) {
				bool beatIsActive = (beat < beatsPerSpawn);
				NestBeatIndicator indicator = m_BeatIndicators[beat];
				indicator.SetActive(beatIsActive);
				if (beatIsActive) {
					indicator.SetHighlighted(beatIsActive);
				}
			}
			m_ActiveNest.SetVisible(true);
			m_InactiveNest.SetVisible(false);
		}

		public void Beat(int beat) {
			if (beat == 0) {
				StartCoroutine(AnimateSpawnRoutine());
			}
			else {
				// Beat n lights indicator n-1. With 4 beats per spawn, beats 1, 2 and 3 light
				// indicators 0, 1 and 2, and the last one (3) is lit by the spawn routine on beat
				// 0.
				int previousBeat = beat - 1;
				NestBeatIndicator indicator = m_BeatIndicators[previousBeat];
				indicator.SetHighlighted(true);
			}
		}

		public void Deactivate() {
			m_InactiveNest.SetVisible(true);
			m_ActiveNest.SetVisible(false);
			for (int beat = 0; beat < m_BeatIndicators.Length; beat++) {
				NestBeatIndicator indicator = m_BeatIndicators[beat];
				indicator.SetActive(false);
			}
		}

		private IEnumerator AnimateSpawnRoutine() {
			// On the first beat of every spawn we perform this animation.
			
			int lastIndex = m_BeatsPerSpawn - 1;
			NestBeatIndicator lastIndicator = m_BeatIndicators[lastIndex];
			lastIndicator.SetHighlighted(true);
			
			Vector3 defaultScale = Vector3.zero;
			Vector3 maxScale = Vector3.one;
			m_SpawnGlowRoutine.Run(
				this,
				m_SpawnGlowAnimationData.m_Duration,
				(progress01) => {
					float easedProgress = m_SpawnGlowAnimationData.m_Curve.Evaluate(progress01);
					m_SpawnGlowAnimationTarget.localScale = Vector3.Lerp(defaultScale, maxScale, easedProgress);
				},
				() => {
					m_SpawnGlowAnimationTarget.localScale = defaultScale;
				}
			);
		
			Quaternion fromRotation = m_RotationTransform.localRotation;
			// toRotation is an absolute local rotation, not an offset from fromRotation, and
			// SlerpUnclamped lets curve values above 1 swing past it.
			Quaternion toRotation = Quaternion.AngleAxis(m_RotationDegrees, m_RotationAxis);
		
			float elapsedTime = 0f;
			float duration = m_RotationAnimationData.m_Duration;
			while (elapsedTime <= duration) {
				float progress01 = elapsedTime / duration;
				float easedProgress = m_RotationAnimationData.m_Curve.Evaluate(progress01);

				m_RotationTransform.localRotation = Quaternion.SlerpUnclamped(fromRotation, toRotation, easedProgress);

				yield return null;
				elapsedTime += Time.deltaTime;
			}
			// Rotate back to start point.
			m_RotationTransform.localRotation = fromRotation;

			for (int beat = 0; beat < m_BeatsPerSpawn; beat++) {
				NestBeatIndicator indicator = m_BeatIndicators[beat];
				indicator.SetHighlighted(false);
			}
		}
	}
}
