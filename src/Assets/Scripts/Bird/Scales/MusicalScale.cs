using UnityEngine;

namespace Bird {
	/// <summary>
	/// Represents a musical scale as distance from notes of a lower octave (e.g. an A-minor pentatonic
	/// scale is represented as whole steps, minor skip, whole steps, whole steps, minor skip).
	/// These can be used to determine notes, chords, or harmonies for a particular scale.
	/// </summary>
	/// <seealso cref="UnityEngine.ScriptableObject" />
	/// https://en.wikipedia.org/wiki/List_of_musical_scales_and_modes
	public class MusicalScale : ScriptableObject
	{
		public int[] m_Intervals;

		public const int OneOctave = 12;

		/// <summary>
		/// The root plus one note per interval. For example, five intervals give a Length of 6.
		/// </summary>
		public int Length { get{ return m_Intervals.Length + 1; } }

		/// <summary>
		/// Intervals repeat cyclically, so indexes past Length climb into higher octaves. With
		/// {2,2,3,2,3} from root 0, index 5 gives 12 and index 6 gives 14.
		/// </summary>
		public NoteIdentifier NoteAtIndex( int index, NoteIdentifier scaleRoot = NoteIdentifier.C0 )
		{
			int noteId = (int)scaleRoot;
			int i = 0;
			int j = 0;
			while( i < index )
			{
				noteId += m_Intervals[ j ];
				j = (j + 1) % m_Intervals.Length;
				++i;
			}

			return (NoteIdentifier)noteId;
		}

		public int IndexForNote( NoteIdentifier note, NoteIdentifier scaleRoot = NoteIdentifier.C0 )
		{
			int noteId = (int)scaleRoot;
			int i = 0;
			int j = 0;
			// Notes not on the scale are stepped over. The search gives up once the id passes 127
			// and returns -1.
			while( noteId != (int)note && noteId <= 127 )
			{
				noteId += m_Intervals[ j ];
				j = (j + 1) % m_Intervals.Length;
				++i;
			}

			if( noteId > 127 ) return -1;

			return i;
		}
	}
}
