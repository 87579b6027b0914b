// Stands in for the inner workings of the Unity engine that scripts never name: the scene's root objects, the
// lifecycle messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy) called by reflection in
// Unity's order, destruction, the object search and scene loading. Used by the rest of the stand-in and by Player.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
		internal static readonly List<AsyncOperation> pendingLoads = new List<AsyncOperation>();
		internal static int suspended;

		private sealed class Messages
		{
			internal MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy;
		}

		private static readonly Dictionary<Type, Messages> messages = new Dictionary<Type, Messages>();

		private static Messages MessagesOf(Type type)
		{
			Messages m;
			if (!messages.TryGetValue(type, out m))
			{
				m = new Messages
				{
					Awake = FindMethod(type, "Awake", 0),
					OnEnable = FindMethod(type, "OnEnable", 0),
					Start = FindMethod(type, "Start", 0),
					Update = FindMethod(type, "Update", 0),
					LateUpdate = FindMethod(type, "LateUpdate", 0),
					OnDisable = FindMethod(type, "OnDisable", 0),
					OnDestroy = FindMethod(type, "OnDestroy", 0),
				};
				messages[type] = m;
			}
			return m;
		}

		// The most derived declaration of an instance method with that name and number of parameters, any access.
		internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition)
					{
						return m;
					}
				}
			}
			return null;
		}

		// Calls a script; an exception is logged and recorded, and the loop goes on, as in Unity.
		internal static object Call(MonoBehaviour b, MethodInfo method)
		{
			if (method == null)
			{
				return null;
			}
			try
			{
				return method.Invoke(b, null);
			}
			catch (TargetInvocationException e)
			{
				Fail(e.InnerException);
				return null;
			}
		}

		internal static void Fail(Exception e)
		{
			Player.Exceptions.Add(e);
			Debug.LogException(e);
		}

		internal static void Register(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				behaviours.Add(b);
			}
		}

		// Brings the behaviours of a GameObject and its children (or just one component) in line with their
		// active/enabled state: Awake once when first active in hierarchy, OnEnable/OnDisable on each change.
		internal static void Refresh(GameObject go, Component only = null)
		{
			if (suspended > 0)
			{
				return;
			}
			if (only != null)
			{
				Sync(only as MonoBehaviour);
				return;
			}
			List<GameObject> all = new List<GameObject>();
			Subtree(go, all);
			foreach (GameObject g in all)
			{
				foreach (Component c in g.components.ToArray())
				{
					Sync(c as MonoBehaviour);
				}
			}
		}

		private static void Sync(MonoBehaviour b)
		{
			if ((object)b == null || b.destroyed || b.owner == null || b.owner.destroyed)
			{
				return;
			}
			GameObject go = b.owner;
			if (!b.awoken && go.activeInHierarchy)
			{
				b.awoken = true;
				Call(b, MessagesOf(b.GetType()).Awake);
				if (b.destroyed)
				{
					return;
				}
			}
			bool run = b.awoken && b.enabled && go.activeInHierarchy;
			if (run && !b.running)
			{
				b.running = true;
				Call(b, MessagesOf(b.GetType()).OnEnable);
			}
			else if (!run && b.running)
			{
				b.running = false;
				Call(b, MessagesOf(b.GetType()).OnDisable);
			}
			if (!go.activeInHierarchy)
			{
				Coroutines.Stop(b, c => true);
			}
		}

		internal static void Subtree(GameObject go, List<GameObject> all)
		{
			all.Add(go);
			foreach (Transform child in go.tr.children)
			{
				Subtree(child.owner, all);
			}
		}

		// Start for every running behaviour that has not started yet (again for those that appear meanwhile).
		internal static void StartPending()
		{
			for (int round = 0; round < 100; round++)
			{
				List<MonoBehaviour> pending = behaviours.FindAll(b => b.running && !b.started && !b.destroyed);
				if (pending.Count == 0)
				{
					return;
				}
				foreach (MonoBehaviour b in pending)
				{
					if (b.running && !b.started && !b.destroyed)
					{
						b.started = true;
						System.Collections.IEnumerator routine = Call(b, MessagesOf(b.GetType()).Start) as System.Collections.IEnumerator;
						if (routine != null)
						{
							Coroutines.Start(b, routine, "Start");
						}
					}
				}
			}
		}

		internal static void UpdateAll(bool late)
		{
			foreach (MonoBehaviour b in behaviours.FindAll(x => x.running && x.started))
			{
				if (b.running && !b.destroyed)
				{
					Messages m = MessagesOf(b.GetType());
					Call(b, late ? m.LateUpdate : m.Update);
				}
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (o == null)
			{
				return;
			}
			GameObject go = o as GameObject;
			if (go != null)
			{
				DestroyGameObject(go);
				return;
			}
			Component c = o as Component;
			if (c == null)
			{
				o.destroyed = true;
				return;
			}
			if (c is Transform)
			{
				Debug.LogError("Destroying the Transform of '" + c.name + "' is not allowed; destroy its GameObject instead.");
				return;
			}
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				if (b.running)
				{
					b.running = false;
					Call(b, MessagesOf(b.GetType()).OnDisable);
				}
				Coroutines.Stop(b, x => true);
				if (b.awoken)
				{
					Call(b, MessagesOf(b.GetType()).OnDestroy);
				}
			}
			c.destroyed = true;
			c.owner.components.Remove(c);
		}

		private static void DestroyGameObject(GameObject go)
		{
			if (go.dying)
			{
				return;
			}
			List<GameObject> all = new List<GameObject>();
			Subtree(go, all);
			foreach (GameObject g in all)
			{
				g.dying = true;
			}
			foreach (GameObject g in all)
			{
				foreach (Component c in g.components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null && b.running)
					{
						b.running = false;
						Call(b, MessagesOf(b.GetType()).OnDisable);
					}
				}
			}
			foreach (GameObject g in all)
			{
				foreach (Component c in g.components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if (b != null)
					{
						Coroutines.Stop(b, x => true);
						if (b.awoken && !b.destroyed)
						{
							Call(b, MessagesOf(b.GetType()).OnDestroy);
						}
					}
				}
			}
			if (go.tr.parentTr != null)
			{
				go.tr.parentTr.children.Remove(go.tr);
			}
			else
			{
				roots.Remove(go);
			}
			foreach (GameObject g in all)
			{
				g.destroyed = true;
				foreach (Component c in g.components)
				{
					c.destroyed = true;
				}
			}
		}

		// Destroys that are due (Destroy is deferred to the end of the frame, or later with a delay).
		internal static void ProcessDestroys()
		{
			for (int round = 0; round < 100; round++)
			{
				List<KeyValuePair<Object, float>> due = pendingDestroys.FindAll(p => p.Value <= Time.time);
				if (due.Count == 0)
				{
					break;
				}
				pendingDestroys.RemoveAll(p => p.Value <= Time.time);
				foreach (KeyValuePair<Object, float> p in due)
				{
					DestroyNow(p.Key);
				}
			}
			behaviours.RemoveAll(b => b.destroyed);
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			List<GameObject> all = new List<GameObject>();
			foreach (GameObject root in roots.ToArray())
			{
				Subtree(root, all);
			}
			foreach (GameObject g in all)
			{
				if (!g.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(g))
				{
					yield return g;
				}
				foreach (Component c in g.components.ToArray())
				{
					if (!c.destroyed && type.IsInstanceOfType(c))
					{
						yield return c;
					}
				}
			}
		}

		// Scene loads asked for during the frame are done at its end: the roots of the scene are destroyed, the host's
		// builder makes the new ones, then they get Awake and OnEnable.
		internal static void ProcessLoads()
		{
			foreach (AsyncOperation op in pendingLoads.ToArray())
			{
				if (!op.allowSceneActivation)
				{
					op.progress = 0.9f;
					continue;
				}
				pendingLoads.Remove(op);
				LoadNow(op.sceneName, op.mode);
				op.progress = 1f;
				op.isDone = true;
			}
		}

		private static void LoadNow(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject root in roots.ToArray())
				{
					DestroyNow(root);
				}
			}
			Build(Player.SceneBuilders[name]);
		}

		// Runs a builder with the lifecycle held back, then wakes what it made, as a scene load does.
		internal static void Build(Action builder)
		{
			suspended++;
			try
			{
				builder();
			}
			catch (Exception e)
			{
				Fail(e);
			}
			finally
			{
				suspended--;
			}
			if (suspended == 0)
			{
				foreach (GameObject root in roots.ToArray())
				{
					if (!root.destroyed)
					{
						Refresh(root);
					}
				}
			}
		}
	}
}
