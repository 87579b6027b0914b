// Stands in for the Unity engine's UnityEngine.Events: UnityAction and UnityEvent, whose Invoke calls the listeners
// in the order they were added. Listeners added from code are not serialized, so a clone starts with none.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public abstract class UnityEventBase { }

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		[NonSerialized]
		private readonly List<UnityAction> calls = new List<UnityAction>();

		public void AddListener(UnityAction call) { calls.Add(call); }

		public void RemoveListener(UnityAction call) { calls.RemoveAll(c => c.Equals(call)); }

		public void RemoveAllListeners() { calls.Clear(); }

		public void Invoke()
		{
			foreach (UnityAction call in calls.ToArray())
			{
				call();
			}
		}
	}
}
