/*
 * Marks a sphere of influence around this object's position, which is cached in Awake and every
 * Update: points inside it are affectable, and objects are pushed away from its centre.
 */
using UnityEngine;

namespace Bird.Flow
{
	/// <summary>
	/// Affector.
	/// </summary>
	public class Affector : MonoBehaviour
	{
		/// <summary>
		/// Holds the radius already squared, since the test compares squared distances; a radius of
		/// 3 needs a value of 9.
		/// </summary>
		public float m_RadiusSquared;

		public Vector3 m_RepelStrength = Vector3.one;

		private Vector3 m_Position;

		private void Awake()
		{
			m_Position = transform.position;
		}

		private void Update()
		{
			m_Position = transform.position;
		}

		public bool IsPointAffectable(Vector3 point)
		{
			Vector3 difference = point - m_Position;
			float sqrMagnitude = difference.sqrMagnitude;
			return sqrMagnitude <= m_RadiusSquared;
		}

		public Vector3 GetForceEffect(IAffectable affectableObject)
		{
			Vector3 direction = (affectableObject.AffectablePosition() - m_Position).normalized;
			return Vector3.Scale(direction, m_RepelStrength);
		}

		private void OnDrawGizmos()
		{
			if (Application.isPlaying)
			{
				Gizmos.DrawWireSphere(m_Position, Mathf.Sqrt(m_RadiusSquared));	
			}
		}
	}
}
