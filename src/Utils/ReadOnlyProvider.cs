/*
 * Lazily creates one read-only wrapper per provider, binds it with SetObject, and returns the same
 * instance on every later call.
 */
namespace Kiss.Utils
{
//Need remove null propagation operator, because CustomMonoBehaviour implement overload ==
#pragma warning disable 0108
	public class ReadOnlyProvider<ReadOnlyType> where ReadOnlyType : class, IReadOnly, new()
	{
		[System.NonSerialized, UnityEngine.HideInInspector] protected ReadOnlyType _readOnly = null;
		public ReadOnlyType readOnly
		{
			get
			{
				if (_readOnly == null)
				{
					_readOnly = new ReadOnlyType();
					_readOnly.SetObject(this);
				}
				return _readOnly;
			}
		}

		/// <summary>
		/// Whichever of readOnly or this method runs first fixes the wrapper type; after readOnly
		/// has created the base type, this cast returns null.
		/// </summary>
		protected SpecReadOnlyType GetSpecializedReadOnly<SpecReadOnlyType>() where SpecReadOnlyType : class, ReadOnlyType, new()
		{
			if (_readOnly == null)
			{
				_readOnly = new SpecReadOnlyType();
				_readOnly.SetObject(this);
			}
			return _readOnly as SpecReadOnlyType;
		}
	}
#pragma warning restore 0108
}
