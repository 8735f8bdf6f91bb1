// Stands in for Unity's UnityEngine.Events: events whose runtime listeners are called in the order added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		/// <summary>
		/// Unity also keeps listeners set in the Inspector and calls them; here only AddListener
		/// ones exist.
		/// </summary>
		[NonSerialized]
		List<Delegate> _calls;

		protected void AddCall(Delegate call)
		{
			if (_calls == null)
				_calls = new List<Delegate>();
			_calls.Add(call);
		}

		protected void RemoveCall(Delegate call)
		{
			if (_calls != null)
				_calls.Remove(call);
		}

		protected Delegate[] Calls()
		{
			return _calls == null ? new Delegate[0] : _calls.ToArray();
		}

		public void RemoveAllListeners()
		{
			if (_calls != null)
				_calls.Clear();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }
		public void RemoveListener(UnityAction call) { RemoveCall(call); }

		public void Invoke()
		{
			foreach (Delegate call in Calls())
				((UnityAction)call)();
		}
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { AddCall(call); }
		public void RemoveListener(UnityAction<T0> call) { RemoveCall(call); }

		public void Invoke(T0 arg0)
		{
			foreach (Delegate call in Calls())
				((UnityAction<T0>)call)(arg0);
		}
	}
}
