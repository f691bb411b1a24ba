/*
 * Maps a grid cell to a note by numbering cells column by column and looking that number up in a
 * musical scale from the root note.
 */
using UnityEngine;

namespace Bird.Fly
{
	public class MusicalGridTranslator : MonoBehaviour
	{
		public MusicalScale m_MusicalScale;
		public NoteIdentifier m_RootNote;

		public NoteIdentifier GridIndexToMusicalNote(GridIndex index, GridData gridData)
		{
			// Rows are counted first. With 3 rows, column 2, row 1 gives 2 * 3 + 1 = 7, and each
			// step up a column adds one.
			int noteIndex = index.column * gridData.m_NumberOfRows + index.row;
			return m_MusicalScale.NoteAtIndex(noteIndex, m_RootNote);
		}
	}
}
