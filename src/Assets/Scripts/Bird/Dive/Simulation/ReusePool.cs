/*
 * Generic fixed pool that prebuilds capacity instances with new T(). Use returns default(T), which
 * is null for classes, once all instances are out, and Return enqueues any object without checks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Bird.Dive {
	public class ReusePool<T> where T : new() {

		private Queue<T> m_Pool;

		public ReusePool(int capacity) {
			m_Pool = new Queue<T>(capacity);
			for (int i = 0; i < capacity; i++) {
				T instance = new T();
				m_Pool.Enqueue(instance);
			}
		}

		public T Use() {
			if (m_Pool.Count == 0) {
				Debug.Log("All objects in use.");
				return default(T);
			}
			return m_Pool.Dequeue();
		}

		public void Return(T obj) {
			m_Pool.Enqueue(obj);
		}
	}
}
