// Stand-in for UnityEngine's coroutine types (YieldInstruction, WaitForSeconds, Coroutine) and the scheduler
// that runs them after Update: yield null (or any other value) waits a frame, WaitForSeconds waits in scaled
// game time, a yielded IEnumerator runs nested, a yielded Coroutine is waited for. A coroutine stops when its
// object is deactivated or destroyed (not when its behaviour is disabled), as on the engine.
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

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string methodName;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal Coroutine waitFor;
		internal double resumeAt = -1;
		internal int frame;

		internal Coroutine() { }
	}

	internal static class Coroutines
	{
		internal static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (owner.destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, root = routine, methodName = methodName };
			co.stack.Push(routine);
			running.Add(co);
			Advance(co);
			return co;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in running) if (ReferenceEquals(c.owner, owner) && which(c)) c.done = true;
		}

		internal static void StopAll(MonoBehaviour owner) { Stop(owner, c => true); }

		// Runs the coroutine until its next wait.
		static void Advance(Coroutine co)
		{
			co.waitFor = null;
			co.resumeAt = -1;
			co.frame = Time.frameCount;
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Runtime.Report(e, co.owner); co.done = true; return; }
				if (co.done) return;
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) { co.done = true; return; }
					continue;
				}
				object y = top.Current;
				IEnumerator nested = y as IEnumerator;
				if (nested != null) { co.stack.Push(nested); continue; }
				Coroutine other = y as Coroutine;
				if (other != null) { if (other.done) continue; co.waitFor = other; return; }
				WaitForSeconds w = y as WaitForSeconds;
				if (w != null) co.resumeAt = Time.timeD + w.seconds;
				return;
			}
		}

		internal static void RunFrame()
		{
			Coroutine[] now = running.ToArray();
			foreach (Coroutine co in now)
			{
				if (co.done || co.frame == Time.frameCount) continue;
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
				if (co.waitFor != null && !co.waitFor.done) continue;
				if (co.resumeAt >= 0 && Time.timeD + 1e-6 < co.resumeAt) continue;
				Advance(co);
			}
			running.RemoveAll(c => c.done);
		}
	}
}
