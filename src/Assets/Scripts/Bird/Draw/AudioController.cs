/*
 * Holds the ordered list of beat denominators, each a beats-per-step value with its icon, and
 * looks them up by position or by value. NextBeatDenominator cycles through the list and wraps
 * back to the start.
 */
using UnityEngine;
using System;
using WELSAVAN.Stepp;

namespace Bird.Draw {
	public class AudioController : MonoBehaviour {
		
		public Metronome m_Metronome;
		public SoundBank m_SoundBank;

		// Beat denominators

		[Serializable]
		public class BeatDenominator {
			public int m_BeatsPerStep;
			public Sprite m_Icon;
		}

		public BeatDenominator[] m_BeatDenominators;

		public BeatDenominator BeatDenominatorAtIndex(int index) {
			if (index < 0 || index >= m_BeatDenominators.Length) {
				Debug.LogError("Beat denominator out of bounds.");
				return null;
			}
			return m_BeatDenominators[index];
		}

		public int IndexOfBeatDenominator(int beatDenominator) {
			int index = -1;
			for (int i = 0; i < m_BeatDenominators.Length; i++) {
				int denominator = m_BeatDenominators[i].m_BeatsPerStep;
				if (denominator == beatDenominator) {
					index = i;
					break;
				}
			}
			if (index == -1) {
				Debug.LogError("Beat denominator not found.");
			}
			return index;
		}

		public int IndexAfterBeatDenominator(int beatDenominator) {
			int index = IndexOfBeatDenominator(beatDenominator);
			// With steps [1, 2, 4], the value 4 is at index 2 and the next index is 3 % 3 = 0. An
			// unknown value gives -1, so it also wraps to 0.
			return (index + 1) % m_BeatDenominators.Length;
		}

		public BeatDenominator NextBeatDenominator(int currentBeatDenominator) {
			int nextIndex = IndexAfterBeatDenominator(currentBeatDenominator);
			return BeatDenominatorAtIndex(nextIndex);
		}
		
		public Sprite IconForBeatDenominator(int beatDenominator) {
			int index = IndexOfBeatDenominator(beatDenominator);
			// An unknown value makes index -1, so this line throws IndexOutOfRangeException after
			// the logged error.
			return m_BeatDenominators[index].m_Icon;
		}
	}
}
