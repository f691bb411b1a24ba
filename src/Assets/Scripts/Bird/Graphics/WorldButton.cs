using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Bird
{
	[RequireComponent( typeof(Collider) )]
	public class WorldButton :  MonoBehaviour,
		IPointerDownHandler, IPointerExitHandler, IPointerEnterHandler, IPointerUpHandler, IPointerClickHandler
	{

		[HideInInspector]
		public Collider m_Collider;
		/// <summary>
		/// Every event passes this button and the same m_UserInfo instance.
		/// </summary>
		public event Action< WorldButton , Dictionary< string, object >> OnClick;
		public event Action< WorldButton , Dictionary< string, object >> OnPointerSelected;
		public event Action< WorldButton, Dictionary< string, object >> OnPointerDeselected;
		public Dictionary< string, object > m_UserInfo; // extra information passed along with every event
		/// <summary>
		/// Only one pointer is tracked at a time.
		/// </summary>
		int? m_TrackedTouchId; // representation of a current or missing Trackd Touch id

		public virtual void Awake()
		{
			m_Collider = GetComponent<Collider>();
			// Subclasses that override Awake must call base.Awake, or m_Collider and m_UserInfo
			// stay null.
			m_UserInfo = new Dictionary< string, object >();
		}

		public void OnPointerDown( PointerEventData eventData )/// i.e. a mobile touch or mouse click
		{
			// A second pointer pressed while one is tracked produces no event.
			if( !m_TrackedTouchId.HasValue )
			{
				m_TrackedTouchId = eventData.pointerId; // same as Touch.fingerId, shows the interaction of the touch throughout their journey across the screen

				if( OnPointerSelected != null )
				{
					OnPointerSelected( this, m_UserInfo ); // event that fires when the button is pressed 
				}
			}
		}

		public void OnPointerExit( PointerEventData eventData ) //the tracked pointer has left the button
		{
			if( m_TrackedTouchId.HasValue && m_TrackedTouchId == eventData.pointerId )
			{
				if( OnPointerDeselected != null )
				{
					OnPointerDeselected( this, m_UserInfo );
				}
			}
		}

		public void OnPointerEnter( PointerEventData eventData )
		{
			if( m_TrackedTouchId.HasValue && m_TrackedTouchId == eventData.pointerId )
			{
				if( OnPointerSelected != null )
				{
					OnPointerSelected( this, m_UserInfo );
				}
			}
		}

		public void OnPointerUp( PointerEventData eventData )
		{
			if( m_TrackedTouchId.HasValue && m_TrackedTouchId == eventData.pointerId )
			{
                // stop tracking the pointer if it is released outside the button
				if( !eventData.hovered.Contains( this.gameObject ) )
				{
					m_TrackedTouchId = null;
				}

				// Deselected fires on every release of the tracked pointer, whether inside or
				// outside the button.
				if( OnPointerDeselected != null )
				{
					OnPointerDeselected( this, m_UserInfo );
				}
			}
		}

        public void OnPointerClick(PointerEventData eventData)
        {
            // Unity sends a click after the up event only when the release lands on the pressed
            // object. That clears tracking for releases inside the button.
            if (m_TrackedTouchId.HasValue && m_TrackedTouchId == eventData.pointerId)
            {
                m_TrackedTouchId = null;
                
                if (OnClick != null)
                {
                    OnClick(this, m_UserInfo);
                }
            }
        }
    
    }
}
