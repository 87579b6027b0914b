// Stands in for the Unity engine's Instantiate: a GameObject is cloned with its components and children; the
// fields that Unity serializes are copied (arrays, List<> and [Serializable] classes deeply), and references to
// objects inside the original hierarchy are pointed at their counterparts in the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject source = original as GameObject ?? (original is Component ? ((Component)original).owner : null);
			if ((object)source == null)
			{
				// An object outside any GameObject is copied field by field with MemberwiseClone,
				// so fields that are not serialized are copied too and references are shared,
				// unlike Unity, which copies only serialized data.
				Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> added = new List<Component>();
			GameObject clone = CloneTree(source, map, added);
			foreach (KeyValuePair<object, object> pair in map)
			{
				if (pair.Key is Component)
				{
					CopyFields(pair.Key, pair.Value, map, 0);
				}
			}
			clone.name = source.name + "(Clone)";
			Transform t = clone.tr;
			t.parentTr = parent;
			if (parent != null)
			{
				parent.children.Add(t);
			}
			else
			{
				Engine.roots.Add(clone);
			}
			if (parent != null && worldPositionStays)
			{
				t.position = source.tr.position;
				t.rotation = source.tr.rotation;
			}
			foreach (Component c in added)
			{
				Engine.Register(c);
			}
			Engine.Refresh(clone);
			return original is GameObject ? clone : (Object)map[original];
		}

		private static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<Component> added)
		{
			GameObject go = new GameObject(source.name, false);
			go.isActive = source.isActive;
			go.tag = source.tag;
			map[source] = go;
			map[source.tr] = go.tr;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed)
				{
					continue;
				}
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.owner = go;
				go.components.Add(nc);
				map[c] = nc;
				added.Add(nc);
			}
			foreach (Transform child in source.tr.children)
			{
				GameObject cc = CloneTree(child.owner, map, added);
				cc.tr.parentTr = go.tr;
				go.tr.children.Add(cc.tr);
			}
			return go;
		}

		private static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
		{
			for (Type t = source.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (IsSerialized(f))
					{
						f.SetValue(target, CloneValue(f.GetValue(source), map, depth));
					}
				}
			}
		}

		private static object CloneValue(object value, Dictionary<object, object> map, int depth)
		{
			// A null field stays null in the clone, unlike Unity, which puts an empty array or
			// list, or a new instance of a [Serializable] class, in its place.
			if (value == null)
			{
				return null;
			}
			object mapped;
			if (value is Object)
			{
				return map.TryGetValue(value, out mapped) ? mapped : value;
			}
			Type type = value.GetType();
			// A struct is copied as it stands, so a list inside it stays shared and its references
			// into the original hierarchy are not remapped, unlike Unity, which copies
			// serializable structs field by field.
			if (type.IsValueType || value is string)
			{
				return value;
			}
			if (type.IsArray)
			{
				Array array = (Array)value;
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(CloneValue(array.GetValue(i), map, depth), i);
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value)
				{
					copy.Add(CloneValue(item, map, depth));
				}
				return copy;
			}
			if (depth >= 10)
			{
				return null;
			}
			object instance;
			try
			{
				instance = Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException)
			{
				instance = RuntimeHelpers.GetUninitializedObject(type);
			}
			CopyFields(value, instance, map, depth + 1);
			return instance;
		}

		// Unity's rule: public or [SerializeField], not static, readonly or [NonSerialized], of a serializable type.
		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
			{
				return false;
			}
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
			{
				return false;
			}
			Type t = f.FieldType;
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return IsSerializableElement(t.GetGenericArguments()[0]);
			}
			return IsSerializableElement(t);
		}

		private static bool IsSerializableElement(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
			{
				return false;
			}
			bool system = t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal);
			if (t.IsValueType)
			{
				return t.Namespace == "UnityEngine" || (t.IsDefined(typeof(SerializableAttribute), false) && !system);
			}
			return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !system && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t);
		}
	}
}
