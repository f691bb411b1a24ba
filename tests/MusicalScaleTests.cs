/*
 * Checks how a MusicalScale built from semitone intervals maps indices to notes and back.
 */
using UnityEngine;
using Xunit;

namespace Bird.Tests
{
	public class MusicalScaleTests
	{
		static readonly MusicalScale s_Pentatonic = Scale(2, 3, 2, 2, 3);

		static MusicalScale Scale(params int[] intervals)
		{
			MusicalScale scale = ScriptableObject.CreateInstance<MusicalScale>();
			scale.m_Intervals = intervals;
			return scale;
		}

		[Fact]
		public void NoteAtIndexStepsThroughTheIntervalsAndOctaves()
		{
			Assert.Equal(NoteIdentifier.C4, s_Pentatonic.NoteAtIndex(0, NoteIdentifier.C4));
			// Index 2 adds 2 + 3 semitones to C4, giving F4; index 6 passes the intervals' full 12
			// and adds 2, giving D5; with no base the scale starts at C0.
			Assert.Equal(NoteIdentifier.F4, s_Pentatonic.NoteAtIndex(2, NoteIdentifier.C4));
			Assert.Equal(NoteIdentifier.D5, s_Pentatonic.NoteAtIndex(6, NoteIdentifier.C4));
			Assert.Equal(NoteIdentifier.F0, s_Pentatonic.NoteAtIndex(2));
		}

		[Fact]
		public void IndexForNoteFindsTheNoteOrGivesMinusOne()
		{
			Assert.Equal(6, s_Pentatonic.IndexForNote(NoteIdentifier.D5, NoteIdentifier.C4));
			// C#4 is one semitone above C4, and no sum of the intervals gives 1.
			Assert.Equal(-1, s_Pentatonic.IndexForNote(NoteIdentifier.Cs4, NoteIdentifier.C4));
		}
	}
}
