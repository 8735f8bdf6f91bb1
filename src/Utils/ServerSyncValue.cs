/*
 * Holds a value changed both locally and by server echoes, raising onChanged only on real changes.
 * Each local write is logged with its time. A remote write equal to a logged local value younger
 * than keepStoryTime is treated as an echo and ignored. Entries older than that are pruned on
 * every remote write.
 */
using System;
using System.Collections.Generic;

namespace Kiss.Utils
{
	[Serializable]
	public class ServerSyncValue<T> where T : IEquatable<T>
	{
		public Action<T> onChanged;

		private T _value;
		public T value { get { return _value; } set { local = value; } }

		public T local
		{
			get { return _value; }
			set
			{
				if (value.Equals(_value))
					return;

				_value = value;
				_valuesStory.Add(new LocalValue() { value = _value, time = UnityEngine.Time.time });
				if (onChanged != null)
					onChanged.Invoke(_value);
			}
		}

		public T remote
		{
			get { return _value; }
			set
			{
				var storyItem = _valuesStory.Find(x => x.value.Equals(value));
				// Example: local 5 at time 10, then remote 4 at 11, applies 4; a remote 5 at 12 is
				// then skipped as an echo, leaving 4.
				if (storyItem == null || UnityEngine.Time.time - storyItem.time > keepStoryTime)
				{
					var oldvalue = _value;
					_value = value;
					if (!oldvalue.Equals(_value) && onChanged != null)
						onChanged.Invoke(_value);
				}
				if (storyItem != null)
					_valuesStory.Remove(storyItem);
				_valuesStory.RemoveAll(x => UnityEngine.Time.time - x.time > keepStoryTime);
			}
		}

		public ServerSyncValue() { }
		public ServerSyncValue(T value)
		{
			_value = value;
		}

		[Serializable]
		class LocalValue
		{
			public T value;
			public float time;
		}

		public static implicit operator T(ServerSyncValue<T> value)
		{
			return value.value;
		}
		public float keepStoryTime = 120f;
		List<LocalValue> _valuesStory = new List<LocalValue>();
	}
}
