/*
 * Yield instruction that keeps a coroutine waiting until Continue is called and every added child
 * callback has also stopped waiting. Reset re-arms it for another wait. Unity polls keepWaiting
 * each frame, and the check recurses through the children.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Mellemex.Utils
{
	public class WaitCallback : CustomYieldInstruction
	{
		public override bool keepWaiting
		{
			get
			{
				if (_waiting)
				{
					return true;
				}
				bool childrenWait = _childrenCallbacks.Count > 0 && _childrenCallbacks.Any(x => x.keepWaiting);
				return childrenWait;
			}
		}

		private bool _waiting = true;

		private List<WaitCallback> _childrenCallbacks = new List<WaitCallback>();

		public void Continue()
		{
			_waiting = false;
		}

		public void Reset()
		{
			_waiting = true;
		}

		public void AddChild(WaitCallback callback)
		{
			if (callback == null)
			{
				return;
			}
			_childrenCallbacks.Add(callback);
		}

		public void RemoveChild(WaitCallback callback)
		{
			_childrenCallbacks.Remove(callback);
		}

		public void RemoveAllChildren()
		{
			_childrenCallbacks.Clear();
		}
	}

}
