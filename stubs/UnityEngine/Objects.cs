// Stand-in for the Unity engine: objects, game objects, components and transforms, with the engine's life cycle.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Every game object and component is listed with Engine, carries a destroyed flag and an
	/// active state, and calls into Engine to awake components when an object becomes active in the
	/// scene outside a prefab.
	/// </summary>
	public class Object
	{
		internal bool m_destroyed;
		private string m_name = string.Empty;

		public virtual string name { get { return m_name; } set { m_name = value; } }

		// As in the engine, a destroyed object compares equal to null.
		internal static bool isAlive(Object o) { return (object)o != null && !o.m_destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool aAlive = isAlive(a), bAlive = isAlive(b);
			if (!aAlive || !bAlive)
			{
				return !aAlive && !bAlive;
			}
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		/// <summary>
		/// Unlike the engine, where Equals follows the same rule as ==, a destroyed object is not
		/// Equal to null here.
		/// </summary>
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		/// <summary>
		/// The engine adds the type name after the object's name; here only the name is given.
		/// </summary>
		public override string ToString() { return name; }

		public static Object Instantiate(Object original) { return Engine.instantiate(original); }
		public static void Destroy(Object obj) { Engine.destroy(obj); }
	}

	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_isPrefab;
		private string m_tag = "Untagged";
		private Transform m_transform;

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool isPrefab)
		{
			this.name = name;
			m_isPrefab = isPrefab;
			m_transform = new Transform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			Engine.ms_gameObjects.Add(this);
		}

		public Transform transform { get { return m_transform; } }
		public string tag { get { return m_tag; } set { m_tag = value; } }

		// Host side: the object's layer; raycasts do not see the "Ignore Raycast" layer (2), as in the engine.
		public int layer;
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		// Part of a prefab (an asset outside the scene): never awoken, updated, found or simulated.
		internal bool isPrefabPart
		{
			get { Transform t = m_transform; while (t.m_parent != null) t = t.m_parent; return t.m_gameObject.m_isPrefab; }
		}

		// Host side readers of the active state.
		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get { return m_activeSelf && (m_transform.m_parent == null || m_transform.m_parent.m_gameObject.activeInHierarchy); }
		}

		// Active in the running scene.
		internal bool isLive { get { return !m_destroyed && activeInHierarchy && !isPrefabPart; } }

		public T AddComponent<T>() where T : Component
		{
			return (T)addComponent(typeof(T), true);
		}

		internal Component addComponent(Type type, bool awake)
		{
			Component component = (Component)Activator.CreateInstance(type, true);
			component.m_gameObject = this;
			if (awake)
			{
				Engine.fillSerializedFields(component, type, 0);
			}
			m_components.Add(component);
			Engine.ms_components.Add(component);
			if (awake && activeInHierarchy && !isPrefabPart)
			{
				Engine.awake(component);
			}
			return component;
		}

		public T GetComponent<T>()
		{
			foreach (Component component in m_components)
			{
				if (component is T && !component.m_destroyed)
				{
					return (T)(object)component;
				}
			}
			return default(T);
		}

		internal Component getComponent(string typeName)
		{
			foreach (Component component in m_components)
			{
				if (component.GetType().Name == typeName && !component.m_destroyed)
				{
					return component;
				}
			}
			return null;
		}

		public T GetComponentInChildren<T>()
		{
			T[] found = GetComponentsInChildren<T>();
			return found.Length > 0 ? found[0] : default(T);
		}

		// This object and its active children, depth first.
		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			collect(found);
			return found.ToArray();
		}

		private void collect<T>(List<T> found)
		{
			foreach (Component component in m_components)
			{
				if (component is T && !component.m_destroyed)
				{
					found.Add((T)(object)component);
				}
			}
			foreach (Transform child in m_transform.m_children)
			{
				if (child.m_gameObject.m_activeSelf)
				{
					child.m_gameObject.collect(found);
				}
			}
		}

		public void SetActive(bool value)
		{
			bool wasActive = activeInHierarchy;
			m_activeSelf = value;
			if (!wasActive && activeInHierarchy && !isPrefabPart)
			{
				Engine.awakeHierarchy(this);
			}
		}

		public static GameObject Find(string name)
		{
			// A name containing slashes is matched whole here, where the engine walks it as a path
			// through the hierarchy.
			foreach (GameObject gameObject in Engine.ms_gameObjects)
			{
				if (gameObject.name == name && gameObject.isLive)
				{
					return gameObject;
				}
			}
			return null;
		}
	}

	public class Component : Object
	{
		internal GameObject m_gameObject;
		internal bool m_awoken;
		internal bool m_started;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject.transform; } }
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }
		public Collider collider { get { return m_gameObject.collider; } }
		public Renderer renderer { get { return m_gameObject.renderer; } }
		public Rigidbody rigidbody { get { return m_gameObject.rigidbody; } }

		public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }

		public bool CompareTag(string tag) { return m_gameObject.tag == tag; }

		public Component GetComponent(string type) { return m_gameObject.getComponent(type); }
		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field here: setting it calls no OnEnable or OnDisable, as the engine's enabled
		/// property does.
		/// </summary>
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.startCoroutine(this, routine); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute
	{
		public HideInInspector() { }
	}

	// No rotation is used: the world position is the parent's position plus the parent's scale times the local position.
	public sealed class Transform : Component
	{
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();
		private Vector3 m_localPosition = Vector3.zero;
		private Vector3 m_localScale = Vector3.one;

		internal Transform() { }

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
		public int childCount { get { return m_children.Count; } }
		public Transform GetChild(int index) { return m_children[index]; }

		internal Vector3 lossyScale
		{
			get
			{
				Vector3 scale = m_localScale;
				if (m_parent != null)
				{
					scale.Scale(m_parent.lossyScale);
				}
				return scale;
			}
		}

		public Vector3 position
		{
			get
			{
				if (m_parent == null)
				{
					return m_localPosition;
				}
				Vector3 local = m_localPosition;
				local.Scale(m_parent.lossyScale);
				return m_parent.position + local;
			}
			set
			{
				m_localPosition = m_parent == null ? value : divide(value - m_parent.position, m_parent.lossyScale);
			}
		}

		// Setting the parent keeps the world position and scale, as in the engine.
		public Transform parent
		{
			get { return m_parent; }
			set
			{
				Vector3 worldPosition = position;
				Vector3 worldScale = lossyScale;
				bool wasActive = m_gameObject.activeInHierarchy;
				if (m_parent != null)
				{
					m_parent.m_children.Remove(this);
				}
				m_parent = value;
				if (m_parent != null)
				{
					m_parent.m_children.Add(this);
				}
				m_localScale = m_parent == null ? worldScale : divide(worldScale, m_parent.lossyScale);
				position = worldPosition;
				if (!wasActive && m_gameObject.activeInHierarchy && !m_gameObject.isPrefabPart)
				{
					Engine.awakeHierarchy(m_gameObject);
				}
			}
		}

		private static Vector3 divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x != 0f ? a.x / b.x : 0f, b.y != 0f ? a.y / b.y : 0f, b.z != 0f ? a.z / b.z : 0f);
		}
	}
}
