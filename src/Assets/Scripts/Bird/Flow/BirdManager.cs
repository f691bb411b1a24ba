/*
 * Creates one Bird under this transform for each actor the first time the simulation reports a
 * path for it. Later paths for the same actor reuse its bird, found by Equals. The handler is
 * subscribed in Awake and unsubscribed in OnDestroy.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Bird.Flow {

	public class BirdManager : MonoBehaviour {

		public FlowSimulation m_Simulation;
		public Bird m_BirdPrefab;

		private List<Bird> m_Birds;

        private void Awake() {
            m_Birds = new List<Bird>();
            m_Simulation.OnActorPathSet += OnActorPathSet;
        }

        private void OnDestroy() {
            m_Simulation.OnActorPathSet -= OnActorPathSet;
        }

        public void OnActorPathSet(Actor actor) {
            int birdsForActor = m_Birds.Count(b => b.m_Actor.Equals(actor));
			if (birdsForActor == 0) {
				InstantiateBird(actor);
			}
        }

		private void InstantiateBird(Actor actor) {
			var bird = Object.Instantiate(m_BirdPrefab);
			bird.transform.SetParent(transform);
			bird.Init(actor);

			m_Birds.Add(bird);
		}

	}
}
