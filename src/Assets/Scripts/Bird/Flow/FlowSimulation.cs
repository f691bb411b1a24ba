/*
 * Runs an actor simulation and a grid of note colliders in step with the audio clock. Awake builds
 * the actors, the colliders and the instrument in order, and registers as the path drawer's
 * responder. On each audio buffer, time advances from dspTime, actors with a path are stepped, and
 * each collider hit triggers its note on the shared instrument, which then renders into the
 * buffer. Paths drawn by the user are assigned to whichever actor is currently editable, and
 * listeners are told through OnActorPathSet.
 */
using UnityEngine;
using System.Collections.Generic;
using WELSAVAN.Stepp;

namespace Bird.Flow
{
	/// <summary>
	/// Flow simulation.
	/// Full of magic strings and numbers, but good enough to get us prototyping.
	/// </summary>
	[RequireComponent(typeof(AudioSource))]
	public class FlowSimulation : MonoBehaviour, IPathDrawerResponder
	{
		[Header("Simulation Actors")]
		public int m_ActorCount;

		public float m_ActorRadiusSquared = 0.5f;

		public float m_ActorMaximumVelocity = 10.0f;

		private Actor[] m_Actors;

		public Actor[] Actors { get { return m_Actors; } }

		public event System.Action<Actor> OnActorPathSet;

		private Actor m_EditableActor;

		[Header("Collider Grid")]
		public int m_GridColumnCount;

		public int m_GridRowCount;

		public Vector2 m_GridViewportOrigin;

		public Vector2 m_GridViewportSize;

		public Camera m_Camera;

		public ActorCollider m_ColliderPrefab;

		public Transform m_ColliderContainer;

		private List<ActorCollider> m_Colliders;

		[Header("Audio")]
		public MusicalScale m_MusicalScale;

		public NoteIdentifier m_OriginNote;

		public SoundBank m_SoundBank;

		private Instrument m_Instrument;

		private int m_OutputSampleRate;

		/// <summary>
		/// Turns dspTime readings into simulation time steps, and reports an invalid step when none
		/// should run.
		/// </summary>
		private SimulationTime m_SimulationTime = new SimulationTime();

		[Header("Input")]
		public PathDrawer m_PathDrawer;

		private void Awake()
		{
			Init();
		}

		private void Init()
		{
			m_OutputSampleRate = AudioSettings.outputSampleRate;

			InitializeActors();
			InitializeColliders();
			InitializeInstrument();

			m_PathDrawer.m_Responder = this;
		}

		/// <summary>
		/// Unity calls this on the audio thread for each buffer of the AudioSource this component
		/// requires. Nothing is simulated or rendered until the sound bank has loaded.
		/// </summary>
		private void OnAudioFilterRead(float[] bufferData, int bufferChannelCount)
		{
			if (!m_SoundBank.IsLoaded)
			{
				return;
			}

			double timeStep = au_ProcessSimulationTime();

			if (timeStep == SimulationTime.InvalidTimeStep)
			{
				return;
			}

			// Actors move before collision tests, and notes are triggered before Render, so hits
			// from this step reach the instrument before this buffer is rendered.
			au_UpdateActors((float)timeStep);

			au_ProcessColliders();

			m_Instrument.Render(bufferData, bufferChannelCount, m_OutputSampleRate);
		}

		private double au_ProcessSimulationTime()
		{
			return m_SimulationTime.AdvanceToTime(AudioSettings.dspTime);
		}

		private void InitializeActors()
		{
			m_Actors = new Actor[m_ActorCount];

			for (int ii = 0; ii < m_ActorCount; ++ii)
			{
				m_Actors[ii] = new Actor(m_ActorRadiusSquared, m_ActorMaximumVelocity);
			}

			// With m_ActorCount of 0 this logs the range error and leaves no actor editable.
			MakeActorAtIndexEditable(0);
		}

		private void au_UpdateActors(float timeStep)
		{
			foreach (Actor actor in m_Actors)
			{
				// Actors without a path stay where they are.
				if (actor.HasPath)
				{
					actor.au_Update(timeStep);
				}
			}
		}

		public void MakeActorAtIndexEditable(int index)
		{
			if (index < 0 || index >= m_Actors.Length)
			{
				Debug.LogErrorFormat("Cannot MakeActorAtIndexEditable. Index {0} is out of range.", index);
				return;
			}

			m_EditableActor = m_Actors[index];
			// Passes the index to the path drawer as the id of the actor being edited.
			m_PathDrawer.m_EditableActorId = index;
		}

		private void InitializeColliders()
		{
			m_Colliders = new List<ActorCollider>(m_GridColumnCount * m_GridRowCount);

			// Synthesize a world rect from grid viewport rect.
			float worldDepth = transform.position.z - m_Camera.transform.position.z;

			// The z passed to ViewportToWorldPoint is the depth in front of the camera, here the z
			// gap between this object and the camera.
			Vector3 gridMin = m_Camera.ViewportToWorldPoint(new Vector3(m_GridViewportOrigin.x, m_GridViewportOrigin.y, worldDepth));
			Vector3 gridMax = m_GridViewportOrigin + m_GridViewportSize;
			Vector3 gridMaxAsWorld = m_Camera.ViewportToWorldPoint(new Vector3(gridMax.x, gridMax.y, worldDepth));
			Vector3 gridSize = gridMaxAsWorld - gridMin;

			// The divisor is count minus one so the first and last columns sit on the grid edges,
			// e.g. width 8 and 5 columns give spacing 2 and x offsets 0, 2, 4, 6, 8.
			Vector3 gridColliderOffset = new Vector3(gridSize.x / (m_GridColumnCount - 1), gridSize.y / (m_GridRowCount - 1), 0.0f);

			for (int column = 0; column < m_GridColumnCount; ++column)
			{
				for (int row = 0; row < m_GridRowCount; ++row)
				{
					Vector3 worldPosition = gridMin;
					worldPosition.x += gridColliderOffset.x * column;
					worldPosition.y += gridColliderOffset.y * row;

					ActorCollider collider = Instantiate(m_ColliderPrefab);
					collider.transform.SetParent(m_ColliderContainer);
					collider.Position = worldPosition;					

					// Notes run down each column and then on to the next column, e.g. with 4 rows,
					// column 2 row 1 gets scale index 9.
					int noteIndex = (column * m_GridRowCount) + row;
					collider.m_Note = m_MusicalScale.NoteAtIndex(noteIndex, m_OriginNote);					

					m_Colliders.Add(collider);
				}
			}
		}

		private void au_ProcessColliders()
		{
			for (int ii = 0; ii < m_Colliders.Count; ++ii)
			{
				ActorCollider collider = m_Colliders[ii];
				// One note is triggered for each colliding actor, so two actors hitting the same
				// collider in one step trigger it twice.
				List<Actor> collisions = collider.au_ProcessCollisionDetection(m_Actors);
				foreach (Actor actor in collisions)
				{
					m_Instrument.TriggerNote((NoteId)collider.m_Note, 0);
				}
			}
		}

		private void InitializeInstrument()
		{
			m_Instrument = new Instrument();
			m_Instrument.Init();

			m_Instrument.m_SoundBank = m_SoundBank;

			Debug.Log("Loading soundbank…");

			// Loading finishes later. Until it does, OnAudioFilterRead returns early, and the
			// callback only logs.
			m_SoundBank.Load(this, () =>
				{
					Debug.Log("Soundbank loaded.");
				});
		}

		#region IPathDrawerResponder

		public void OnPathDrawerBeganNewPath(Vector3 origin)
		{
			// A new stroke discards the editable actor's old path and moves it to where the stroke
			// starts.
			m_EditableActor.ClearPath();
			m_EditableActor.Position = origin;
		}

		public void OnPathDrawerUpdatedCurrentPath(Vector3[] path)
		{
		}

		public void OnPathDrawerEndedCurrentPath(Vector3[] path)
		{
			// The path is applied only when the stroke ends, and updates during drawing are
			// ignored.
			m_EditableActor.SetPath(path);
			if (OnActorPathSet != null)
			{
				OnActorPathSet(m_EditableActor);
			}
		}

		public void OnPathDrawerCancelledCurrentPath()
		{
			Debug.Log("Cancelled path");
		}

		#endregion

		private Rect SimulationViewportWorldRect()
		{
			// Uses the straight-line distance to the camera as viewport depth. This matches the z
			// gap in InitializeColliders only when the two are aligned on z.
			float cameraDistance = (transform.position - m_Camera.transform.position).magnitude;

			Vector3 lowerLeftViewport = new Vector3(0.0f, 0.0f, cameraDistance);
			Vector3 lowerLeftWorld = m_Camera.ViewportToWorldPoint(lowerLeftViewport);

			Vector3 upperRightViewport = new Vector3(1.0f, 1.0f, cameraDistance);
			Vector3 upperRightWorld = m_Camera.ViewportToWorldPoint(upperRightViewport);

			Vector3 size = upperRightWorld - lowerLeftWorld;
			return new Rect(lowerLeftWorld, size);
		}

		private void OnDrawGizmos()
		{
			float worldDepth = transform.position.z - m_Camera.transform.position.z;

			Vector3 gridMin = m_Camera.ViewportToWorldPoint(new Vector3(m_GridViewportOrigin.x, m_GridViewportOrigin.y, worldDepth));
			Vector3 gridMax = m_GridViewportOrigin + m_GridViewportSize;
			Vector3 gridMaxAsWorld = m_Camera.ViewportToWorldPoint(new Vector3(gridMax.x, gridMax.y, worldDepth));
			Vector3 gridSize = gridMaxAsWorld - gridMin;

			Gizmos.color = Color.blue;
			// The grid bounds are drawn as a box centred on the grid.
			Gizmos.DrawWireCube(gridMin + gridSize/2.0f, gridSize);

			// Actors exist only after Awake has run, so in edit mode only the grid box is drawn.
			if (m_Actors != null)
			{
				foreach (Actor actor in m_Actors)
				{
					if (actor.HasPath)
					{
						// Segments join each point to the previous one. The first point gets no
						// sphere.
						Vector3 previousPoint = actor.m_Path[0];

						for (int ii = 1; ii < actor.m_Path.Length; ++ii)
						{
							Gizmos.DrawSphere(actor.m_Path[ii], 0.1f);

							Gizmos.DrawLine(previousPoint, actor.m_Path[ii]);
							previousPoint = actor.m_Path[ii];
						}
					}
				}
			}
		}
	}
}
