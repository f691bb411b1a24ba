/*
 * Maps a scale index to a note of the chosen scale and root, and holds a metronome.
 */
using UnityEngine;
using WELSAVAN.Stepp;

namespace Bird.Formation
{
	public class AudioController : MonoBehaviour
	{
		public Metronome m_Metronome;

		public MusicalScale m_MusicalScale;

		public NoteIdentifier m_MusicalScaleRoot;

		public NoteIdentifier ResolveIndexToNote(int noteIndex)
		{
			return m_MusicalScale.NoteAtIndex(noteIndex, m_MusicalScaleRoot);
		}
	}
}
