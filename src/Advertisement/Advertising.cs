/*
 * Wraps the ad network. Initialize listens for server ad-point rewards and starts loading the
 * rewarded video. Other calls check whether a point is active, roll its configured probability, or
 * show a video. A watched video triggers a server reward check, and both that reply and pushed
 * rewards go through GiveReward, which adds the product to player stats and raises
 * onAdsRewardReceived. SetupDependencies has to supply the Game before the checks or rewards run.
 */
using System;
using System.Collections.Generic;
using Ads;
using Kiss.Network;
using Kiss.Network.Events;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.Advertisement
{
	public class Advertising : SingletonMonoBehaviour<Advertising>
	{
		private const string _videoPlacement = "rewarded_video";

		public event Action onAdsVideoLoaded;
		public event Action<ProductType, ulong> onAdsRewardReceived;

		private Game _game;
		private bool _initialized;

		public void SetupDependencies(Game game)
		{
			_game = game;
		}

		public void Initialize()
		{
			// Repeated calls stop here, so the reward listener is added only once.
			if (_initialized)
			{
				return;
			}
			_initialized = true;
			BackendConnection.AddEventsListener<AdPointsReward>(OnAdPointsReward);
			LoadVideo();
		}

		public bool IsAdPointActive(string point)
		{
			List<string> available = _game.playerStats.adPointsAvailable;
			return _game.gameConfig.adsEnabled && available != null && available.Contains(point);
		}

		public bool CheckAdProbability(string point)
		{
			List<AdPointProbability> probabilities = _game.gameConfig.adPointsProbability;
			AdPointProbability entry = probabilities != null ? probabilities.Find(x => x.point == point) : null;
			// A point with no entry always passes; otherwise Range(0, 100) yields 0 to 99, so
			// probability 30 passes 30 times in 100, 0 never, and 100 or more always.
			return entry == null || UnityEngine.Random.Range(0, 100) < entry.probability;
		}

		public bool IsVideoAdsLoaded()
		{
			return _initialized && AdNetwork.IsVideoLoaded(_videoPlacement);
		}

		public void ShowVideoAds(string point)
		{
			if (!IsVideoAdsLoaded())
			{
				return;
			}
			AdNetwork.ShowVideo(point, watched =>
			{
				// A new video is requested after every show, watched or not.
				LoadVideo();
				if (watched)
				{
					CheckAdsReward();
				}
			});
		}

		public void ShowStaticAds(string point)
		{
			AdNetwork.ShowVideo(point, watched => { });
		}

		public void ShowBannerAds(string point)
		{
			Debug.Log("Ads: banner shown at " + point);
		}

		public void HideBannerAds()
		{
			Debug.Log("Ads: banner hidden");
		}

		public void CheckAdsReward()
		{
			_game.backendConnection.SendServerRequestAsync<CheckAdsRewardRequest, CheckAdsRewardResponse>(new CheckAdsRewardRequest(), OnAdsRewardChecked);
		}

		private void LoadVideo()
		{
			AdNetwork.LoadVideo(_videoPlacement, loaded =>
			{
				if (loaded && onAdsVideoLoaded != null)
				{
					onAdsVideoLoaded();
				}
			});
		}

		private void OnAdsRewardChecked(CheckAdsRewardResponse response)
		{
			// A null result or a zero count grants nothing.
			if (response.result != null && response.result.count > 0)
			{
				GiveReward(response.result.product, response.result.count);
			}
		}

		private void OnAdPointsReward(AdPointsReward data)
		{
			GiveReward(data.product, data.count);
		}

		private void GiveReward(ProductType product, ulong count)
		{
			_game.playerStats.AddProduct(product, count);
			if (onAdsRewardReceived != null)
			{
				onAdsRewardReceived(product, count);
			}
		}
	}
}
