/*
 * Owns the Bird objects shown for simulation actors. It creates one bird per actor as a child of
 * this object and destroys the matching bird when its actor goes away. Lookup is a linear search
 * that compares each bird's Actor with Equals.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Bird.Dive
{
	public class BirdManager : MonoBehaviour
	{
		List<Bird> m_Birds;

		void Awake()
		{
			m_Birds = new List<Bird>();
		}

		// Receivers:
		public void CreateBirdForActor(Actor actor)
		{
			Bird bird = Bird.Create(actor);
			bird.transform.SetParent(transform);

			m_Birds.Add(bird);
		}

		public void DestroyBirdForActor(Actor actor)
		{
			Bird bird = null;
			int indexOfBird = IndexOfBirdWithActor(actor, out bird);

			if (bird != null)
			{
				// Bird.Destroy only starts the shrink animation, so the bird leaves the list at
				// once while its GameObject stays visible until the animation ends.
				bird.Destroy();
				m_Birds.RemoveAt(indexOfBird);
			}
			else
			{
				Debug.LogError("Could not find bird for actor " + actor);
			}
		}

		// Helper
		int IndexOfBirdWithActor(Actor actor, out Bird bird)
		{
			// Returns the first bird whose Actor matches; the result is -1 with a null bird when
			// none match.
			for (int i = 0; i < m_Birds.Count; i++)
			{
				Bird foundBird = m_Birds[i];

				if (foundBird.Actor.Equals(actor))
				{
					bird = foundBird;
					return i;
				}
			}

			bird = null;
			return -1;
		}
	}
}
