// Stand-in for the Unity engine (UnityEngine): cameras, renderers, materials, sprites and colliders. Nothing is drawn:
// renderers keep the values set on them, and the orthographic camera converts between screen, viewport and world.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		[SerializeField] float m_OrthographicSize = 5f;

		public static Camera main
		{
			// This stub returns the first enabled camera found, whatever its tag. Unity returns
			// the first enabled camera tagged "MainCamera", or null if there is none.
			get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled); }
		}

		public float orthographicSize
		{
			get { return m_OrthographicSize; }
			set { m_OrthographicSize = value; }
		}

		public int pixelWidth
		{
			get { return Screen.width; }
		}

		public int pixelHeight
		{
			get { return Screen.height; }
		}

		public float aspect
		{
			get { return pixelWidth / (float)pixelHeight; }
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			return new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfHeight = m_OrthographicSize;
			float halfWidth = halfHeight * aspect;
			Vector3 local = new Vector3((position.x * 2f - 1f) * halfWidth, (position.y * 2f - 1f) * halfHeight, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}
	}

	public class Sprite : Object
	{
	}

	public enum MaterialPropertyType
	{
		Float
	}

	public class Material : Object
	{
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

		public Color color { get; set; } = Color.white;

		public float GetFloat(string propertyName)
		{
			float value;
			return m_Floats.TryGetValue(propertyName, out value) ? value : 0f;
		}

		public void SetFloat(string propertyName, float value)
		{
			m_Floats[propertyName] = value;
		}

		// The floats set on the material (a shader would name its properties).
		public string[] GetPropertyNames(MaterialPropertyType type)
		{
			return m_Floats.Keys.ToArray();
		}
	}

	public sealed class MaterialPropertyBlock
	{
		readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();

		public Vector4 GetVector(string name)
		{
			Vector4 value;
			return m_Vectors.TryGetValue(name, out value) ? value : default(Vector4);
		}

		public void SetColor(string name, Color value)
		{
			m_Vectors[name] = value;
		}

		internal void CopyFrom(MaterialPropertyBlock other)
		{
			m_Vectors.Clear();
			foreach (KeyValuePair<string, Vector4> pair in other.m_Vectors)
			{
				m_Vectors[pair.Key] = pair.Value;
			}
		}
	}

	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material m_Material;
		readonly MaterialPropertyBlock m_PropertyBlock = new MaterialPropertyBlock();

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public Material sharedMaterial
		{
			get { return m_Material; }
			set { m_Material = value; }
		}

		public void GetPropertyBlock(MaterialPropertyBlock properties)
		{
			properties.CopyFrom(m_PropertyBlock);
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			m_PropertyBlock.CopyFrom(properties);
		}

	}

	public sealed class MeshRenderer : Renderer
	{
	}

	public sealed class SpriteRenderer : Renderer
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] Color m_Color = Color.white;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

	}

	public sealed class TrailRenderer : Renderer
	{
		[SerializeField] float m_Time = 5f;
		[SerializeField] float m_WidthMultiplier = 1f;
		[SerializeField] Color m_StartColor = Color.white;

		public float time
		{
			get { return m_Time; }
			set { m_Time = value; }
		}

		public float widthMultiplier
		{
			get { return m_WidthMultiplier; }
			set { m_WidthMultiplier = value; }
		}

		public Color startColor
		{
			get { return m_StartColor; }
			set { m_StartColor = value; }
		}

		/// <summary>
		/// The body is empty because this stub keeps no trail points; Unity's Clear removes all the
		/// points of the trail.
		/// </summary>
		public void Clear()
		{
		}

	}

	public sealed class LineRenderer : Renderer
	{
		[SerializeField] Vector3[] m_Positions = new Vector3[0];
		[SerializeField] Color m_StartColor = Color.white;
		[SerializeField] Color m_EndColor = Color.white;
		[SerializeField] bool m_UseWorldSpace = true;

		public int positionCount
		{
			get { return m_Positions.Length; }
			set { System.Array.Resize(ref m_Positions, value); }
		}

		public void SetPositions(Vector3[] positions)
		{
			System.Array.Copy(positions, m_Positions, Mathf.Min(positions.Length, m_Positions.Length));
		}

		public Color startColor
		{
			get { return m_StartColor; }
			set { m_StartColor = value; }
		}

		public Color endColor
		{
			get { return m_EndColor; }
			set { m_EndColor = value; }
		}

		public bool useWorldSpace
		{
			get { return m_UseWorldSpace; }
			set { m_UseWorldSpace = value; }
		}

	}

	// Counts the particles emitted; none are simulated.
	public sealed class ParticleSystem : Component
	{
		public int particleCount { get; private set; }

		public void Emit(int count)
		{
			particleCount += count;
		}
	}

	public class Collider : Component
	{
	}

	public sealed class BoxCollider : Collider
	{
		[SerializeField] Vector3 m_Size = Vector3.one;
		[SerializeField] Vector3 m_Center = Vector3.zero;

		public Vector3 size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}
	}
}
