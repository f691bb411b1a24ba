/*
 * Eases a target transform's scale on a WorldButton: toward m_HighlightedScale when the pointer
 * selects it and back to m_DefaultScale when it deselects, using m_AnimationData's duration and
 * curve.
 */
using System.Collections;
using UnityEngine;

namespace Bird
{
	public class ScalingWorldButton : WorldButton
	{
		public Transform m_TargetTransform;
		public Vector3 m_DefaultScale = Vector3.one;
		public Vector3 m_HighlightedScale = Vector3.one * 1.2f;

        /*
        AnimationData provides the duration of the animation and the curve 
        of the change over time.

        */
		public AnimationData m_AnimationData;
		IEnumerator m_AnimationRoutine;

		/// <summary>
		/// base.Awake must run first so the collider and user-info dictionary exist before any
		/// pointer event fires.
		/// </summary>
		public override void Awake()
		{
            //sets up the pointer listeners
			base.Awake();

			OnPointerSelected += OnPointerSelectedHandler;
			OnPointerDeselected += OnPointerDeselectedHandler;
		}

        //removes the pointer listeners
		void OnDestroy()
		{
			OnPointerSelected -= OnPointerSelectedHandler;
			OnPointerDeselected -= OnPointerDeselectedHandler;
		}

        /*buttonObject - the button that the pointer is currently over
         * userInfo - The information that accompanies it*/ 

		void OnPointerSelectedHandler( WorldButton buttonObject, System.Collections.Generic.Dictionary< string, object > userInfo )
		{
			SetScale(m_HighlightedScale);
		}

		void OnPointerDeselectedHandler( WorldButton buttonObject, System.Collections.Generic.Dictionary< string, object > userInfo )
		{
			SetScale(m_DefaultScale);
		}

		void SetScale( Vector3 newScale )
		{
			// Stopping the old routine keeps two coroutines from writing the scale at once. The
			// new one starts from wherever the old one left it, so a quick press and release
			// reverses smoothly.
			if( m_AnimationRoutine != null )
			{
				StopCoroutine( m_AnimationRoutine );
				m_AnimationRoutine = null;
			}

			m_AnimationRoutine = AnimateScaleRoutine( newScale );
			StartCoroutine( m_AnimationRoutine );
		}

		IEnumerator AnimateScaleRoutine( Vector3 newScale )
		{
			var fromScale = m_TargetTransform.localScale;
			var toScale = newScale;
			var elapsedTime = 0f;
			var duration = m_AnimationData.m_Duration;
			while( elapsedTime <= duration )
			{
				var progress01 = elapsedTime / duration;
				var easedProgress = m_AnimationData.m_Curve.Evaluate( progress01 );
				// LerpUnclamped lets an overshooting curve pass the endpoints. A curve value of
				// 1.1 between scales 1 and 1.2 gives 1.22.
				ApplyScale( Vector3.LerpUnclamped( fromScale, toScale, easedProgress ) );

				yield return null;
				elapsedTime += Time.deltaTime;
			}

			// The loop ends once elapsed time passes the duration, usually before progress reaches
			// exactly 1, so the exact target is applied last.
			ApplyScale( toScale );
		}

		void ApplyScale( Vector3 scale )
		{
			m_TargetTransform.localScale = scale;
		}
	}
}
