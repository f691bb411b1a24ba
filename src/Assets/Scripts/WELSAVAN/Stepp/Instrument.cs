/*
 * Plays sound bank notes on a pool of voices. TriggerNote takes a voice from the free stack, sets
 * its note, a zero position and a start frame, and adds it to the in-progress list. Render mixes
 * each in-progress voice into the buffer and pushes finished ones back onto the stack. Init must
 * run first to fill the pool with 32 voices; before that the stack is empty and every trigger is
 * refused with an error.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WELSAVAN.Stepp
{
    /// <summary>
    /// Plays the sound bank's notes once through, each on a voice of its own, starting at a frame of the next buffer rendered.
    /// </summary>
    [Serializable]
    public class Instrument
    {
        private const int kDefaultVoiceCount = 32;

        private class Voice
        {
            public Note m_Note;
            /// <summary>
            /// Holds the value Note.AddToBuffer last returned, which is passed back in so the note
            /// continues across buffers.
            /// </summary>
            public double m_Position;
            public int m_StartFrame;
        }

        public SoundBank m_SoundBank;

        private List<Voice> m_NotesInProgress = new List<Voice>();
        private Stack<Voice> m_AvailableVoices = new Stack<Voice>();

        public bool HasNotesInProgress => m_NotesInProgress.Count > 0;
        public int NumberOfNotesInProgress => m_NotesInProgress.Count;
        public int NumberOfAvailableVoices => m_AvailableVoices.Count;

        public void Init()
        {
            m_NotesInProgress = new List<Voice>(kDefaultVoiceCount);
            m_AvailableVoices = new Stack<Voice>(kDefaultVoiceCount);
            for (int i = 0; i < kDefaultVoiceCount; i++)
            {
                m_AvailableVoices.Push(new Voice());
            }
        }

        public void TriggerNote(NoteId noteId, int frameIndex)
        {
            Note note;
            if (m_SoundBank == null || !m_SoundBank.IsLoaded || !m_SoundBank.TryGetNote(noteId, out note))
            {
                Debug.LogFormat("Ignoring note {0}. It is not in a loaded sound bank.", noteId);
                return;
            }

            if (m_AvailableVoices.Count == 0)
            {
                Debug.LogError("All instrument voices in use.");
                return;
            }

            Voice voice = m_AvailableVoices.Pop();
            voice.m_Note = note;
            voice.m_Position = 0;
            voice.m_StartFrame = frameIndex;
            m_NotesInProgress.Add(voice);
        }

        public void Render(float[] bufferData, int bufferChannelCount, int outputBufferSampleRate)
        {
            // The list is walked backwards so that RemoveAt(i) does not shift a voice that has not
            // been rendered yet.
            for (int i = m_NotesInProgress.Count - 1; i >= 0; i--)
            {
                Voice voice = m_NotesInProgress[i];
                voice.m_Position = voice.m_Note.AddToBuffer(bufferData, bufferChannelCount, outputBufferSampleRate, voice.m_Position, voice.m_StartFrame);
                // The start frame offsets only the first buffer a note plays in, and later buffers
                // continue from frame 0.
                voice.m_StartFrame = 0;

                if (voice.m_Note.HasFinished(voice.m_Position))
                {
                    m_NotesInProgress.RemoveAt(i);
                    m_AvailableVoices.Push(voice);
                }
            }
        }
    }
}
