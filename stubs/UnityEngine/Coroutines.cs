// Stand-in for Unity's coroutine types: Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator e;
		internal MonoBehaviour owner;
		internal string name;
		internal bool done;
		internal object wait;
		internal int frame;
		internal double until;
		internal Coroutine waiter;

		internal bool Ready(bool endOfFrame)
		{
			if (wait is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (wait is Coroutine c) return c.done;
			if (frame >= Time.frameCount) return false;
			if (wait is WaitForSeconds) return Time.now >= until - 1e-5;
			// A yielded IEnumerator just waits a frame; Unity runs it nested.
			var p = wait?.GetType().GetProperty("isDone");
			return p == null || (bool)p.GetValue(wait);
		}

		internal void Step()
		{
			bool more = false;
			try { more = e.MoveNext(); }
			catch (Exception x) { Engine.Fail(x); }
			if (done) return;
			if (!more)
			{
				done = true;
				if (waiter != null && waiter.wait == this && !waiter.done) waiter.Step();
				return;
			}
			wait = e.Current;
			frame = Time.frameCount;
			if (wait is WaitForSeconds w) until = Time.now + w.seconds;
			if (wait is Coroutine c) c.waiter = this;
		}
	}
}
