/*
 * Gives each subclass T one static instance. Awake records the component; before that, the getter
 * searches the scene with FindObjectOfType and caches what it finds.
 */
using UnityEngine;

namespace Mellemex.Utils
{
	public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
	{
		private static T _instance;

		public static T instance
		{
			get
			{
				// Unity's null check is also true for a destroyed component, so a destroyed
				// instance triggers a new scene search.
				if (_instance == null)
				{
					_instance = FindObjectOfType<T>();
				}
				return _instance;
			}
		}

		protected virtual void Awake()
		{
			_instance = (T)this;
		}
	}
}
