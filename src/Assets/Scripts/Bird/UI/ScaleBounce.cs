/*
 * Loops a scale animation from m_MinimumScale to m_MaximumScale along the curve while enabled,
 * restarting from each completion callback. Disabling stops it and resets to the minimum scale.
 */
using UnityEngine;

namespace Bird
{
	public class ScaleBounce : MonoBehaviour
	{
		public Vector3 m_MinimumScale;
		public Vector3 m_MaximumScale;

		public AnimationData m_AnimationData;
		AnimationRoutine m_AnimationRoutine = new AnimationRoutine();

		public void Stop()
		{
			m_AnimationRoutine.Stop();
			
			transform.localScale = m_MinimumScale;
		}

		void OnEnable()
		{
			AnimateScale();
		}

		void OnDisable()
		{

			Stop();
		}

		void AnimateScale()
		{
			m_AnimationRoutine.Run( this, m_AnimationData.m_Duration, delegate ( float progress01 )
			{
				var easedProgress = m_AnimationData.m_Curve.Evaluate( progress01 );
				// Lerp clamps, so a curve outside 0..1 cannot push the scale past either bound.
				transform.localScale = Vector3.Lerp( m_MinimumScale, m_MaximumScale, easedProgress );
			}, delegate
			{
				AnimateScale();
			});
		}
	}
}
