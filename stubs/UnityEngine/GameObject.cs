// Stands in for the Unity engine's UnityEngine.GameObject: a named node that holds components, is active or not,
// and starts the lifecycle messages of its behaviours when it becomes active in the hierarchy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform tr;
		internal bool isActive = true;

		/// <summary>
		/// Any string can be stored in this tag field, unlike Unity, where tag is a property whose
		/// setter throws for a tag not defined in the project; CompareTag here is a plain string
		/// match.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type type in components)
			{
				AddComponent(type);
			}
		}

		// A GameObject always carries a RectTransform, so that GetComponent<RectTransform>() works for every
		// object, as it does for the UI objects of the game.
		internal GameObject(string name, bool asRoot)
		{
			this.name = name;
			tr = new RectTransform();
			tr.owner = this;
			this.components.Add(tr);
			if (asRoot)
			{
				Engine.roots.Add(this);
			}
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return isActive; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = tr; t != null; t = t.parentTr)
				{
					if (!t.owner.isActive || t.owner.destroyed)
					{
						return false;
					}
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (isActive == value || destroyed)
			{
				return;
			}
			isActive = value;
			Engine.Refresh(this);
		}

		public bool CompareTag(string tag) { return this.tag == tag; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				return tr;
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.owner = this;
			components.Add(c);
			Engine.Register(c);
			Engine.Refresh(this, c);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			Collect(this, result, true, includeInactive);
			return result.Count > 0 ? result[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			Collect(this, result, true, includeInactive);
			return result.ToArray();
		}

		private static void Collect<T>(GameObject go, List<T> result, bool recurse, bool includeInactive)
		{
			if (recurse && !includeInactive && !go.activeInHierarchy)
			{
				return;
			}
			foreach (Component c in go.components)
			{
				if (!c.destroyed && c is T)
				{
					result.Add((T)(object)c);
				}
			}
			if (recurse)
			{
				foreach (Transform child in go.tr.children)
				{
					Collect(child.owner, result, true, includeInactive);
				}
			}
		}
	}
}
