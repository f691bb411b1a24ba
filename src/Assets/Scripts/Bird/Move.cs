/*
 * Moves its object at a constant velocity of m_Direction times m_Speed units per second.
 */
using UnityEngine;

namespace Bird
{
	public class Move : MonoBehaviour
	{
		public Vector3 m_Direction;

		public float m_Speed;

		void Update()
		{
			transform.position += (m_Direction * m_Speed) * Time.deltaTime;
		}
	}
}
