/*
 * A bird made from the "Bird - Circle" resource prefab with a fixed step. Each frame its
 * integrator steers toward m_TargetTransform and then moves, so steering must come before
 * integration. SetHeight stores a height index and moves the target's local y, which the bird then
 * flies toward. Height reads -1 until SetHeight is first called, and Selected only shows or hides
 * the selection visual.
 */
using UnityEngine;

// this script represents the little bird objects that account for vital information about the game play.
namespace Bird.Circle
{
	public class Bird : MonoBehaviour
	{
		public NoteIdentifier m_RootNote;
		public GameObject m_SelectedContent;
		public Transform m_TargetTransform;
		public BirdIntegrator m_Integrator;

		int m_Height;
		int m_Step;
		public int Height { get{ return m_Height; } }
		public int Step { get{ return m_Step; } }

		public bool Selected { set { m_SelectedContent.SetActive( value ); } }

		public static Bird Create( int step )
		{
			var prefab = Resources.Load< Bird >( "Bird - Circle" );

			var bird = Instantiate( prefab ); 
			bird.Init( step );

			return bird;
		}

		void Init( int step )
		{
			m_Height = -1;
			m_Step = step;
			Selected = false;
		}

		void Update()
		{
			var deltaTime = Time.deltaTime;

			m_Integrator.SteerTowardsTarget( deltaTime );
			m_Integrator.Integrate( deltaTime );
		}

		public void SetHeight( int height, float worldHeight )
		{
			m_Height = height;

			var v = m_TargetTransform.localPosition;
			v.y = worldHeight;
			m_TargetTransform.localPosition = v;
		}
	}
}
