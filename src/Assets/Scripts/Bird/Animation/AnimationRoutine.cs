/*
 * Runs one coroutine at a time that calls OnUpdate each frame with progress from 0 up to at most
 * 1, then calls OnComplete. Run first stops any routine this instance already has going, so a new
 * request replaces the old one. m_Routine is non-null only while running. The routine clears it
 * just before OnComplete, so OnComplete may safely call Run again, which ScaleBounce uses to loop.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Bird
{
	public class AnimationRoutine
	{
		IEnumerator m_Routine;
		MonoBehaviour m_Driver;

		public bool IsRunning { get { return m_Routine != null; } }

		public void Run( MonoBehaviour driver, float duration, Action< float > OnUpdate, Action OnComplete )
		{
			Stop();

			m_Driver = driver;
			m_Routine = RunRoutine( duration, OnUpdate, OnComplete );
			m_Driver.StartCoroutine( m_Routine );
		}

		public void Stop()
		{
			if( m_Driver == null ) return;

			StopRoutine( m_Driver );
		}

		IEnumerator RunRoutine( float duration, Action< float > OnUpdate, Action OnComplete )
		{
			float timeElapsed = 0;
			while( timeElapsed <= duration )
			{
				float progress01 = timeElapsed / duration;
				if( OnUpdate != null )
				{
					OnUpdate( progress01 );
				}

				yield return null;
				timeElapsed += Time.deltaTime;
			}

			m_Routine = null;

			if( OnComplete != null )
			{
				OnComplete();
			}
		}

		void StopRoutine( MonoBehaviour driver )
		{
			if( m_Routine != null )
			{
				driver.StopCoroutine( m_Routine );
				m_Routine = null;
			}
		}
	}
}
