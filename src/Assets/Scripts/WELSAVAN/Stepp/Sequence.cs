/*
 * Stores, for each step of a pattern, the set of note ids to play there. Init sizes the pattern
 * and empties every step. Add and remove log and ignore a step out of range.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WELSAVAN.Stepp
{
    /// <summary>
    /// The notes to play at each step.
    /// </summary>
    public class Sequence
    {
        /// <summary>
        /// Empty until Init, so before Init every add or remove logs an out-of-range error.
        /// </summary>
        private List<NoteId>[] m_Steps = new List<NoteId>[0];

        public int NumberOfSteps => m_Steps.Length;

        public void Init(int numberOfSteps)
        {
            // Replaces every step, so notes added before a second Init are dropped.
            m_Steps = new List<NoteId>[numberOfSteps];
            for (int i = 0; i < numberOfSteps; i++)
            {
                m_Steps[i] = new List<NoteId>();
            }
        }

        public void AddNoteAtStep(NoteId noteId, int step)
        {
            if (!AssertStepInRange(step))
            {
                return;
            }

            // Keeps each id at most once per step, so adding the same note twice leaves one entry.
            if (!m_Steps[step].Contains(noteId))
            {
                m_Steps[step].Add(noteId);
            }
        }

        public void RemoveNoteAtStep(NoteId noteId, int step)
        {
            if (!AssertStepInRange(step))
            {
                return;
            }

            m_Steps[step].Remove(noteId);
        }

        /// <summary>
        /// The sequence's own list of notes at the step: read it, don't keep it.
        /// </summary>
        public List<NoteId> NotesForStepNonAlloc(int step)
        {
            // Unlike add and remove, no range check is made here, so a step outside 0 to
            // NumberOfSteps - 1 throws IndexOutOfRangeException instead of logging.
            return m_Steps[step];
        }

        private bool AssertStepInRange(int step)
        {
            // With 16 steps, the valid steps are 0 to 15, and 16 is rejected.
            if (step < 0 || step >= m_Steps.Length)
            {
                Debug.LogErrorFormat("Step {0} is out of range. The sequence has {1} steps.", step, m_Steps.Length);
                return false;
            }
            return true;
        }
    }
}
