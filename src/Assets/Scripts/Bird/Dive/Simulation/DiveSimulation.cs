/*
 * Runs the spawner-and-actor simulation on the audio thread and reports changes to the main
 * thread. Main-thread calls such as OnPressEnded and ClearAllSpawners only enqueue
 * SpawnerInstructions. OnAudioFilterRead applies them, advances simulation time, steps spawners on
 * each metronome beat, moves actors, plays a note and recycles each actor that enters the
 * collider, then renders the instrument. Creates, beats and destroys go into concurrent queues
 * that Update drains through DispatchEvents, so handlers run on the main thread. m_Spawners is
 * read from both threads, hence the locks around it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using WELSAVAN.Stepp;

namespace Bird.Dive {

	[RequireComponent(typeof(AudioSource))]
	public class DiveSimulation : MonoBehaviour, IDiveSimulationGridInputResponder {

		// - Simulation

		[Header("Simulation Timing")]
		public Metronome m_Metronome;
		
		// - Spawners

		[Header("Simulation Spawners")]
		public int m_MaximumNumberOfSpawners;
		public Vector3 m_SpawnVelocity;
		
		private ReusePool<Spawner> m_SpawnerReusePool;
		private List<Spawner> m_Spawners;

		// - Actors

		[Header("Simulation Actors")]
		public int m_MaximumNumberOfActors;
		public Actor m_ActorPrototype;
		public ReusePool<Actor> m_ActorReusePool;
		private List<Actor> m_Actors;

		// - Colliders

		[Header("Simulation Colliders")]
		public ActorCollider m_Collider;

		// - Audio

		[Header("Simulation Audio")]
		public SoundBank m_SoundBank;
		public MusicalScale m_MusicalScale;
		public NoteIdentifier m_OriginNote;
		private Instrument m_Instrument;

		// - Grid Input Wiring
		
		[Header("Simulation Grid Input")]
		public DiveSimulationGridInput m_GridInput;
		
		// - Misc

		[Header("Misc.")]
		public Camera m_Camera;
		private int m_OutputSampleRate;
		/// <summary>
		/// Hand-off from the main thread to the audio thread; only au_ProcessInstructionQueue
		/// dequeues it.
		/// </summary>
		private ConcurrentQueue<SpawnerInstruction> m_InstructionQueue;
		public event System.Action<Spawner> OnSpawnerCreated;
		public event System.Action<Actor> OnActorCreated;
		public event System.Action<Spawner> OnSpawnerDestroyed;
		public event System.Action<Actor> OnActorDestroyed;
		public event System.Action<Spawner> OnSpawnerBeat;
		/// <summary>
		/// Filled on the audio thread and emptied in DispatchEvents; they hold Spawner or Actor
		/// objects, which DispatchEvents tells apart by type.
		/// </summary>
		private ConcurrentQueue<System.Object> m_EventsCreateQueue;
		private ConcurrentQueue<System.Object> m_EventsDestroyQueue;
		private ConcurrentQueue<System.Object> m_EventsBeatQueue;
		private SimulationTime m_SimulationTime = new SimulationTime();

		private void Awake() {
			Init();
		}

		private void Update() {
			DispatchEvents();
		}

		private void Init() {
			m_InstructionQueue = new ConcurrentQueue<SpawnerInstruction>();
			
			m_OutputSampleRate = AudioSettings.outputSampleRate;

			m_SpawnerReusePool = new ReusePool<Spawner>(m_MaximumNumberOfSpawners);
			m_Spawners = new List<Spawner>(m_MaximumNumberOfSpawners);

			m_ActorReusePool = new ReusePool<Actor>(m_MaximumNumberOfActors);
			m_Actors = new List<Actor>(m_MaximumNumberOfActors);

			m_EventsCreateQueue = new ConcurrentQueue<System.Object>();
			m_EventsDestroyQueue = new ConcurrentQueue<System.Object>();
			m_EventsBeatQueue = new ConcurrentQueue<System.Object>();

			m_Instrument = new Instrument();
			m_Instrument.Init();
			m_Instrument.m_SoundBank = m_SoundBank;
			m_SoundBank.Load(this);
		}

		private void OnAudioFilterRead(float[] bufferData, int bufferChannelCount) {
			// Until the sound bank has loaded, the buffer is left untouched and nothing is
			// simulated.
			if (!m_SoundBank.IsLoaded) {
				return;
			}
			
			double simulationStep = au_ProcessSimulationTime();
			if (simulationStep == SimulationTime.InvalidTimeStep) {
				return;
			}
			
			// Instructions are applied before spawners beat, so a spawner created in this buffer
			// can beat in the same buffer.
			au_ProcessInstructionQueue();

			// Audio data is interleaved, so 2048 floats in stereo make 1024 frames.
			int bufferFrameCount = bufferData.Length / bufferChannelCount;
			int beat = m_Metronome.Advance(bufferFrameCount, m_OutputSampleRate, AudioSettings.dspTime);
			if (beat != Metronome.NoBeat) {
				au_UpdateSpawners();
			}

			au_UpdateActors((float)simulationStep);
			au_ProcessCollision();

			m_Instrument.Render(bufferData, bufferChannelCount, m_OutputSampleRate);
		}

		// 'advance time until audio time' and 'get time step' are interconnected for a reason:
		// how much the simulation progresses is determined by the amount of time that needs processing.
		private double au_ProcessSimulationTime() {
			double targetTime = AudioSettings.dspTime;
			return m_SimulationTime.AdvanceToTime(targetTime);
		}

		private void au_ProcessInstructionQueue() {
			while (m_InstructionQueue.TryDequeue(out SpawnerInstruction instruction)) {
				if (instruction.m_Create) {
					// The queued Spawner is only a prototype built on the main thread. Its values
					// are copied into a pooled instance, and that instance is what m_Spawners and
					// the events see. The request is dropped when the pool is empty.
					var prototype = instruction.m_Spawner;
					var instance = m_SpawnerReusePool.Use();
					if (instance != null) {
						instance.ConfigureWithPrototype(prototype);
						lock (m_Spawners) {
							m_Spawners.Add(instance);
						}
						m_EventsCreateQueue.Enqueue(instance);
					}
				}
				else {
					// A remove instruction carries the pooled instance found in m_Spawners, so
					// that instance goes straight back to the pool.
					var instance = instruction.m_Spawner;
					lock (m_Spawners) {
						m_Spawners.Remove(instance);
					}
					m_SpawnerReusePool.Return(instance);
					m_EventsDestroyQueue.Enqueue(instance);
				}
			}
		}

		/// <summary>
		/// Toggles the cell: a press on a cell that has a spawner queues its removal; otherwise a
		/// new spawner is queued, using beatDivision as its beats per spawn.
		/// </summary>
		public void OnPressEnded(Index2D index, Vector3 worldPosition, int beatDivision) {
			Spawner existingSpawner;
			bool spawnerExists = TryGetSpawnerAtIndex(index, out existingSpawner);
			if (spawnerExists) {
				var instruction = new SpawnerInstruction(existingSpawner, false);
				m_InstructionQueue.Enqueue(instruction);
			}
			else {
				Spawner spawner = new Spawner(index, worldPosition, beatDivision, m_SpawnVelocity);
				var instruction = new SpawnerInstruction(spawner, true);
				m_InstructionQueue.Enqueue(instruction);
			}
		}

		/// <summary>
		/// Only queues removals; the spawners stay in m_Spawners until the audio thread processes
		/// the queue.
		/// </summary>
		public void ClearAllSpawners() {
			lock (m_Spawners) {
				foreach (Spawner spawner in m_Spawners) {
					var instruction = new SpawnerInstruction(spawner, false);
					m_InstructionQueue.Enqueue(instruction);
				}
			}
		}

		private void au_UpdateSpawners() {
			foreach (Spawner spawner in m_Spawners) {
				bool beat = spawner.au_Beat();
				// A beat event is queued for every spawner on every metronome beat, whether it
				// spawns or not.
				m_EventsBeatQueue.Enqueue(spawner);
				if (beat) {
					// au_Beat is true on a spawner's first beat and on every m_BeatsPerSpawn beats
					// after that. The new actor starts at the spawner's position with its spawn
					// velocity, and none is made if the actor pool is empty.
					Actor actor = m_ActorReusePool.Use();
					if (actor != null) {
						actor.ConfigureWithPrototype(m_ActorPrototype);
						actor.m_SpawnIndex = spawner.m_Index;
						actor.Position = spawner.m_Position;
						actor.Velocity = spawner.m_SpawnVelocity;
						m_Actors.Add(actor);
						m_EventsCreateQueue.Enqueue(actor);
					}
				}
			}
		}

		public bool SpawnerExistsAtIndex(Index2D index) {
			lock (m_Spawners) {
				return m_Spawners.Exists((s) => s.m_Index.IsEqualToIndex(index));
			}
		}

		public bool TryGetSpawnerAtIndex(Index2D index, out Spawner spawner) {
			lock (m_Spawners) {
				spawner = m_Spawners.Find((s) => s.m_Index.IsEqualToIndex(index));
			}
			return spawner != null;
		}

		private void au_UpdateActors(float timeStep) {
			foreach (Actor actor in m_Actors) {
				actor.au_Update(timeStep);
			}
		}

		private void au_ProcessCollision() {
			for (int i = 0; i < m_Actors.Count; i++) {
				Actor actor = m_Actors[i];
				bool actorIsTouchingCollider = m_Collider.au_IsTouchingActor(actor);
				if (actorIsTouchingCollider) {
					// The note comes from the cell where the actor was spawned, not from where it
					// hit.
					NoteIdentifier activationNote = NoteForIndex(actor.m_SpawnIndex);
					m_Instrument.TriggerNote((NoteId)activationNote, 0);

					m_Actors.RemoveAt(i);
					m_ActorReusePool.Return(actor);
					m_EventsDestroyQueue.Enqueue(actor);
				}
			}
		}

		private NoteIdentifier NoteForIndex(Index2D index2D) {
			// Row-major flattening: with 4 columns, cell (1, 2) gives 1 + 2*4 = 9, which is passed
			// to the scale together with m_OriginNote.
			int index = index2D.x + (index2D.y * m_GridInput.m_NumberOfColumns);
			return m_MusicalScale.NoteAtIndex(index, m_OriginNote);
		}

		private void DispatchEvents() {
			
			// Creates are dispatched before beats and beats before destroys, so within one frame a
			// handler sees an object created before it is destroyed.
			while (m_EventsCreateQueue.TryDequeue(out System.Object obj)) {
				if (obj is Spawner) {
					Spawner spawner = (Spawner)obj;
					OnSpawnerCreated?.Invoke(spawner);
				}
				else if (obj is Actor) {
					Actor actor = (Actor)obj;
					OnActorCreated?.Invoke(actor);
				}
				else {
					Debug.LogError("Unknown object found in creation report.");
				}
			}
			while (m_EventsBeatQueue.TryDequeue(out System.Object obj)) {
				var spawner = obj as Spawner;
				OnSpawnerBeat?.Invoke(spawner);
			}
			while (m_EventsDestroyQueue.TryDequeue(out System.Object obj)) {
				if (obj is Spawner) {
					Spawner spawner = (Spawner)obj;
					OnSpawnerDestroyed?.Invoke(spawner);
				}
				else if (obj is Actor) {
					Actor actor = (Actor)obj;
					OnActorDestroyed?.Invoke(actor);
				}
				else {
					Debug.LogError("Unknown object found in destroy report.");
				}
			}
		}
		
		private class SpawnerInstruction {
			
			public Spawner m_Spawner;
			public bool m_Create;

			public SpawnerInstruction(Spawner spawner, bool create) {
				m_Spawner = spawner;
				m_Create = create;
			}
		}
	}
}
