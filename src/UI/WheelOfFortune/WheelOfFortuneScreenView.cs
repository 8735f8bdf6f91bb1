/*
 * Screen view for the wheel of fortune. It shows the spin counter, spin button, buy packs and
 * free-spin timer, and runs spins through the view model. A spin starts in OnSpinPressed, from the
 * button or the wheel's onWheelRotated event, and runs _viewModel.SpinWheel as a FunctionalTask.
 * OnSpinStarted and OnSpinResultReceived drive the wheel animation, and OnSpiningStopped reads the
 * sector stored by OnSpinResultReceived to animate the prize. OnShow subscribes to wheel, timer
 * and advertising events and OnHide removes the same handlers, so the two must stay paired.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Kiss.Config;
using Kiss.Stats;
using Kiss.UI.Effects;
using Kiss.Utils;
using Mellemex.Utils;
using Kiss.Network;
using Kiss.InGameNotification;
using Kiss.Advertisement;

namespace Kiss.UI.WheelOfFortune
{
	public class WheelOfFortuneScreenView : AScreenView<WheelOfFortuneScreen>
	{
		[SerializeField] private Timer _freeSpinTimer;
		[SerializeField] private GameObject _freeSpinButton;
		[SerializeField] private HorizontalLayoutGroup _buyItemsContainer;
		[SerializeField] private WheelBuyItem _buyItemPrefab;
		[SerializeField] private WheelOfFortune _wheel;
		[SerializeField] private Button _spinButton;
		[SerializeField] private GameObject _spinButtonIconWheel;
		[SerializeField] private ImageEx _freeSpinIcon;
		[SerializeField] private WheelSpinsPanel _spinsPanel;
		[SerializeField] private CoinsPanel _coinsPanel;

		private List<WheelBuyItem> _packsOnScreen = new List<WheelBuyItem>();
		private WheelSector _spinSectorPrize;
		private GameObject _spinSector;
		private Text _spinButtonLabel;

		public void OnCoinsButtonPressed()
		{
			_viewModel.GoToCoinsShop("fromWheel");
		}

		public void OnBackButtonPressed()
		{
			_viewModel.GoPrevScreen();
		}

		public void Initialize(IInGameNotificationController inGameNotificationController)
		{
			_wheel.Initialize(inGameNotificationController);
		}
		
		public void OnSpinPressed()
		{
			// With no spins left, a rewarded video plays if the wheel_of_fortune ad point is
			// active and an ad is loaded; otherwise the wheel shows its no-spins feedback.
			if (_spinsPanel.value <= 0)
			{
				if (SingletonMonoBehaviour<Advertising>.instance.IsAdPointActive("wheel_of_fortune") && SingletonMonoBehaviour<Advertising>.instance.IsVideoAdsLoaded())
				{
                    SingletonMonoBehaviour<Advertising>.instance.ShowVideoAds("wheel_of_fortune");
				}
				else
				{
					_wheel.OnHaventSpins();
				}
				return;
			}

			// The coins panel is set manually from here on; OnFlyWheelFinished writes the player's
			// money into it after the prize animation.
			_coinsPanel.WillManuallyChangeValue();
			new FunctionalTask(_viewModel.SpinWheel).Start();
		}

		public void OnSpinStarted()
		{
			_spinsPanel.WillManuallyChangeValue();
			// The displayed counter is decremented locally. The button stays disabled, because
			// CheckButtonLabel returns early while the wheel is spinning.
			_spinsPanel.value--;
			_spinButton.interactable = false;
			_wheel.BeginSpinning();
		}

		public void OnSpinResultReceived(bool success, int result)
		{
			_wheel.EndSpinning(result);
			_spinSectorPrize = null;
			_spinSector = null;
			// The result indexes both the wheel config and the wheel's sectors. An index outside 0
			// to Count-1, such as -1, leaves both null, so OnSpiningStopped only refreshes the
			// button.
			if (result < SingletonMonoBehaviour<GameConfig>.instance.wheelConfig.Count && result >= 0)
			{
				_spinSectorPrize = SingletonMonoBehaviour<GameConfig>.instance.wheelConfig[result];
				_spinSector = _wheel.sector[result];
			}
		}

		public void OnItemsBought(int amount)
		{
			_spinsPanel.WillManuallyChangeValue();
		}

		public void OnFreeSpinButtonPressed()
		{
			SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Animate(ProductType.WheelOfFortune, _freeSpinIcon.rectTransform, 1, null, null);
			SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Flush(null, OnFlyWheelFinished);
			// The flying icon stands for one spin and lands on OnFlyWheelFinished, while the view
			// model's free-spin task runs alongside it.
			new FunctionalTask(_viewModel.AddFreeSpinTask).Start();
		}

		public void SetFreeSpinElement()
		{
			// A free spin is available only when the remaining time is exactly 0, and the button
			// and timer are always shown as opposites.
			bool isFreeSpinAvailable = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.leftTimeForFreeSpin == 0;

			_freeSpinButton.SetActive(isFreeSpinAvailable);
			_freeSpinTimer.gameObject.SetActive(!isFreeSpinAvailable);

			if (!isFreeSpinAvailable)
			{
				ConfigureFreeSpinTimer();
			}
		}

		private void Awake()
		{
			// Passing true finds the label even if it is inactive at that moment.
			_spinButtonLabel = _spinButton.GetComponentInChildren<Text>(true);
		}

		protected override void OnShow()
		{
			_spinsPanel.UpdateValue();
			CheckButtonLabel();
			SetFreeSpinElement();
			UpdateBuyItems();
			_wheel.Regenerate();
			_wheel.onWheelRotated += OnSpinPressed;
			_wheel.onSpinningStopped += OnSpiningStopped;
			_freeSpinTimer.onTimerEnded += OnFreeSpinTimerEnd;
			Advertising.instance.onAdsVideoLoaded += OnAdsVideoLoaded;
			Advertising.instance.onAdsRewardReceived += OnAdsRewardReceived;
		}

		protected override void OnHide()
		{
			_spinsPanel.CancelManualChanging();
			_coinsPanel.PullBack();
			FlyingPrizesAnimator.instance.Clear();
			_wheel.onWheelRotated -= OnSpinPressed;
			_wheel.onSpinningStopped -= OnSpiningStopped;
			_freeSpinTimer.onTimerEnded -= OnFreeSpinTimerEnd;
			Advertising.instance.onAdsVideoLoaded -= OnAdsVideoLoaded;
			Advertising.instance.onAdsRewardReceived -= OnAdsRewardReceived;
			base.OnHide();
		}

		private void OnBuyItemPressed(int count, int cost, RectTransform rt)
		{
			// The flying animation plays only when the purchase succeeds.
			if (_viewModel.BuySpins(count, cost))
			{
				SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Animate(ProductType.WheelOfFortune, rt, count, null, null);
				SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Flush(null, OnFlyWheelFinished);
			}
		}

		private void OnAdsVideoLoaded()
		{
			CheckButtonLabel();
		}

		private void OnAdsRewardReceived(ProductType type, ulong count)
		{
			// Only wheel-spin rewards can change the spin count, so other rewards leave the button
			// alone.
			if (type == ProductType.WheelOfFortune)
			{
				CheckButtonLabel();
			}
		}

		private void CheckButtonLabel()
		{
			if (_wheel.isSpinning)
			{
				return;
			}
			if (_spinsPanel.value > 0)
			{
				_spinButtonLabel.text = LocalizationData.instance.GetString("spin_wheel", "Spin wheel");
				_spinButton.interactable = true;
				_spinButtonIconWheel.SetActive(false);
			}
			else if (SingletonMonoBehaviour<Advertising>.instance.IsAdPointActive("wheel_of_fortune"))
			{
				// With no spins the button becomes a watch-video offer that is usable only once an
				// ad is loaded; OnAdsVideoLoaded calls back here to enable it.
				_spinButtonLabel.text = LocalizationData.instance.GetString("ads_bonus", "For view");
				_spinButton.interactable = SingletonMonoBehaviour<Advertising>.instance.IsVideoAdsLoaded();
				_spinButtonIconWheel.SetActive(true);
			}
			else
			{
				// No spins and no active ad point leave the button disabled.
				_spinButtonLabel.text = LocalizationData.instance.GetString("spin_wheel", "Spin wheel");
				_spinButton.interactable = false;
				_spinButtonIconWheel.SetActive(false);
			}
		}

		private void OnFlyWheelFinished()
		{
			_coinsPanel.value = (long)ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.money;

			// Unity's overloaded equality makes a destroyed view compare equal to null, so the
			// label is refreshed only while the view still exists.
			if (this != null)
			{
				CheckButtonLabel();
			}
		}

		private void OnSpiningStopped()
		{
			if ((_spinSectorPrize == null) || (_spinSector == null))
			{
				CheckButtonLabel();
				return;
			}

			ProductType prizeType = (ProductType)_spinSectorPrize.type;
			ImageEx prizeIcon = _spinSector.GetComponentInChildren<ImageEx>();
			int prizeCount = _spinSectorPrize.count;

			if (prizeType == ProductType.Coins)
			{
				// Only coin prizes of exactly 100 or 1000 can trigger an interstitial, and only
				// when that ad point is active and its probability check passes.
				if ((prizeCount == 100) || (prizeCount == 1000))
				{
					if (Advertising.instance.IsAdPointActive("interstitial_wheel_prize") && Advertising.instance.CheckAdProbability("interstitial_wheel_prize"))
					{
						Advertising.instance.ShowStaticAds("interstitial_wheel_prize");
					}
				}
			}

			// The prize flies from the won sector's icon; once it lands, OnFlyWheelFinished
			// updates the coins and re-enables the button.
			SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Animate(prizeType, prizeIcon.rectTransform, prizeCount, null, null);
			SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Flush(null, OnFlyWheelFinished);
		}

		private void UpdateBuyItems()
		{
			// Existing buy items are hidden and pooled before the packs are laid out again.
			foreach (Transform child in _buyItemsContainer.transform)
			{
				var item = child.GetComponent<WheelBuyItem>();
				if (item != null)
				{
					_packsOnScreen.Add(item);
					item.gameObject.SetActive(false);
				}
			}
			if (SingletonMonoBehaviour<GameConfig>.instance.wheelProduct != null)
			{
				foreach (var productPack in SingletonMonoBehaviour<GameConfig>.instance.wheelProduct.packs)
				{
					WheelBuyItem item = null;
					if (_packsOnScreen.Count > 0)
					{
						// Items are reused from the end of the pool and moved to the last sibling,
						// so layout order follows config order. With three pooled items and two
						// packs, one item stays hidden.
						item = _packsOnScreen[_packsOnScreen.Count - 1];
						_packsOnScreen.RemoveAt(_packsOnScreen.Count - 1);
						item.gameObject.SetActive(true);
						item.transform.SetAsLastSibling();
					}
					else
					{
						item = Instantiate(_buyItemPrefab.gameObject, _buyItemsContainer.transform).GetComponent<WheelBuyItem>();
					}
					item.Initialize(productPack.count, productPack.cost, OnBuyItemPressed);
				}
			}
		}
		
		private void ConfigureFreeSpinTimer()
		{
			ulong time = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.leftTimeForFreeSpin;
			ulong now = DateUtils.TimeNowUnixTimestamp();
			ulong periodSeconds = 3600UL * SingletonMonoBehaviour<GameConfig>.instance.wheelPeriodHours;
			
			if (time < now)
			{
				while(time >= now)
				{
					time += periodSeconds;
				}
			}

			// The remaining-time value is treated as a Unix timestamp and converted to the timer's
			// end time.
			_freeSpinTimer.endTime = DateUtils.ConvertToDateTime(time);
		}

		private void OnFreeSpinTimerEnd()
		{
			_freeSpinButton.SetActive(true);
			_freeSpinTimer.gameObject.SetActive(false);
		}
	}
}
