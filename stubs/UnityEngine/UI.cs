// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.Events): graphics keep the
// values set on them; the event system is told by the host which pointer is over which object.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		// Listeners on a UnityEngine.Object stand for the persistent ones a scene wires: Instantiate copies them onto the copies.
		internal readonly List<Delegate> m_Listeners = new List<Delegate>();

		internal UnityEventBase CopyPersistent(Dictionary<Object, Object> map)
		{
			var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
			foreach (Delegate listener in m_Listeners)
			{
				Object target = listener.Target as Object;
				Object mapped;
				if (target is null)
				{
					continue;
				}
				copy.m_Listeners.Add(map.TryGetValue(target, out mapped) ? Delegate.CreateDelegate(listener.GetType(), mapped, listener.Method) : listener);
			}
			return copy;
		}

		// Stand-in: a persistent listener that takes no argument, as a scene wires one to an event that gives one.
		public void AddVoidPersistentListener(UnityAction call)
		{
			m_Listeners.Add(call);
		}

		protected void InvokeListeners(params object[] arguments)
		{
			foreach (Delegate listener in m_Listeners.ToArray())
			{
				listener.DynamicInvoke(listener is UnityAction ? null : arguments);
			}
		}
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call)
		{
			m_Listeners.Add(call);
		}

		public void Invoke()
		{
			InvokeListeners();
		}
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call)
		{
			m_Listeners.Add(call);
		}

		public void Invoke(T0 arg0)
		{
			InvokeListeners(arg0);
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
	}

	public class BaseEventData
	{
	}

	public abstract class PointerInputModule : UIBehaviour
	{
		// The pointer id the event system gives the left mouse button.
		public const int kMouseLeftId = -1;
	}

	public struct RaycastResult
	{
		public GameObject gameObject { get; set; }
		public Vector3 worldPosition { get; set; }

		/// <summary>
		/// Unity's isValid also requires a raycaster module, which this stub's RaycastResult does
		/// not have.
		/// </summary>
		public bool isValid
		{
			get { return gameObject != null; }
		}
	}

	public class PointerEventData : BaseEventData
	{
		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public RaycastResult pointerCurrentRaycast { get; set; }
		public List<GameObject> hovered { get; set; } = new List<GameObject>();
	}

	public interface IEventSystemHandler
	{
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IPointerEnterHandler : IEventSystemHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}

	public interface IPointerExitHandler : IEventSystemHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public interface IDragHandler : IEventSystemHandler
	{
		void OnDrag(PointerEventData eventData);
	}

	public class EventSystem : UIBehaviour
	{
		readonly Dictionary<int, GameObject> m_PointersOverObjects = new Dictionary<int, GameObject>();

		public static EventSystem current { get; set; }

		public GameObject currentSelectedGameObject { get; set; }

		public bool IsPointerOverGameObject(int pointerId)
		{
			GameObject over;
			return m_PointersOverObjects.TryGetValue(pointerId, out over) && over != null;
		}

		// The host says which object a pointer is over, or null.
		public void SetPointerOverGameObject(int pointerId, GameObject gameObject)
		{
			m_PointersOverObjects[pointerId] = gameObject;
		}

		void OnEnable()
		{
			current = this;
		}

		void OnDisable()
		{
			if (current == this)
			{
				current = null;
			}
		}
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	public class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}
	}

	public class Image : Graphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}
	}

	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;
		[SerializeField] Graphic m_TargetGraphic;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		public Graphic targetGraphic
		{
			get { return m_TargetGraphic; }
			set { m_TargetGraphic = value; }
		}

		public Image image
		{
			get { return m_TargetGraphic as Image; }
			set { m_TargetGraphic = value; }
		}

		/// <summary>
		/// Ignores CanvasGroups, which in Unity can also make a Selectable non-interactable.
		/// </summary>
		public bool IsInteractable()
		{
			return m_Interactable && isActiveAndEnabled;
		}
	}

	/// <summary>
	/// Handles no pointer events in this stub, so nothing here invokes onClick on a click; Unity's
	/// Button implements IPointerClickHandler and invokes onClick while interactable.
	/// </summary>
	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent
		{
		}

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}
	}

	/// <summary>
	/// Has no click handler, so isOn changes only when set, while Unity's Toggle flips it on a
	/// click.
	/// </summary>
	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		[SerializeField] bool m_IsOn;
		[SerializeField] ToggleGroup m_Group;

		[SerializeField] public ToggleEvent onValueChanged = new ToggleEvent();

		public ToggleGroup group
		{
			get { return m_Group; }
			set
			{
				m_Group = value;
				if (m_Group != null && m_IsOn)
				{
					m_Group.NotifyToggleOn(this);
				}
			}
		}

		public bool isOn
		{
			get { return m_IsOn; }
			set
			{
				// A group that can't switch off keeps its one toggle on.
				if (!value && m_Group != null && !m_Group.allowSwitchOff && m_IsOn && !m_Group.AnyOtherToggleOn(this))
				{
					return;
				}
				if (value == m_IsOn)
				{
					return;
				}
				m_IsOn = value;
				if (value && m_Group != null)
				{
					m_Group.NotifyToggleOn(this);
				}
				onValueChanged.Invoke(value);
			}
		}
	}

	public class ToggleGroup : UIBehaviour
	{
		[SerializeField] bool m_AllowSwitchOff = false;

		/// <summary>
		/// Has no setter in this stub; Unity's allowSwitchOff can also be set.
		/// </summary>
		public bool allowSwitchOff
		{
			get { return m_AllowSwitchOff; }
		}

		IEnumerable<Toggle> Toggles
		{
			get { return Object.FindObjectsOfType<Toggle>().Concat(GetComponentsInChildren<Toggle>(true)).Distinct().Where(t => t.group == this); }
		}

		internal bool AnyOtherToggleOn(Toggle toggle)
		{
			return Toggles.Any(t => t != toggle && t.isOn);
		}

		internal void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle other in Toggles.Where(t => t != toggle && t.isOn).ToArray())
			{
				other.isOn = false;
			}
		}
	}
}
