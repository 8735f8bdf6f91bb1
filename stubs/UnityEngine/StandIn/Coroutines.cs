/*
 * Runs each coroutine as a stack of nested enumerators: Start advances it at once to its first
 * wait, and Resume, called once per frame phase, moves on those whose wait is over.
 */
using System;
using System.Collections;
using UnityEngine;

namespace UnityStandIn
{
	// Runs coroutines as Unity does: up to the first yield at once, then resumed by the frame.
	static class Coroutines
	{
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				Debug.LogError("StartCoroutine: routine is null");
				return null;
			}
			if (owner._destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { _owner = owner, _root = routine, _methodName = MethodName(routine) };
			c._stack.Push(routine);
			owner._coroutines.Add(c);
			World.coroutines.Add(c);
			Advance(c);
			return c;
		}

		static string MethodName(IEnumerator routine)
		{
			string n = routine.GetType().Name;
			int a = n.IndexOf('<'), b = n.IndexOf('>');
			return a >= 0 && b > a ? n.Substring(a + 1, b - a - 1) : n;
		}

		static void Advance(Coroutine c)
		{
			while (!c._done)
			{
				IEnumerator top = c._stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					c.Stop();
					return;
				}
				if (c._done)
					return;
				if (!moved)
				{
					c._stack.Pop();
					if (c._stack.Count == 0)
					{
						c.Stop();
						return;
					}
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					c._stack.Push(nested);
					continue;
				}
				c._wait = y;
				c._lastFrame = World.frame;
				if (y is WaitForSeconds w)
					c._resumeAt = Time.time + w._seconds;
				return;
			}
		}

		internal static void Resume(bool endOfFrame)
		{
			foreach (Coroutine c in World.coroutines.ToArray())
			{
				if (c._done)
					continue;
				bool eof = c._wait is WaitForEndOfFrame;
				if (endOfFrame != eof || (!eof && c._lastFrame == World.frame))
					continue;
				bool ready;
				switch (c._wait)
				{
					case WaitForSeconds _:
						ready = Time.time >= c._resumeAt;
						break;
					case Coroutine other:
						ready = other._done;
						break;
					case AsyncOperation op:
						ready = op.isDone;
						break;
					default:
						ready = true;
						break;
				}
				if (ready)
				{
					c._wait = null;
					Advance(c);
				}
			}
			World.coroutines.RemoveAll(c => c._done);
		}
	}
}
