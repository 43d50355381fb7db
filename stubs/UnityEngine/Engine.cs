// Stand-in for the Unity engine: the frame loop, life cycle, cloning, destruction and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		/// <summary>
		/// This is also the fixed step, so FixedUpdate runs every 1/60 s, unlike Unity, whose
		/// default fixed timestep is 0.02 s.
		/// </summary>
		internal const float ms_frameDuration = 1f / 60f;

		internal static List<GameObject> ms_gameObjects = new List<GameObject>();
		internal static List<Component> ms_components = new List<Component>();
		internal static bool ms_quit;
		internal static int ms_frameCount;
		private static List<Object> ms_toDestroy = new List<Object>();
		private static List<CoroutineState> ms_coroutines = new List<CoroutineState>();
		private static float ms_fixedTimeAccumulator;
		private static Dictionary<string, MethodInfo> ms_methods = new Dictionary<string, MethodInfo>();

		private class CoroutineState
		{
			public MonoBehaviour m_owner;
			public IEnumerator m_routine;
			public Coroutine m_handle;
			public object m_waitingFor;
			public float m_resumeTime;
		}

		// ----- messages -----

		// Finds the method the engine would call: the most derived declaration, public or not.
		private static MethodInfo findMethod(Type type, string message)
		{
			string key = type.FullName + "." + message;
			MethodInfo method;
			if (!ms_methods.TryGetValue(key, out method))
			{
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && method == null; t = t.BaseType)
				{
					foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (candidate.Name == message && candidate.GetParameters().Length <= 2)
						{
							method = candidate;
							break;
						}
					}
				}
				ms_methods[key] = method;
			}
			return method;
		}

		internal static bool hasMessage(Component component, string message)
		{
			return component is MonoBehaviour && findMethod(component.GetType(), message) != null;
		}

		internal static void send(Component component, string message, params object[] args)
		{
			if (!(component is MonoBehaviour))
			{
				return;
			}
			MethodInfo method = findMethod(component.GetType(), message);
			if (method == null)
			{
				return;
			}
			int count = method.GetParameters().Length;
			object[] parameters = new object[count];
			Array.Copy(args, parameters, Math.Min(count, args.Length));
			try
			{
				method.Invoke(component, parameters);
			}
			catch (TargetInvocationException e)
			{
				Debug.logException(e.InnerException ?? e);
			}
		}

		// Sends a message to every script of a game object.
		internal static void sendToObject(GameObject gameObject, string message, params object[] args)
		{
			foreach (Component component in gameObject.m_components.ToArray())
			{
				if (!component.m_destroyed && (!(component is Behaviour) || ((Behaviour)component).enabled || message.StartsWith("OnTrigger") || message.StartsWith("OnCollision") || message.StartsWith("OnController")))
				{
					send(component, message, args);
				}
			}
		}

		// ----- life cycle -----

		internal static void awake(Component component)
		{
			if (!component.m_awoken && !component.m_destroyed)
			{
				component.m_awoken = true;
				send(component, "Awake");
			}
		}

		internal static void awakeHierarchy(GameObject gameObject)
		{
			if (!gameObject.m_activeSelf)
			{
				return;
			}
			foreach (Component component in gameObject.m_components.ToArray())
			{
				awake(component);
			}
			foreach (Transform child in gameObject.transform.m_children.ToArray())
			{
				awakeHierarchy(child.m_gameObject);
			}
		}

		private static bool isRunning(Component component)
		{
			Behaviour behaviour = component as Behaviour;
			return component is MonoBehaviour && component.m_awoken && !component.m_destroyed && behaviour.enabled && component.m_gameObject.isLive;
		}

		private static void startPhase()
		{
			bool started = true;
			while (started)
			{
				started = false;
				foreach (Component component in ms_components.ToArray())
				{
					if (!component.m_started && isRunning(component))
					{
						component.m_started = true;
						started = true;
						send(component, "Start");
					}
				}
			}
		}

		// OnRenderImage goes only to the scripts of an object that holds a camera.
		private static void callAll(string message, params object[] args)
		{
			foreach (Component component in ms_components.ToArray())
			{
				if (component.m_started && isRunning(component) && (message != "OnRenderImage" || component.m_gameObject.GetComponent<Camera>() != null))
				{
					if (message == "OnGUI")
					{
						GUI.changed = false;
					}
					send(component, message, args);
				}
			}
		}

		// One frame with a fixed step.
		internal static void frame()
		{
			if (ms_quit)
			{
				return;
			}
			ms_frameCount++;
			Input.beginFrame();
			Time.advance(ms_frameDuration);
			Application.runPendingLoads();
			startPhase();

			ms_fixedTimeAccumulator += ms_frameDuration * Time.timeScale;
			while (ms_fixedTimeAccumulator >= ms_frameDuration - 1e-6f && !ms_quit)
			{
				ms_fixedTimeAccumulator -= ms_frameDuration;
				Time.ms_deltaTime = ms_frameDuration;
				callAll("FixedUpdate");
				Physics.step(ms_frameDuration);
				Time.ms_deltaTime = ms_frameDuration * Time.timeScale;
				startPhase();
			}

			callAll("Update");
			runCoroutines();
			callAll("LateUpdate");
			// The engine renders here: the source is a screen-sized texture, the destination the screen (null).
			callAll("OnRenderImage", new RenderTexture(Screen.width, Screen.height, 24), null);
			Event.beginGUI();
			// OnGUI is called once a frame with one event, unlike Unity, which calls it for at
			// least a layout and a repaint event each frame and again for input events.
			callAll("OnGUI");
			GUI.endFrame();
			// Destroyed objects are removed only here, after OnGUI, unlike Unity, which removes
			// them after the Update loop and before rendering. Until then they still get
			// LateUpdate and OnRenderImage.
			processDestroys();
			Application.endFrame();
			AudioSource.tick(ms_frameDuration);
			Input.endFrame();
		}

		// ----- destruction -----

		internal static void destroy(Object obj)
		{
			if (Object.isAlive(obj) && !ms_toDestroy.Contains(obj))
			{
				ms_toDestroy.Add(obj);
			}
		}

		internal static void processDestroys()
		{
			while (ms_toDestroy.Count > 0)
			{
				Object obj = ms_toDestroy[0];
				ms_toDestroy.RemoveAt(0);
				if (obj.m_destroyed)
				{
					continue;
				}
				GameObject gameObject = obj as GameObject;
				Component component = obj as Component;
				if (gameObject != null)
				{
					List<GameObject> hierarchy = new List<GameObject>();
					collectHierarchy(gameObject, hierarchy);
					foreach (GameObject member in hierarchy)
					{
						foreach (Component c in member.m_components.ToArray())
						{
							if (c.m_awoken)
							{
								send(c, "OnDestroy");
							}
						}
					}
					if (gameObject.transform.m_parent != null)
					{
						gameObject.transform.m_parent.m_children.Remove(gameObject.transform);
						gameObject.transform.m_parent = null;
					}
					foreach (GameObject member in hierarchy)
					{
						member.m_destroyed = true;
						foreach (Component c in member.m_components)
						{
							c.m_destroyed = true;
							ms_components.Remove(c);
						}
						ms_gameObjects.Remove(member);
					}
				}
				else if (component != null && !(component is Transform))
				{
					if (component.m_awoken)
					{
						send(component, "OnDestroy");
					}
					component.m_destroyed = true;
					component.m_gameObject.m_components.Remove(component);
					ms_components.Remove(component);
				}
				else
				{
					obj.m_destroyed = true;
				}
			}
		}

		private static void collectHierarchy(GameObject gameObject, List<GameObject> hierarchy)
		{
			hierarchy.Add(gameObject);
			foreach (Transform child in gameObject.transform.m_children)
			{
				collectHierarchy(child.m_gameObject, hierarchy);
			}
		}

		// Destroys every object at once (the host's reset between runs).
		internal static void destroyAll()
		{
			foreach (GameObject gameObject in ms_gameObjects.ToArray())
			{
				if (gameObject.transform.m_parent == null)
				{
					destroy(gameObject);
				}
			}
			processDestroys();
			ms_gameObjects.Clear();
			ms_components.Clear();
			ms_coroutines.Clear();
			ms_fixedTimeAccumulator = 0f;
			ms_quit = false;
		}

		// ----- cloning -----

		internal static Object instantiate(Object original)
		{
			Component originalComponent = original as Component;
			GameObject originalObject = originalComponent != null ? originalComponent.m_gameObject : original as GameObject;
			if (originalObject == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			Dictionary<object, object> clones = new Dictionary<object, object>();
			GameObject clone = cloneHierarchy(originalObject, clones);
			clone.name = originalObject.name + "(Clone)";
			clone.transform.localPosition = originalObject.transform.position;
			clone.transform.localScale = originalObject.transform.lossyScale;
			foreach (KeyValuePair<object, object> pair in clones)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					copyFields(pair.Key, pair.Value, pair.Key.GetType(), clones, 0);
				}
			}
			if (clone.activeInHierarchy)
			{
				awakeHierarchy(clone);
			}
			return originalComponent != null ? (Object)clones[originalComponent] : clone;
		}

		private static GameObject cloneHierarchy(GameObject original, Dictionary<object, object> clones)
		{
			GameObject clone = new GameObject(original.name, false);
			clone.m_activeSelf = original.m_activeSelf;
			clone.tag = original.tag;
			clone.layer = original.layer;
			clone.transform.localPosition = original.transform.localPosition;
			clone.transform.localScale = original.transform.localScale;
			clones[original] = clone;
			clones[original.transform] = clone.transform;
			foreach (Component component in original.m_components)
			{
				if (!(component is Transform) && !component.m_destroyed)
				{
					clones[component] = clone.addComponent(component.GetType(), false);
				}
			}
			foreach (Transform child in original.transform.m_children)
			{
				GameObject childClone = cloneHierarchy(child.m_gameObject, clones);
				childClone.transform.m_parent = clone.transform;
				clone.transform.m_children.Add(childClone.transform);
			}
			return clone;
		}

		// Copies the fields the scene would hold: values, strings, engine objects (pointed at their clones),
		// arrays, lists and serializable classes (copied deeply). Other containers keep the clone's own.
		private static void copyFields(object source, object target, Type type, Dictionary<object, object> clones, int depth)
		{
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				// Private fields are copied too, unlike Unity, which leaves fields it does not
				// serialize at their defaults on the clone.
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value;
					if (copyValue(field.GetValue(source), field.FieldType, clones, depth, out value))
					{
						field.SetValue(target, value);
					}
				}
			}
		}

		private static bool copyValue(object value, Type type, Dictionary<object, object> clones, int depth, out object copy)
		{
			copy = value;
			if (value == null || type.IsValueType || value is string)
			{
				return true;
			}
			if (value is Object)
			{
				object clone;
				if (clones.TryGetValue(value, out clone))
				{
					copy = clone;
				}
				return true;
			}
			if (depth > 8)
			{
				return false;
			}
			Type valueType = value.GetType();
			if (valueType.IsArray)
			{
				Array source = (Array)value;
				Array array = Array.CreateInstance(valueType.GetElementType(), source.Length);
				for (int i = 0; i < source.Length; i++)
				{
					object element;
					copyValue(source.GetValue(i), valueType.GetElementType(), clones, depth + 1, out element);
					array.SetValue(element, i);
				}
				copy = array;
				return true;
			}
			if (valueType.IsGenericType && valueType.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(valueType);
				Type elementType = valueType.GetGenericArguments()[0];
				foreach (object item in (IList)value)
				{
					object element;
					copyValue(item, elementType, clones, depth + 1, out element);
					list.Add(element);
				}
				copy = list;
				return true;
			}
			if (isSerializableClass(valueType))
			{
				copy = Activator.CreateInstance(valueType, true);
				copyFields(value, copy, valueType, clones, depth + 1);
				return true;
			}
			return false;
		}

		// A script in a scene comes from the engine's serializer, which never leaves its public lists, arrays,
		// strings and serializable classes null: fill the ones the constructor left null.
		internal static void fillSerializedFields(object target, Type type, int depth)
		{
			if (depth > 8)
			{
				return;
			}
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				// Only public fields are filled, so a private field marked SerializeField stays
				// null here, unlike in Unity.
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					Type fieldType = field.FieldType;
					object value = field.GetValue(target);
					if (value == null)
					{
						if (fieldType == typeof(string))
							value = string.Empty;
						else if (fieldType.IsArray)
							value = Array.CreateInstance(fieldType.GetElementType(), 0);
						else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>))
							value = Activator.CreateInstance(fieldType);
						else if (isSerializableClass(fieldType))
							value = Activator.CreateInstance(fieldType, true);
						field.SetValue(target, value);
					}
					if (value != null && isSerializableClass(fieldType))
					{
						fillSerializedFields(value, fieldType, depth + 1);
					}
				}
			}
		}

		private static bool isSerializableClass(Type type)
		{
			// Only classes outside any namespace count here, unlike Unity, which serializes
			// Serializable classes from any namespace.
			return type.IsClass && type.IsSerializable && type.Namespace == null && !typeof(Delegate).IsAssignableFrom(type)
				&& type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
		}

		// ----- coroutines -----

		internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			CoroutineState state = new CoroutineState();
			state.m_owner = owner;
			state.m_routine = routine;
			state.m_handle = new Coroutine();
			if (step(state))
			{
				ms_coroutines.Add(state);
			}
			return state.m_handle;
		}

		// Runs the routine up to its next yield; false once it has ended.
		private static bool step(CoroutineState state)
		{
			bool more;
			try
			{
				more = state.m_routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.logException(e);
				more = false;
			}
			if (!more)
			{
				state.m_handle.m_done = true;
				return false;
			}
			state.m_waitingFor = state.m_routine.Current;
			WaitForSeconds wait = state.m_waitingFor as WaitForSeconds;
			if (wait != null)
			{
				state.m_resumeTime = Time.time + wait.m_seconds;
			}
			return true;
		}

		private static void runCoroutines()
		{
			foreach (CoroutineState state in ms_coroutines.ToArray())
			{
				if (!Object.isAlive(state.m_owner) || !state.m_owner.m_gameObject.isLive)
				{
					ms_coroutines.Remove(state);
					continue;
				}
				object waiting = state.m_waitingFor;
				bool ready = true;
				if (waiting is WaitForSeconds)
				{
					ready = Time.time >= state.m_resumeTime;
				}
				else if (waiting is WWW)
				{
					ready = ((WWW)waiting).isDone;
				}
				else if (waiting is Coroutine)
				{
					ready = ((Coroutine)waiting).m_done;
				}
				else if (waiting is AsyncOperation)
				{
					ready = ((AsyncOperation)waiting).isDone;
				}
				// Any other yielded value, null included, resumes the routine on the next frame
				// after Update, unlike Unity, which holds WaitForFixedUpdate and WaitForEndOfFrame
				// until their own points in the frame.
				if (ready && !step(state))
				{
					ms_coroutines.Remove(state);
				}
			}
		}
	}

	public class Coroutine
	{
		internal bool m_done;

		internal Coroutine() { }
	}

	public class WaitForSeconds
	{
		internal float m_seconds;

		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}
}
