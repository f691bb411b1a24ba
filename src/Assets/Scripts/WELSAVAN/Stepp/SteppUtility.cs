/*
 * Bulk edits to a sequencer's pattern: it reads notes from its Sequence but changes them only
 * through the sequencer's own add and remove calls.
 */
namespace WELSAVAN.Stepp
{
    public static class SteppUtility
    {
        public static void RemoveAllNotes(StepSequencer stepSequencer)
        {
            for (int step = 0; step < stepSequencer.Sequence.NumberOfSteps; step++)
            {
                RemoveAllNotesAtStep(stepSequencer, step);
            }
        }

        public static void RemoveAllNotesAtStep(StepSequencer stepSequencer, int step)
        {
            // ToArray takes a copy, so the removals made in the loop cannot change what is being
            // enumerated.
            foreach (NoteId noteId in stepSequencer.Sequence.NotesForStepNonAlloc(step).ToArray())
            {
                stepSequencer.RemoveNoteAtStep(noteId, step);
            }
        }

        public static void ReplaceNotesAtStep(StepSequencer stepSequencer, int step, NoteId noteId)
        {
            // Clearing comes first so the old notes at the step don't stay beside the new one.
            RemoveAllNotesAtStep(stepSequencer, step);
            stepSequencer.AddNoteAtStep(noteId, step);
        }
    }
}
