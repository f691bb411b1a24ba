/*
 * Links a touch grid to a step sequencer. Awake sizes the grid columns and the sequencer steps to
 * one count, fits the grid to the camera aspect, lays it out, and gives the sequencer the audio
 * controller's metronome. Start begins playback, and each grid selection rewrites the notes of one
 * step.
 */
using UnityEngine;
using Bird.Fly;
using WELSAVAN.Stepp;

namespace Bird.Formation
{
	public class FormationSequenceController : MonoBehaviour, IGridResponder
	{
		[Header("Grid")]
		public Grid m_Grid;
		public Camera m_Camera;

		[Header("Audio")]
		public StepSequencer m_StepSequencer;

		public AudioController m_AudioController;

		[Header("General")]
		public int m_NumberOfSteps = 8;

		private void Init(int numberOfSteps)
		{
			m_Grid.m_NumberOfColumns = numberOfSteps;
			m_StepSequencer.NumberOfSteps = numberOfSteps;

			// Width is height times the camera aspect, so the grid matches the screen's
			// proportions.
			m_Grid.WorldSize = new Vector2(m_Grid.m_Height * m_Camera.aspect, m_Grid.m_Height);

			m_Grid.Layout();

			m_StepSequencer.ShareMetronome(m_AudioController.m_Metronome);
		}

		private void Awake()
		{
			Init(m_NumberOfSteps);
		}

		private void Start()
		{
			m_StepSequencer.Play();
		}

		#region IGridResponder

		public void OnIndexSelected(GridIndex index)
		{
			// Reverse the index.column because of Grid.
			int step = (m_Grid.m_NumberOfColumns - 1) - index.column;

			// Row 0 clears the step. Higher rows pick scale index row minus one, e.g. row 3 places
			// the scale's third note after the root's index 0.
			if (index.row > 0)
			{
				int noteIndex = index.row - 1;

				NoteIdentifier note = m_AudioController.ResolveIndexToNote(noteIndex);
				SteppUtility.ReplaceNotesAtStep(m_StepSequencer, step, (NoteId)note);
			}
			else
			{
				SteppUtility.RemoveAllNotesAtStep(m_StepSequencer, step);
			}
		}

		#endregion IGridResponder
	}
}
