// Stand-in for the Unity engine (UnityEngine): game objects, components and the transform hierarchy, as Unity has them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Engine.Scene m_Scene;
		bool m_ActiveSelf = true;

		public int layer;

		public GameObject(string name)
		{
			this.name = name;
			m_Scene = Engine.SceneForNewObject();
			Engine.Register(this);
			AddComponentInternal(typeof(Transform));
		}

		public Transform transform
		{
			get { return (Transform)m_Components[0]; }
		}

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				Transform parent = transform.parent;
				return m_ActiveSelf && (parent == null || parent.gameObject.activeInHierarchy);
			}
		}

		public void SetActive(bool value)
		{
			if (value == m_ActiveSelf)
			{
				return;
			}

			bool wasActive = activeInHierarchy;
			m_ActiveSelf = value;
			Engine.ActiveChanged(this, wasActive);
		}

		// Components

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type)
		{
			Component component = AddComponentInternal(type);
			if (activeInHierarchy)
			{
				Engine.Activate(this);
			}
			return component;
		}

		Component AddComponentInternal(Type type)
		{
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(require.m_Type) == null)
				{
					AddComponentInternal(require.m_Type);
				}
			}

			Component component = (Component)Activator.CreateInstance(type, true);
			component.m_GameObject = this;
			Serialization.FillDefaults(component);
			m_Components.Add(component);
			return component;
		}

		public T GetComponent<T>()
		{
			foreach (Component component in m_Components)
			{
				if (component is T t)
				{
					return t;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			return m_Components.FirstOrDefault(type.IsInstanceOfType);
		}

		public T[] GetComponents<T>()
		{
			return m_Components.OfType<T>().ToArray();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			CollectComponentsInChildren(found, includeInactive);
			return found.ToArray();
		}

		void CollectComponentsInChildren<T>(List<T> found, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
			{
				return;
			}
			found.AddRange(m_Components.OfType<T>());
			foreach (Transform child in transform.m_Children)
			{
				child.gameObject.CollectComponentsInChildren(found, includeInactive);
			}
		}

		// Finding

		public static GameObject Find(string name)
		{
			foreach (GameObject gameObject in Engine.LoadedGameObjects())
			{
				// The path compared is made from names joined by slashes with no leading slash. So
				// a name such as "/Root/Child", which Unity searches for among root objects only,
				// matches nothing in this stub.
				if (gameObject.activeInHierarchy && (gameObject.name == name || gameObject.transform.Path == name))
				{
					return gameObject;
				}
			}
			return null;
		}

		// Scenes

		internal void MoveToScene(Engine.Scene scene)
		{
			m_Scene = scene;
			foreach (Transform child in transform.m_Children)
			{
				child.gameObject.MoveToScene(scene);
			}
		}

		// Instantiation

		internal GameObject CloneHierarchy()
		{
			var map = new Dictionary<Object, Object>();
			GameObject clone = CloneObjects(map, null);
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component)
				{
					Serialization.CopyFields(pair.Key, pair.Value, map);
				}
			}
			return clone;
		}

		GameObject CloneObjects(Dictionary<Object, Object> map, Transform parent)
		{
			GameObject clone;
			using (Engine.Constructing())
			{
				clone = new GameObject(name);
			}
			clone.m_ActiveSelf = m_ActiveSelf;
			clone.layer = layer;
			map[this] = clone;

			Transform transformClone = clone.transform;
			transformClone.m_Parent = parent;
			if (parent != null)
			{
				parent.m_Children.Add(transformClone);
			}
			transformClone.m_LocalPosition = transform.m_LocalPosition;
			transformClone.m_LocalRotation = transform.m_LocalRotation;
			transformClone.m_LocalScale = transform.m_LocalScale;
			map[transform] = transformClone;

			for (int i = 1; i < m_Components.Count; i++)
			{
				Component component = (Component)Activator.CreateInstance(m_Components[i].GetType(), true);
				component.m_GameObject = clone;
				clone.m_Components.Add(component);
				map[m_Components[i]] = component;
			}

			foreach (Transform child in transform.m_Children.ToArray())
			{
				child.gameObject.CloneObjects(map, transformClone);
			}
			return clone;
		}

		// Destruction

		internal override void DestroyNow()
		{
			if (m_Destroyed)
			{
				return;
			}

			Engine.Deactivate(this, true);
			foreach (Transform child in transform.m_Children.ToArray())
			{
				child.gameObject.DestroyNow();
			}
			foreach (Component component in m_Components)
			{
				component.m_Destroyed = true;
			}
			Transform parent = transform.m_Parent;
			if (parent != null)
			{
				parent.m_Children.Remove(transform);
			}
			Engine.Unregister(this);
			base.DestroyNow();
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject
		{
			get { return m_GameObject; }
		}

		public Transform transform
		{
			get { return m_GameObject.transform; }
		}

		public override string name
		{
			get { return m_GameObject.name; }
			set { m_GameObject.name = value; }
		}

		public T GetComponent<T>()
		{
			return m_GameObject.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return m_GameObject.GetComponentsInChildren<T>(includeInactive);
		}

		internal override void DestroyNow()
		{
			if (m_Destroyed)
			{
				return;
			}

			Engine.DeactivateComponent(this, true);
			m_GameObject.m_Components.Remove(this);
			base.DestroyNow();
		}

		// Called by the engine when the component wakes and is enabled, for the stand-in's own components.
		internal virtual void EngineAwake()
		{
		}
	}

	public class Behaviour : Component
	{
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (value == m_Enabled)
				{
					return;
				}
				m_Enabled = value;
				Engine.EnabledChanged(this);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return m_Enabled && gameObject.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError(string.Format("Coroutine couldn't be started because the the game object '{0}' is inactive!", name));
				return null;
			}
			return Engine.StartCoroutine(this, routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Engine.StopCoroutines(this, routine);
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		internal int m_ResumeFrame;
		internal float m_ResumeTime;
		internal Coroutine m_WaitingFor;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	public class Transform : Component
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition = Vector3.zero;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;

		public Transform parent
		{
			get { return m_Parent; }
			set { SetParent(value); }
		}

		public Transform root
		{
			get { return m_Parent == null ? this : m_Parent.root; }
		}

		public int childCount
		{
			get { return m_Children.Count; }
		}

		public Transform GetChild(int index)
		{
			// An index out of range throws the list's ArgumentOutOfRangeException here, where
			// Unity throws its own exception that the child is out of bounds.
			return m_Children[index];
		}

		internal string Path
		{
			get { return m_Parent == null ? name : m_Parent.Path + "/" + name; }
		}

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		public Vector3 lossyScale
		{
			get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
		}

		public Vector3 forward
		{
			get { return rotation * Vector3.forward; }
		}

		public Vector3 TransformPoint(Vector3 point)
		{
			Vector3 inParent = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, point);
			return m_Parent == null ? inParent : m_Parent.TransformPoint(inParent);
		}

		public Vector3 InverseTransformPoint(Vector3 point)
		{
			Vector3 inParent = m_Parent == null ? point : m_Parent.InverseTransformPoint(point);
			Vector3 unrotated = Quaternion.Inverse(m_LocalRotation) * (inParent - m_LocalPosition);
			return new Vector3(Divide(unrotated.x, m_LocalScale.x), Divide(unrotated.y, m_LocalScale.y), Divide(unrotated.z, m_LocalScale.z));
		}

		static float Divide(float value, float scale)
		{
			return scale == 0f ? 0f : value / scale;
		}

		public void Rotate(Vector3 eulers)
		{
			m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers);
		}

		public void SetParent(Transform newParent)
		{
			SetParent(newParent, true);
		}

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == m_Parent)
			{
				return;
			}

			// Unlike Unity, this stub does not check whether the new parent is this transform or
			// one of its descendants, so that case makes a loop in the hierarchy.
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			Vector3 worldScale = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;

			if (m_Parent != null)
			{
				m_Parent.m_Children.Remove(this);
			}
			m_Parent = newParent;
			if (newParent != null)
			{
				newParent.m_Children.Add(this);
				if (newParent.gameObject.m_Scene != gameObject.m_Scene)
				{
					gameObject.MoveToScene(newParent.gameObject.m_Scene);
				}
			}

			if (worldPositionStays)
			{
				position = worldPosition;
				rotation = worldRotation;
				Vector3 parentScale = newParent == null ? Vector3.one : newParent.lossyScale;
				m_LocalScale = new Vector3(Divide(worldScale.x, parentScale.x), Divide(worldScale.y, parentScale.y), Divide(worldScale.z, parentScale.z));
			}

			Engine.ActiveChanged(gameObject, wasActive);
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type m_Type;

		public RequireComponent(Type requiredComponent)
		{
			m_Type = requiredComponent;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class PropertyAttribute : Attribute
	{
	}

	public sealed class HeaderAttribute : PropertyAttribute
	{
		public readonly string header;

		public HeaderAttribute(string header)
		{
			this.header = header;
		}
	}

	public sealed class RangeAttribute : PropertyAttribute
	{
		public readonly float min;
		public readonly float max;

		public RangeAttribute(float min, float max)
		{
			this.min = min;
			this.max = max;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}
}
