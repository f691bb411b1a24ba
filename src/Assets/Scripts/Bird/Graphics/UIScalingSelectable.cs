/*
 * Scales m_ScaleTransform toward m_SelectedScale while one pointer holds this UI control, and back
 * to m_DefaultScale when that pointer leaves or lifts. It uses the same per-pointer tracking as
 * WorldButton, driven through an AnimationRoutine. Only the first pointer down is tracked, and
 * other pointers are ignored until tracking clears. Presses on a non-interactable Selectable are
 * ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Bird
{
	/// Scale the content while the user presses this control.
	[RequireComponent( typeof( Selectable ) )]
	public class UIScalingSelectable : MonoBehaviour,
		IPointerDownHandler, IPointerExitHandler, IPointerEnterHandler, IPointerUpHandler, IPointerClickHandler
	{
		public AnimationData m_ScaleAnimationData;
		public Vector3 m_DefaultScale;
		public Vector3 m_SelectedScale;
		public Transform m_ScaleTransform;

		/// <summary>
		/// Id of the pointer that pressed this control, or null when none is tracked. Exit, enter,
		/// up and click react only to this id.
		/// </summary>
		int? m_TrackedTouchId;
		Selectable m_Selectable;

		AnimationRoutine m_ScaleRoutine = new AnimationRoutine();

		void Awake()
		{
			m_Selectable = GetComponent<Selectable>();
		}

		public void AnimateScale( bool selected )
		{
			var fromScale = m_ScaleTransform.localScale;
			var toScale = selected ? m_SelectedScale : m_DefaultScale;
			// Each call restarts from the current scale, so reversing mid-animation continues from
			// where it is. The completion sets the exact end scale because the last progress may
			// fall short of 1.
			m_ScaleRoutine.Run( this, m_ScaleAnimationData.m_Duration, delegate ( float progress01 )
			{
				var easedProgress = m_ScaleAnimationData.m_Curve.Evaluate( progress01 );
				m_ScaleTransform.localScale = Vector3.LerpUnclamped( fromScale, toScale, easedProgress );
			}, delegate
			{
				m_ScaleTransform.localScale = toScale;
			});
		}

		public void OnPointerDown( PointerEventData eventData )
		{
			if( m_Selectable != null && !m_Selectable.interactable ) return;

			if( !m_TrackedTouchId.HasValue )
			{
				m_TrackedTouchId = eventData.pointerId;

				AnimateScale( true );
			}
		}

		public void OnPointerExit( PointerEventData eventData )
		{
			if( m_TrackedTouchId.HasValue && m_TrackedTouchId == eventData.pointerId )
			{
				AnimateScale( false );
			}
		}

		public void OnPointerEnter( PointerEventData eventData )
		{
			if( m_TrackedTouchId.HasValue && m_TrackedTouchId == eventData.pointerId )
			{
				AnimateScale( true );
			}
		}

		public void OnPointerUp( PointerEventData eventData )
		{
			if( m_TrackedTouchId.HasValue && m_TrackedTouchId == eventData.pointerId )
			{
				// A release outside the control clears tracking here. A release inside keeps it
				// and leaves the clearing to OnPointerClick.
				if( !eventData.hovered.Contains( this.gameObject ) )
				{
					m_TrackedTouchId = null;
				}

				AnimateScale( false );
			}
		}

		public void OnPointerClick( PointerEventData eventData )
		{
			if( m_TrackedTouchId.HasValue && m_TrackedTouchId == eventData.pointerId )
			{
				m_TrackedTouchId = null;
			}
		}
	}
}
