// Stand-in for the Unity engine (UnityEngine): objects, instantiation and destruction, as Unity has them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextInstanceId;

		readonly int m_InstanceId = ++s_NextInstanceId;
		string m_Name;
		internal bool m_Destroyed;

		public virtual string name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		public int GetInstanceID()
		{
			return m_InstanceId;
		}

		public override string ToString()
		{
			return string.Format("{0} ({1})", name, GetType().FullName);
		}

		public override bool Equals(object other)
		{
			Object otherObject = other as Object;
			if (otherObject is null && other != null)
			{
				return false;
			}
			return this == otherObject;
		}

		public override int GetHashCode()
		{
			return m_InstanceId;
		}

		static bool IsAlive(Object o)
		{
			return !(o is null) && !o.m_Destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			if (!IsAlive(a) || !IsAlive(b))
			{
				return !IsAlive(a) && !IsAlive(b);
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return IsAlive(o);
		}

		// Instantiation

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static Object Instantiate(Object original)
		{
			if (!IsAlive(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}

			Component component = original as Component;
			GameObject gameObject = component != null ? component.gameObject : original as GameObject;
			if (gameObject == null)
			{
				var map = new Dictionary<Object, Object>();
				Object copy = (Object)Serialization.CreateInstance(original.GetType());
				map[original] = copy;
				Serialization.CopyFields(original, copy, map);
				copy.name = original.name + "(Clone)";
				return copy;
			}

			GameObject clone = gameObject.CloneHierarchy();
			clone.name = gameObject.name + "(Clone)";
			Engine.Activate(clone);
			if (component != null)
			{
				int index = gameObject.m_Components.IndexOf(component);
				return clone.m_Components[index];
			}
			return clone;
		}

		// Destruction

		public static void Destroy(Object obj)
		{
			if (IsAlive(obj))
			{
				Engine.QueueDestroy(obj);
			}
		}

		internal virtual void DestroyNow()
		{
			m_Destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			Component component = target as Component;
			GameObject gameObject = component != null ? component.gameObject : target as GameObject;
			if (gameObject != null)
			{
				// For an object that is not a root, this stub moves its whole root hierarchy.
				// Unity only logs a warning that DontDestroyOnLoad works for root objects, and
				// moves nothing.
				gameObject.transform.root.gameObject.MoveToScene(Engine.s_DontDestroyOnLoadScene);
			}
		}

		// Finding

		public static T FindObjectOfType<T>() where T : Object
		{
			return FindObjectsOfType<T>().FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var found = new List<T>();
			foreach (GameObject gameObject in Engine.LoadedGameObjects())
			{
				if (gameObject.activeInHierarchy)
				{
					found.AddRange(gameObject.m_Components.OfType<T>());
					if (gameObject is T t)
					{
						found.Add(t);
					}
				}
			}
			return found.ToArray();
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			// Unlike Unity, which calls the new instance's Awake and OnEnable, this stub calls
			// neither.
			T instance = (T)Serialization.CreateInstance(typeof(T));
			instance.name = string.Empty;
			Serialization.FillDefaults(instance);
			return instance;
		}
	}

	// What Unity serializes, and so what Instantiate copies.
	static class Serialization
	{
		const int kMaximumDepth = 10;

		public static object CreateInstance(Type type)
		{
			ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return constructor != null ? constructor.Invoke(null) : FormatterServices.GetUninitializedObject(type);
		}

		public static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				// The stand-in's own components mark what they keep; the project's follow Unity's rules.
				bool isEngineType = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool marked = (field.IsPublic && !isEngineType) || field.IsDefined(typeof(SerializeField), true);
					if (marked && !field.IsInitOnly && !field.IsNotSerialized && IsSerializable(field.FieldType))
					{
						yield return field;
					}
				}
			}
		}

		static bool IsSerializable(Type type)
		{
			if (type.IsArray)
			{
				return type.GetArrayRank() == 1 && IsSerializableElement(type.GetElementType());
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				return IsSerializableElement(type.GetGenericArguments()[0]);
			}
			return IsSerializableElement(type);
		}

		static bool IsSerializableElement(Type type)
		{
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
				|| type == typeof(AnimationCurve) || typeof(Events.UnityEventBase).IsAssignableFrom(type) || IsSerializableValue(type);
		}

		static bool IsSerializableValue(Type type)
		{
			if (type.IsGenericType || type.IsAbstract || type.IsInterface || typeof(Delegate).IsAssignableFrom(type))
			{
				return false;
			}
			return type.IsDefined(typeof(SerializableAttribute), false) || (type.IsValueType && type.Assembly == typeof(Object).Assembly);
		}

		// As Unity's serializer leaves them: no serialized class value or array is null.
		public static void FillDefaults(object target)
		{
			CopyFields(target, target, new Dictionary<Object, Object>());
		}

		public static void CopyFields(object source, object target, Dictionary<Object, Object> map, int depth = 0)
		{
			foreach (FieldInfo field in SerializedFields(source.GetType()))
			{
				field.SetValue(target, CopyValue(field.GetValue(source), field.FieldType, map, depth));
			}
		}

		static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
		{
			if (typeof(Object).IsAssignableFrom(type))
			{
				Object reference = value as Object;
				Object mapped;
				return reference != null && map.TryGetValue(reference, out mapped) ? mapped : value;
			}
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || depth > kMaximumDepth)
			{
				return value;
			}
			if (type.IsArray)
			{
				Type elementType = type.GetElementType();
				Array array = value as Array ?? Array.CreateInstance(elementType, 0);
				Array copy = Array.CreateInstance(elementType, array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CopyValue(array.GetValue(i), elementType, map, depth + 1), i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type elementType = type.GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(type);
				if (value != null)
				{
					foreach (object element in (IList)value)
					{
						copy.Add(CopyValue(element, elementType, map, depth + 1));
					}
				}
				return copy;
			}
			if (typeof(Events.UnityEventBase).IsAssignableFrom(type))
			{
				return value == null ? null : ((Events.UnityEventBase)value).CopyPersistent(map);
			}
			if (type == typeof(AnimationCurve))
			{
				return value == null ? new AnimationCurve() : new AnimationCurve(((AnimationCurve)value).keys);
			}
			if (value == null)
			{
				value = CreateInstance(type);
			}
			object target = type.IsValueType ? value : CreateInstance(type);
			CopyFields(value, target, map, depth + 1);
			return target;
		}
	}
}
