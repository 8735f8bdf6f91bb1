// Stands in for UnityEngine.MonoBehaviour: scripts with a life cycle, coroutines and delayed calls.
using System.Collections;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken;
		internal bool _started;
		internal bool _enabledNotified;
		internal readonly List<Coroutine> _coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutines.Start(this, routine);
		}

		/// <summary>
		/// Unity also accepts a method name or IEnumerator; here only a Coroutine.
		/// </summary>
		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine._owner == this)
				routine.Stop();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in _coroutines.ToArray())
				c.Stop();
		}

		public void Invoke(string methodName, float time)
		{
			World.AddInvoke(this, methodName, time, -1f);
		}
	}
}
