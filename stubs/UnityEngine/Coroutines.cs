// Stands in for the Unity engine's coroutines: YieldInstruction, Coroutine, WaitForSeconds, WaitForFixedUpdate,
// WaitForEndOfFrame, and the scheduler that resumes them each frame (Coroutines, driven by Player.Frame).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	// A wait that ends when its condition holds (a tween's WaitForCompletion).
	internal sealed class WaitForCondition : YieldInstruction
	{
		internal readonly Func<bool> done;

		internal WaitForCondition(Func<bool> done) { this.done = done; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		internal readonly string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal object waitFor;
		internal float resumeTime;
		internal int yieldFrame;
		internal int yieldPass;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.methodName = methodName;
			stack.Push(routine);
		}
	}

	internal static class Coroutines
	{
		internal static readonly List<Coroutine> all = new List<Coroutine>();
		private static int pass;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				throw new NullReferenceException("routine is null");
			}
			if (owner.owner == null || !owner.owner.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(owner, routine, methodName);
			all.Add(co);
			Advance(co);
			return co;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in all)
			{
				if (ReferenceEquals(co.owner, owner) && !co.done && match(co))
				{
					co.done = true;
				}
			}
		}

		// Runs the coroutine until it yields a wait that is not already over.
		private static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					co.done = true;
					Engine.Fail(e);
					return;
				}
				if (co.done)
				{
					return;
				}
				if (!moved)
				{
					co.stack.Pop();
					if (co.stack.Count == 0)
					{
						// Those that wait for this one go on at once, as in Unity.
						co.done = true;
						foreach (Coroutine waiting in all.ToArray())
						{
							if (waiting.waitFor == co && !waiting.done)
							{
								Advance(waiting);
							}
						}
					}
					continue;
				}
				object current = top.Current;
				IEnumerator nested = current as IEnumerator;
				if (nested != null)
				{
					co.stack.Push(nested);
					continue;
				}
				Coroutine other = current as Coroutine;
				if (other != null && other.done)
				{
					continue;
				}
				co.waitFor = current;
				co.yieldFrame = Time.frameCount;
				co.yieldPass = pass;
				WaitForSeconds seconds = current as WaitForSeconds;
				if (seconds != null)
				{
					co.resumeTime = Time.time + seconds.seconds;
				}
				return;
			}
		}

		private static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.waitFor;
			if (w is WaitForEndOfFrame)
			{
				return endOfFrame && co.yieldPass < pass;
			}
			if (endOfFrame)
			{
				return false;
			}
			if (w is Coroutine)
			{
				return ((Coroutine)w).done;
			}
			if (w is WaitForCondition)
			{
				return ((WaitForCondition)w).done();
			}
			if (w is AsyncOperation)
			{
				return ((AsyncOperation)w).isDone;
			}
			// WaitForFixedUpdate falls through here like null or any other value, so it resumes on
			// the pass after Update in a later frame, unlike Unity, which resumes it after the
			// next FixedUpdate.
			if (co.yieldFrame >= Time.frameCount)
			{
				return false;
			}
			return !(w is WaitForSeconds) || Time.time >= co.resumeTime;
		}

		// One pass over the coroutines: after Update (endOfFrame false) or at the end of the frame.
		internal static void Step(bool endOfFrame)
		{
			pass++;
			foreach (Coroutine co in all.ToArray())
			{
				if (co.done)
				{
					continue;
				}
				if (co.owner.destroyed || co.owner.owner == null || !co.owner.owner.activeInHierarchy)
				{
					co.done = true;
					continue;
				}
				if (Ready(co, endOfFrame))
				{
					Advance(co);
				}
			}
			all.RemoveAll(c => c.done);
		}
	}
}
