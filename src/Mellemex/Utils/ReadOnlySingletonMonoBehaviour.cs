/*
 * Adds to a singleton a lazily built read-only wrapper of type R, created by reflection with the
 * singleton instance as its only constructor argument. The wrapper is cached and rebuilt whenever
 * the instance changes; with no instance, readOnly returns null.
 */
using System;

namespace Mellemex.Utils
{
	public class ReadOnlySingletonMonoBehaviour<T, R> : SingletonMonoBehaviour<T>
		where T : ReadOnlySingletonMonoBehaviour<T, R>
		where R : class
	{
		private static R _readOnly;
		private static T _readOnlyOwner;

		public static R readOnly
		{
			get
			{
				T owner = instance;
				if (owner == null)
				{
					return null;
				}
				if (_readOnly == null || !ReferenceEquals(_readOnlyOwner, owner))
				{
					// R needs a public constructor that accepts the owner, or CreateInstance
					// throws.
					_readOnly = (R)Activator.CreateInstance(typeof(R), new object[] { owner });
					_readOnlyOwner = owner;
				}
				return _readOnly;
			}
		}
	}
}
