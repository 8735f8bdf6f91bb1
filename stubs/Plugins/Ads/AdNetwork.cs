// Stands in for an ad network: every video is loaded and, when shown, watched to the end.
using System;
using UnityEngine;
using UnityStandIn;

namespace Ads
{
	public static class AdNetwork
	{
		public static bool IsVideoLoaded(string placement)
		{
			return true;
		}

		public static void LoadVideo(string placement, Action<bool> onLoaded)
		{
			Engine.Post(() => onLoaded(true));
		}

		public static void ShowVideo(string placement, Action<bool> onFinished)
		{
			Debug.Log("Ads: video shown at " + placement);
			Engine.Post(() => onFinished(true));
		}
	}
}
