/*
 * Fixed-size queue of Actors prebuilt from prototype values. Init must run first; after that,
 * UseActor hands out a reset actor, or logs and returns null once the queue is empty, and
 * ReturnActor puts an actor back.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Bird.Dive {

	[Serializable]
	public class ActorReusePool {
		
		private Queue<Actor> m_ActorPool;
		public int m_Capacity = 32;
		
		public ActorPrototype m_ActorPrototype;
		
		public void Init() {
			m_ActorPool = new Queue<Actor>(m_Capacity);
			for (int i = 0; i < m_Capacity; i++) {
				Actor instance = new Actor(m_ActorPrototype.m_RadiusSquared, m_ActorPrototype.m_MaximumVelocity);
				m_ActorPool.Enqueue(instance);
			}
		}

		public Actor UseActor() {
			if (m_ActorPool.Count == 0) {
				Debug.Log("No actors in pool. All actors in use.");
				return null;
			}
			Actor actor = m_ActorPool.Dequeue();
			PrepareActorForReuse(actor);
			return actor;
		}
		
		public void ReturnActor(Actor actor) {
			// Duplicates are not checked, so an actor returned twice sits in the queue twice.
			m_ActorPool.Enqueue(actor);
		}

		private void PrepareActorForReuse(Actor actor) {
			actor.Reset();
		}
		
		[Serializable]
		public class ActorPrototype {
			public float m_RadiusSquared;
			public float m_MaximumVelocity;
		}
	}
}
