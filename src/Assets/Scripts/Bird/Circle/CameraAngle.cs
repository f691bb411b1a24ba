/*
 * Holds a camera pose and a world-unit width. ApplyToCamera copies the pose and sizes an
 * orthographic camera so that width spans the screen.
 */
using UnityEngine;

namespace Bird.Circle
{
	public class CameraAngle : MonoBehaviour
	{
		public float m_WorldUnitWidth = 1f;

		public void ApplyToCamera( Camera camera )
		{
			camera.orthographicSize = OrthographicHeightForWorldUnitWidth( m_WorldUnitWidth );

			camera.transform.position = transform.position;
			camera.transform.rotation = transform.rotation;
		}

		float OrthographicHeightForWorldUnitWidth( float width )
		{
			// The orthographic size is half the visible height. Width 16 on a 1080x1920 screen
			// gives 16*1920/1080/2 ≈ 14.2.
			return width * ( Screen.height / (float)Screen.width ) / 2f;
		}

		void OnDrawGizmosSelected()
		{
			var size = new Vector3( m_WorldUnitWidth, 1, 1 );
			size = transform.rotation * size;
			Gizmos.DrawWireCube( transform.position, size );
		}
	}
}
