/*
 * Prize icon that also shows a count: the base icon is filled with text and image only, then the
 * counter is set.
 */
using Kiss.UI.Leagues;
using UnityEngine;

namespace Kiss.UI.Contest {
	public class PrizeIconWithCounter : PrizeIcon {

		[SerializeField] private Counter _counter;		
		
		public void Initialize(string text, string imageUrl, int count) {
			Initialize(text, imageUrl, string.Empty, string.Empty, string.Empty, 0);
			_counter.count = count;
		}
		
	}
}
