// Stands in for the Unity engine's UnityEngine.Object (names, Unity-style null of destroyed objects, Instantiate,
// Destroy, FindObjectOfType<T>) and the attributes that scripts put on their fields and classes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private string objectName = "";
		internal bool destroyed;
		internal bool dying;

		public string name
		{
			get { Component c = this as Component; return c != null && c.owner != null ? c.owner.name : objectName; }
			set { Component c = this as Component; if (c != null && c.owner != null) c.owner.name = value; else objectName = value; }
		}

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		private static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = IsNull(x), yNull = IsNull(y);
			if (xNull || yNull)
			{
				return xNull && yNull;
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (other != null && (object)o == null)
			{
				return false;
			}
			return this == o;
		}

		public override int GetHashCode() { return base.GetHashCode(); }

		// Instantiate: GameObjects and Components are cloned with their whole hierarchy (see Cloner), other
		// objects (Sprite, TextAsset ...) are copied member by member.
		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, false); }
		public static Object Instantiate(Object original, Transform parent) { return Cloner.Instantiate(original, parent, false); }
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Cloner.Instantiate(original, parent, instantiateInWorldSpace); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }

		// Destroy takes effect at the end of the frame (after t seconds of game time when t > 0).
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj))
			{
				return;
			}
			Engine.pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, t)));
		}

		// Finds only objects that are active in the hierarchy, as Unity does.
		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (Object o in Engine.FindObjects(typeof(T)))
			{
				return (T)o;
			}
			return null;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }
}
