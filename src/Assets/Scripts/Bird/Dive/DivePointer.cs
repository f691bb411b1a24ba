/*
 * Visual marker for one tracked touch or mouse press. It follows its grid cell and switches
 * between a create look and a delete look, depending on whether the simulation already has a
 * spawner in that cell. In create mode, a fill image shrinks over each input cycle and beat
 * indicators change as the press's beat division changes. Init must run before Update, which
 * Create ensures, because Update reads the TrackedPointer and Init sets the first state.
 */
using UnityEngine;
using UnityEngine.UI;
using Random=UnityEngine.Random;

namespace Bird.Dive
{
	public class DivePointer : MonoBehaviour
	{
		public DiveSimulation m_Simulation;

		enum PointerState
		{
			Unspecified,
			Create,
			Delete
		}

		PointerState m_State;
		PointerState State
		{
			get
			{
				return m_State;
			}

			// The containers are toggled only when the state actually changes. The assignment from
			// Init always differs from the default Unspecified, so it always sets both containers.
			set
			{
				PointerState previous = m_State;
				m_State = value;

				if (previous != m_State)
				{
					bool isCreate = (m_State == PointerState.Create);

					m_CreateUIContainer.SetActive(isCreate);
					m_DeleteUIContainer.SetActive(!isCreate);
				}
			}
		}

		[Header("Create")]
		public GameObject m_CreateUIContainer;

		public Image m_FillImage;

		public NestBeatIndicator[] m_BeatIndicators;

		[Header("Delete")]
		public GameObject m_DeleteUIContainer;

		public Image m_DeleteImage;

		[Header("Movement")]
		public float m_TemporaryMoveSpeed;

		TrackedPointer m_TrackedPointer;
		public TrackedPointer TrackedPointer
		{
			get
			{
				return m_TrackedPointer;
			}
		}

		public static DivePointer Create(TrackedPointer trackedPointer, DiveSimulation simulation)
		{
			DivePointer prefab = Resources.Load<DivePointer>("Pointer - Dive");
			DivePointer instance = GameObject.Instantiate<DivePointer>(prefab);

			instance.Init(trackedPointer, simulation);

			return instance;
		}

		public void Init(TrackedPointer trackedPointer, DiveSimulation simulation)
		{
			m_TrackedPointer = trackedPointer;
			m_Simulation = simulation;

			// The state is chosen from the cell where the press began, before the first Update
			// runs.
			UpdateStateForGridIndex(m_TrackedPointer.m_GridIndex);
		}

		float m_PreviousBeatDivision;
		Index2D m_PreviousIndex;

		void Update()
		{
			Index2D gridIndex = m_TrackedPointer.m_GridIndex;

			// Update state when index changes.
			if (!gridIndex.IsEqualToIndex(m_PreviousIndex))
			{
				OnGridIndexChanged(gridIndex);
			}

			int beatDivision = m_TrackedPointer.m_BeatDivision;
			if (State == PointerState.Create)
			{
				// The fill falls from 1 at the start of an input cycle to 0.23 at its end; for
				// example, BeatDivision01 of 0.5 gives 0.615.
				m_FillImage.fillAmount = Mathf.Lerp(1f, 0.23f, m_TrackedPointer.m_BeatDivision01);

				if (beatDivision != m_PreviousBeatDivision)
				{
					OnBeatDivisionChanged(beatDivision);
				}
			}

			transform.position = Vector3.Lerp(transform.position, m_TrackedPointer.m_WorldPosition, Time.deltaTime * m_TemporaryMoveSpeed);

			// The previous values are stored only after the checks, so each frame's changes are
			// detected against the last frame.
			m_PreviousBeatDivision = beatDivision;
			m_PreviousIndex = gridIndex;
		}

		/// <summary>
		/// With 4 indicators, a division of 4 gives index 3, the last one, so all indicators are
		/// highlighted. A division of 2 gives index 1, so only indicator 2 is set un-highlighted.
		/// </summary>
		void OnBeatDivisionChanged(int beatDivision)
		{
			// Adjust for 0-based index.
			int index = beatDivision - 1;

			if (index == m_BeatIndicators.Length - 1)
			{
				foreach (NestBeatIndicator indicator in m_BeatIndicators)
				{
					indicator.SetHighlighted(true, true);
				}
			}
			else
			{
				NestBeatIndicator indicator = m_BeatIndicators[index + 1];
				indicator.SetHighlighted(false, true);
			}
		}

		void OnGridIndexChanged(Index2D gridIndex)
		{
			UpdateStateForGridIndex(gridIndex);
		}

		void UpdateStateForGridIndex(Index2D gridIndex)
		{
			// A cell that already holds a spawner shows the delete look; an empty cell shows the
			// create look.
			if (m_Simulation.SpawnerExistsAtIndex(gridIndex))
			{
				State = PointerState.Delete;
			}
			else
			{
				State = PointerState.Create;
			}
		}
	}
}
