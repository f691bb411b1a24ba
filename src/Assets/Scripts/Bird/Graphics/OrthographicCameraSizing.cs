/*
 * Sets a camera's orthographic size so m_WorldUnitWidth spans its pixel width, on Awake and on
 * inspector edits, also in edit mode.
 */
using UnityEngine;

namespace Bird
{
	[ExecuteInEditMode]
	public class OrthographicCameraSizing : MonoBehaviour
	{
		public Camera m_Camera;
		public float m_WorldUnitWidth;

		void Awake()
		{
			SizeToFitWidth();
		}

		void OnValidate()
		{
			SizeToFitWidth();
		}

		public void SizeToFitWidth()
		{
			if( m_Camera == null || m_WorldUnitWidth <= 0f ) return;

			var width = m_WorldUnitWidth;
			var height = width * ( m_Camera.pixelHeight / (float)m_Camera.pixelWidth );
			var halfHeight = height / 2f;

			m_Camera.orthographicSize = halfHeight;
		}
	}
}
