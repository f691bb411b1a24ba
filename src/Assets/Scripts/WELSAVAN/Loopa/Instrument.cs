/*
 * A polyphonic instrument that plays sound-bank notes through a fixed pool of twenty reusable
 * voices. NoteOn restarts a note that is already active, or takes a voice from the pool. NoteOff
 * and NoteOffAll only signal the voices, which stay in the active list until they report that they
 * have finished. au_Render mixes every unfinished active note into the buffer and then returns
 * finished voices to the pool, so a voice moves between the pool and the active list. Init must
 * run before any other call.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WELSAVAN.Loopa
{
	[System.Serializable]
	public class Instrument
	{
		private LinkedList<NotePlayback> m_ActiveNotes;

		private const int kDefaultVoiceCount = 20;
		private LinkedList<NotePlayback> m_AvailableVoices;

		public SoundBank m_SoundBank;
		public EnvelopeSettings m_EnvelopeSettings;

		public void Init()
		{
			m_ActiveNotes = new LinkedList<NotePlayback>();
			InitVoices();
		}

		/// <summary>
		/// A linear search that returns the first active note with this id, or null.
		/// </summary>
		private NotePlayback ActiveNote(NoteId noteId)
		{
			NotePlayback activeNote = null;
			foreach (NotePlayback note in m_ActiveNotes)
			{
				if (note.m_NoteId.Equals(noteId))
				{
					activeNote = note;
					break;
				}
			}
			return activeNote;
		}

		private void InitVoices()
		{
			m_AvailableVoices = new LinkedList<NotePlayback>();
			for (int i = 0; i < kDefaultVoiceCount; i++)
			{
				NotePlayback note = new NotePlayback();
				m_AvailableVoices.AddLast(note);
			}
		}

		private NotePlayback ConsumeVoice()
		{
			if (m_AvailableVoices.Count > 0)
			{
				NotePlayback voice = m_AvailableVoices.First.Value;
				m_AvailableVoices.RemoveFirst();

				return voice;
			}
			else
			{
				// When all twenty voices are in use, a new note is logged and dropped.
				Debug.LogError("All instrument voices in use.");
				return null;
			}
		}

		private void ReleaseVoice(NotePlayback voice)
		{
			m_AvailableVoices.AddLast(voice);
		}

		public void NoteOn(NoteId noteId)
		{
			// Check if note already exists. If so, just retrigger the on-state
			NotePlayback note = ActiveNote(noteId);
			if (note == null)
			{
				note = ConsumeVoice();
				if (note != null)
				{
					// A reused voice is set up again with the instrument's current envelope
					// settings each time.
					note.Init(noteId, m_EnvelopeSettings);
					note.NoteOn();
					m_ActiveNotes.AddLast(note);
				}
			}
			else
			{
				// A note id that is already active restarts its existing voice instead of taking a
				// second one.
				note.NoteOn();
			}
		}

		public void NoteOff(NoteId noteId)
		{
			NotePlayback note = ActiveNote(noteId);
			if (note != null)
			{
				note.NoteOff();
			}
			else
			{
				// A NoteOff for a note that is not active is logged and ignored.
				Debug.LogFormat("Ignoring NoteOff for note {0}. The note was not playing.", noteId);
			}
		}

		public void NoteOffAll()
		{
			foreach (NotePlayback note in m_ActiveNotes)
			{
				note.NoteOff();
			}
		}

		public void au_Render(float[] bufferData, int bufferChannelCount, int outputBufferSampleRate)
		{
			// read audio samples and fold into the master buffer
			for (LinkedListNode<NotePlayback> noteNode = m_ActiveNotes.First; noteNode != null; noteNode = noteNode.Next)
			{
				NotePlayback note = noteNode.Value;

				if (!note.HasFinished)
				{
					Note soundBankNote;
					if (m_SoundBank.TryGetNote(note.m_NoteId, out soundBankNote))
					{
						// The position returned is stored, so the next buffer continues the note
						// where this one stopped.
						note.m_CurrentPosition = soundBankNote.AddToBuffer(bufferData, bufferChannelCount, outputBufferSampleRate, note.m_Envelope, note.m_CurrentPosition, 0);
					}
					else
					{
						Debug.LogFormat("Note in progress ({0}) not found in sound bank. Will remove…", note.m_NoteId);
						// A note missing from the sound bank is marked as finished, so the cleanup
						// below frees its voice.
						note.HasFinished = true;
					}
				}
			}

			// Cleanup runs after the render loop, so the list is not changed while it is being
			// walked.
			au_CleanUpFinishedNotes();
		}

		private void au_CleanUpFinishedNotes()
		{
			for (LinkedListNode<NotePlayback> noteNode = m_ActiveNotes.First; noteNode != null;)
			{
				// Next is saved first, because Remove detaches the node from the list.
				var next = noteNode.Next;

				NotePlayback note = noteNode.Value;
				if (note.HasFinished)
				{
					m_ActiveNotes.Remove(noteNode);
					ReleaseVoice(note);
				}

				noteNode = next;
			}
		}

		public int ActiveNoteCount
		{
			// The count includes notes that were turned off but have not finished yet.
			get { return m_ActiveNotes.Count; }
		}
	}
}
