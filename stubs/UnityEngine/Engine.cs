// Stand-in for the Unity player loop: scenes, messages, coroutines and a box-collider physics step.
// The host program registers the scenes and runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static readonly Dictionary<string, MethodInfo> messageCache = new Dictionary<string, MethodInfo>();
		static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Action> nextFrameCalls = new List<Action>();
		static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
		static bool loading;
		static int sceneToLoad = -1;
		static bool notStartedScene;
		internal static Scene activeScene;

		/// <summary>Exceptions thrown by the scripts' messages, logged and kept as Unity does.</summary>
		public static readonly List<Exception> exceptions = new List<Exception>();

		public static IEnumerable<GameObject> Objects { get { return objects.Where(go => !go.destroyed); } }

		public static void AddScene(string name, Action build)
		{
			scenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		/// <summary>Destroys every object, the persistent ones too, and forgets the scenes.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToList()) Remove(go);
			objects.Clear();
			behaviours.Clear();
			scenes.Clear();
			nextFrameCalls.Clear();
			contacts.Clear();
			exceptions.Clear();
			sceneToLoad = -1;
			notStartedScene = false;
			Time.Reset();
			Input.Reset();
			Heyzap.HeyzapAds.Reset();
			Social.Reset();
			Analytics.Analytics.events.Clear();
			LocalNotification.scheduled.Clear();
		}

		internal static int SceneIndex(string name)
		{
			int index = scenes.FindIndex(s => s.Key == name);
			if (index < 0) throw new ArgumentException("Scene '" + name + "' couldn't be loaded: it is not in the build settings.");
			return index;
		}

		internal static void RequestLoad(int index)
		{
			sceneToLoad = index;
		}

		/// <summary>
		/// Called by the host after each command: pending destroys and scene load, as at a frame's
		/// end. True when a scene was loaded, here or at the last frame's end, and no frame has run since.
		/// </summary>
		public static bool Flush()
		{
			do
			{
				foreach (GameObject go in objects.Where(o => o.pendingDestroy).ToList()) Remove(go);
				if (sceneToLoad >= 0) Load(sceneToLoad);
			} while (sceneToLoad >= 0 || objects.Any(o => o.pendingDestroy));
			return notStartedScene;
		}

		static void Load(int index)
		{
			sceneToLoad = -1;
			notStartedScene = true;
			foreach (GameObject go in objects.Where(o => !o.persistent && o.transform.parent == null).ToList()) Remove(go);
			activeScene = new Scene { name = scenes[index].Key, buildIndex = index };
			int firstNew = behaviours.Count;
			loading = true;
			try { scenes[index].Value(); }
			finally { loading = false; }
			foreach (MonoBehaviour behaviour in behaviours.Skip(firstNew).ToList())
				if (behaviour.gameObject.activeInHierarchy) Enable(behaviour);
			foreach (MonoBehaviour behaviour in Live().ToList())
				Send(behaviour, "OnLevelWasLoaded", index);
		}

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		/// <summary>Holds an object and its children apart from the scene: a prefab gets no messages.</summary>
		public static GameObject MakePrefab(GameObject go)
		{
			go.prefab = true;
			objects.Remove(go);
			foreach (Component component in go.components)
				if (component is MonoBehaviour behaviour) behaviours.Remove(behaviour);
			foreach (Transform child in go.transform.children) MakePrefab(child.gameObject);
			return go;
		}

		/// <summary>Runs an action at the start of the next frame.</summary>
		public static void NextFrame(Action action)
		{
			nextFrameCalls.Add(action);
		}

		public static void Frames(int count)
		{
			for (int i = 0; i < count; i++) Frame();
		}

		public static void Frame()
		{
			notStartedScene = false;
			Time.Advance();
			List<Action> calls = nextFrameCalls.ToList();
			nextFrameCalls.Clear();
			foreach (Action call in calls) Guard(call);

			List<MonoBehaviour> notStarted;
			while ((notStarted = Live().Where(b => !b.started).ToList()).Count > 0)
				foreach (MonoBehaviour behaviour in notStarted)
				{
					behaviour.started = true;
					Send(behaviour, "Start");
				}

			// FixedUpdate runs exactly once a frame here, where Unity calls it on a fixed
			// timestep, zero or several times in a frame.
			SendAll("FixedUpdate");
			PhysicsStep();
			SendAll("Update");
			foreach (MonoBehaviour behaviour in Live().ToList())
				foreach (Coroutine coroutine in behaviour.coroutines.ToList())
					if (behaviour.coroutines.Contains(coroutine) && Ready(coroutine) && !Step(coroutine))
						behaviour.coroutines.Remove(coroutine);
			SendAll("LateUpdate");
			Input.EndFrame();
			Flush();
		}

		static bool IsLive(MonoBehaviour behaviour)
		{
			return !behaviour.destroyed && !behaviour.gameObject.pendingDestroy && behaviour.enabled
				&& behaviour.awoken && behaviour.gameObject.activeInHierarchy;
		}

		static IEnumerable<MonoBehaviour> Live()
		{
			return behaviours.Where(IsLive);
		}

		static void SendAll(string message)
		{
			foreach (MonoBehaviour behaviour in Live().ToList())
				if (IsLive(behaviour)) Send(behaviour, message);
		}

		/// <summary>The most derived method of that name, private ones included, as Unity finds it.</summary>
		internal static MethodInfo FindMessage(Type type, string name)
		{
			string key = type.FullName + "." + name;
			if (messageCache.TryGetValue(key, out MethodInfo found)) return found;
			for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name);
			return messageCache[key] = found;
		}

		internal static void Send(MonoBehaviour behaviour, string message, params object[] args)
		{
			MethodInfo method = FindMessage(behaviour.GetType(), message);
			if (method == null) return;
			object[] used = args.Take(method.GetParameters().Length).ToArray();
			object result = null;
			Guard(() => result = method.Invoke(behaviour, used));
			if (result is IEnumerator routine) StartCoroutine(behaviour, routine, null);
		}

		static void Guard(Action action)
		{
			try { action(); }
			catch (Exception e)
			{
				Exception cause = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
				exceptions.Add(cause);
				Console.WriteLine("Exception: " + cause.GetType().Name + ": " + cause.Message + " " + cause.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
			}
		}

		internal static void Added(Component component)
		{
			if (component is MonoBehaviour behaviour && !loading && !component.gameObject.prefab && component.gameObject.activeInHierarchy)
				Enable(behaviour);
		}

		static void Enable(MonoBehaviour behaviour)
		{
			if (!behaviour.awoken)
			{
				behaviour.awoken = true;
				Send(behaviour, "Awake");
			}
			if (behaviour.enabled && behaviour.gameObject.activeInHierarchy && !behaviour.gameObject.pendingDestroy)
				Send(behaviour, "OnEnable");
		}

		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			if (go.prefab || loading) return;
			foreach (Component component in go.components.ToList())
				if (component is MonoBehaviour behaviour)
				{
					if (nowActive) Enable(behaviour);
					else if (behaviour.awoken)
					{
						if (behaviour.enabled) Send(behaviour, "OnDisable");
						behaviour.StopAllCoroutines();
					}
				}
			foreach (Transform child in go.transform.children.ToList())
				if (child.gameObject.active) ActivationChanged(child.gameObject, nowActive);
		}

		internal static GameObject Find(Func<GameObject, bool> match)
		{
			return objects.FirstOrDefault(go => !go.destroyed && !go.pendingDestroy && go.activeInHierarchy && match(go));
		}

		/// <summary>The first script of that type in the scene, active ones first.</summary>
		public static MonoBehaviour FindBehaviour(Type type)
		{
			return behaviours.Where(b => type.IsInstanceOfType(b) && !b.destroyed)
				.OrderBy(b => b.gameObject.activeInHierarchy ? 0 : 1).FirstOrDefault();
		}

		internal static T Instantiate<T>(T original, Vector3? position, Quaternion? rotation) where T : Object
		{
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = Clone(source, map);
			copy.name = source.name + "(Clone)";
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;

			// References inside the copy point into the copy.
			foreach (Object made in map.Values.ToList())
				for (Type t = made.GetType(); made is Component && t != typeof(Component); t = t.BaseType)
					foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (field.GetValue(made) is Object value && map.TryGetValue(value, out Object mapped))
							field.SetValue(made, mapped);

			if (copy.activeInHierarchy) ActivationChanged(copy, true);
			return (T)map[original];
		}

		static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name) { tag = source.tag, active = source.active };
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.rotation = source.transform.rotation;
			foreach (Component component in source.components.Skip(1))
				copy.Attach((Component)(map[component] = component.Copy(copy)));
			foreach (Transform child in source.transform.children)
				Clone(child.gameObject, map).transform.SetParent(copy.transform);
			return copy;
		}

		internal static void Destroy(Object obj)
		{
			// A game object is only flagged and goes at the next Flush, but a component is removed
			// at once, with OnDisable; Unity holds both back until after the current frame's
			// updates.
			if (obj is GameObject go) go.pendingDestroy = true;
			else if (obj is Component component) RemoveComponent(component);
		}

		static void RemoveComponent(Component component)
		{
			if (component is MonoBehaviour behaviour && behaviour.awoken && behaviour.enabled && component.gameObject.activeInHierarchy)
				Send(behaviour, "OnDisable");
			component.gameObject.components.Remove(component);
			if (component is MonoBehaviour mono) behaviours.Remove(mono);
			component.destroyed = true;
		}

		/// <summary>
		/// Scripts get OnDisable here but never OnDestroy, which Unity sends to the scripts of an
		/// object it destroys.
		/// </summary>
		static void Remove(GameObject go)
		{
			if (go.destroyed) return;
			if (go.activeInHierarchy && !go.prefab) ActivationChanged(go, false);
			Discard(go);
		}

		/// <summary>The object and its children go, with no further messages.</summary>
		static void Discard(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToList()) Discard(child.gameObject);
			foreach (Component component in go.components.ToList())
			{
				if (component is MonoBehaviour behaviour) behaviours.Remove(behaviour);
				component.destroyed = true;
			}
			go.transform.SetParent(null);
			objects.Remove(go);
			go.destroyed = true;
		}

		internal static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? ((Component)target).gameObject;
			while (go.transform.parent != null) go = go.transform.parent.gameObject;
			go.persistent = true;
		}

		#region Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine { routine = routine, methodName = methodName };
			owner.coroutines.Add(coroutine);
			if (!Step(coroutine)) owner.coroutines.Remove(coroutine);
			return coroutine;
		}

		static bool Ready(Coroutine coroutine)
		{
			if (coroutine.steppedFrame == Time.frameCount) return false;
			if (coroutine.waitFor is WaitForSeconds) return Time.time >= coroutine.resumeTime;
			if (coroutine.waitFor is WWW www) return www.isDone;
			// Any other yielded value, a nested coroutine or WaitForEndOfFrame included, resumes
			// at the next frame, where Unity would wait for that coroutine to finish or for the
			// end of the frame.
			return true;
		}

		static bool Step(Coroutine coroutine)
		{
			coroutine.steppedFrame = Time.frameCount;
			bool more = false;
			Guard(() => more = coroutine.routine.MoveNext());
			if (!more) return false;
			coroutine.waitFor = coroutine.routine.Current;
			if (coroutine.waitFor is WaitForSeconds wait) coroutine.resumeTime = Time.time + wait.seconds - 0.0001f;
			return true;
		}

		#endregion

		#region Physics

		static bool Solid(Collider collider)
		{
			GameObject go = collider.gameObject;
			return collider.enabled && !go.prefab && !go.destroyed && !go.pendingDestroy && go.activeInHierarchy;
		}

		/// <summary>
		/// Box colliders that start to overlap, one of them on a rigidbody, deliver OnCollisionEnter,
		/// or OnTriggerEnter when either is a trigger; OnTriggerExit when they part, sent first.
		/// </summary>
		static void PhysicsStep()
		{
			// Contacts come only from overlapping collider bounds, and OnCollisionStay,
			// OnCollisionExit and OnTriggerStay are never sent, all of which Unity sends.
			List<Collider> colliders = objects.Where(go => go.activeInHierarchy && !go.pendingDestroy)
				.SelectMany(go => go.components.OfType<Collider>()).Where(Solid).ToList();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			foreach (Collider body in colliders.Where(c => c.GetComponent<Rigidbody>() != null))
				foreach (Collider other in colliders)
					if (other.gameObject != body.gameObject && body.bounds.Intersects(other.bounds))
						now.Add(body.GetInstanceID() < other.GetInstanceID() || other.GetComponent<Rigidbody>() == null ? (body, other) : (other, body));

			foreach ((Collider a, Collider b) in contacts.Where(pair => !now.Contains(pair)).ToList())
				if ((a.isTrigger || b.isTrigger) && Solid(a) && Solid(b))
				{
					SendTo(a.gameObject, "OnTriggerExit", b);
					SendTo(b.gameObject, "OnTriggerExit", a);
				}
			foreach ((Collider a, Collider b) in now.Where(pair => !contacts.Contains(pair)).ToList())
			{
				if (a.isTrigger || b.isTrigger)
				{
					SendTo(a.gameObject, "OnTriggerEnter", b);
					SendTo(b.gameObject, "OnTriggerEnter", a);
				}
				else
				{
					SendTo(a.gameObject, "OnCollisionEnter", new Collision(b));
					SendTo(b.gameObject, "OnCollisionEnter", new Collision(a));
				}
			}
			contacts = now;
		}

		static void SendTo(GameObject go, string message, object argument)
		{
			foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().ToList())
				if (IsLive(behaviour)) Send(behaviour, message, argument);
		}

		#endregion
	}
}
