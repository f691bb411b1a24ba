/*
 * Turns each curve of a path into one note, based on the compass direction from the curve's start
 * to its end. The direction is measured clockwise from straight up and mapped evenly onto the
 * scale's notes across m_OctaveCount octaves above m_RootNote.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Bird.Draw
{
	public class MusicalSequenceGenerator : MonoBehaviour {
		public MusicalScale m_MusicalScale;
		public NoteIdentifier m_RootNote;
		public int m_OctaveCount = 1;

		public List<NoteIdentifier> MusicalSequenceForPath(ContinuousBezierPath path) {
			// An empty path yields null rather than an empty list.
			if (path.Length == 0) {
				Debug.LogError ("Cannot generate musical sequence. Path has no points.");
				return null;
			}

			var notes = new List<NoteIdentifier> (path.Length);

			for (var i = 0; i < path.Length; i++) {
				var curve = path.Curves[i];
				var direction = BezierCurve.StraightDirectionOfCurve(curve);
				var angle = (Mathf.Atan2 (direction.y, direction.x) * Mathf.Rad2Deg);
				var inverseAngleStart = -90f;
				// Converts the atan2 angle, counter-clockwise from the right, to clockwise from
				// straight up in (0, 360]. Right gives 90, down 180, left 270, and straight up
				// gives 360.
				var inverseAngle = 360 - ((angle + 360 + inverseAngleStart) % 360);
				var note = AngleToNote (inverseAngle);

				notes.Add (note);
			}

			return notes;
		}

		private NoteIdentifier AngleToNote(float angle) {
			// The angle is split into equal slices, one per note. With a 7-note scale and 1
			// octave, a rightward curve gives floor(90 / 360 * 7) = 1. Straight up reaches index
			// 7, one past the last slice.
			var index = Mathf.FloorToInt ((angle / 360) * (m_MusicalScale.Length * m_OctaveCount));
			return m_MusicalScale.NoteAtIndex (index, m_RootNote);
		}
	}
}
