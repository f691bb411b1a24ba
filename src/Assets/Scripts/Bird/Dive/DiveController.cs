/*
 * Connects a DiveSimulation to its scene views. Nests are laid out from the simulation's grid
 * input, and actor and spawner events are forwarded to the bird manager, nest manager, effects and
 * dive canvas. A one-time instruction pointer plays after the scene transition. Handlers are
 * subscribed in Awake and removed in OnDestroy, so the simulation keeps no delegates into a
 * destroyed controller.
 */
using UnityEngine;
using System.Collections;
using WELSAVAN.UI;

namespace Bird.Dive
{
	public class DiveController : MonoBehaviour, ISceneTransitionResponder
	{
		public DiveSimulation m_Simulation;

		public BirdManager m_BirdManager;

		public NestManager m_NestManager;

		[Header("Effects")]
		public SplashEffect m_SplashEffect;

		[Header("UI")]
		public UINavigationController m_NavigationController;

		public UIDiveCanvasController m_DiveCanvasController;

		public InstructionPointer m_InstructionPointer;

		void Awake()
		{
			m_NestManager.CreateNestGrid(m_Simulation.m_GridInput);

			// The canvas controller arrives through this callback. OnSpawnerCreated and
			// OnSpawnerDestroyed call m_DiveCanvasController, so they rely on the callback having
			// run, or the inspector field being set, before spawners change.
			m_NavigationController.PushCanvasController("UIDiveCanvasController", delegate(UICanvasController canvasController) {
				m_DiveCanvasController = (UIDiveCanvasController)canvasController;
				m_DiveCanvasController.m_Controller = this;
			});

			m_Simulation.OnActorCreated += OnActorCreated;
			m_Simulation.OnActorDestroyed += OnActorDestroyed;

			m_Simulation.OnSpawnerCreated += OnSpawnerCreated;
			m_Simulation.OnSpawnerDestroyed += OnSpawnerDestroyed;
			m_Simulation.OnSpawnerBeat += OnSpawnerBeat;
		}

		void OnDestroy()
		{
			m_Simulation.OnActorCreated -= OnActorCreated;
			m_Simulation.OnActorDestroyed -= OnActorDestroyed;

			m_Simulation.OnSpawnerCreated -= OnSpawnerCreated;
			m_Simulation.OnSpawnerDestroyed -= OnSpawnerDestroyed;
			m_Simulation.OnSpawnerBeat -= OnSpawnerBeat;
		}

		// Simulation event receivers:
		public void OnActorCreated (Actor actor)
		{
			m_BirdManager.CreateBirdForActor(actor);
		}

		public void OnActorDestroyed (Actor actor)
		{
			m_BirdManager.DestroyBirdForActor(actor);

			CreateActorDestroyedEffect(actor.Position);
		}

		public void OnSpawnerCreated(Spawner spawner)
		{
			// The nest is addressed by the spawner's grid index and told its beats per spawn, so
			// its beat display matches the spawner's rhythm.
			m_NestManager.ActivateNestAtIndex(spawner.m_Index, spawner.m_BeatsPerSpawn);
			m_DiveCanvasController.OnNestCreated();
		}

		public void OnSpawnerBeat(Spawner spawner)
		{
			m_NestManager.BeatNestAtIndex(spawner.m_Index, spawner.Beat);
		}

		public void OnSpawnerDestroyed(Spawner spawner)
		{
			m_NestManager.DeactivateNestAtIndex(spawner.m_Index);
			m_DiveCanvasController.OnNestDestroyed();
		}

		/// <summary>
		/// Both effects are placed at the actor's final simulation position, not at its bird's
		/// lagging position.
		/// </summary>
		void CreateActorDestroyedEffect(Vector3 position)
		{
			// Create ripple.
			RippleEffect.Create(position);

            // Emit splash.
            m_SplashEffect.EmitSplash(position);
		}

		public void ClearAllSpawners()
		{
			m_Simulation.ClearAllSpawners();
		}

        // Scene Transition
        public void OnSceneTransitionComplete()
        {
            // The PlayerPrefs key is a persisted once-only flag. It is written before the
            // instruction plays, so the instruction shows at most once for as long as the saved
            // preferences keep that key.
            if (!PlayerPrefs.HasKey("DiveInstructionShown"))
            {
                PlayerPrefs.SetInt("DiveInstructionShown", 1);

                PlayInstruction();
            }
        }

        // Instruction
        void PlayInstruction()
        {
            StartCoroutine(PlayInstructionRoutine());
        }

        IEnumerator PlayInstructionRoutine()
        {
            // A short pause after the transition completes before the pointer animation begins.
            yield return new WaitForSeconds(0.3f);

            m_InstructionPointer.Play();
        }
    }
}
