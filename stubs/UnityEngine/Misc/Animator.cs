// Stands in for Unity's Animator: no animation runs; the parameters are kept.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

		[SerializeField]
		RuntimeAnimatorController _controller;

		public RuntimeAnimatorController runtimeAnimatorController
		{
			get { return _controller; }
			set { _controller = value; }
		}

		public void SetBool(string name, bool value) { _parameters[name] = value; }
		public bool GetBool(string name) { return Get<bool>(name); }
		public void SetInteger(string name, int value) { _parameters[name] = value; }
		/// <summary>
		/// Stays set until ResetTrigger, since no transition here consumes it as Unity's does.
		/// </summary>
		public void SetTrigger(string name) { _parameters[name] = true; }
		public void ResetTrigger(string name) { _parameters[name] = false; }

		T Get<T>(string name)
		{
			return _parameters.TryGetValue(name, out object value) && value is T t ? t : default(T);
		}
	}
}
