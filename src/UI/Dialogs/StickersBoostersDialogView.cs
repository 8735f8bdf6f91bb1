/*
 * View for the stickers booster. Initialize fills the price caption, gives each slot its sticker
 * group with a start delay that grows by slot, and hides rows with no active slot; once the whole
 * reveal time has passed, it shows the buy button. Buying pauses in-game sticker notifications and
 * runs the dialog's BuyStickers task. Uncover then reveals the received stickers on the filled
 * slots and shows the receive button, and receiving animates the pickup, flies the prizes and
 * initializes again. While the view is shown the coins panel is raised above other UI, and on hide
 * it is pulled back along with the albums button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Kiss.Albums;
using Kiss.Config;
using Kiss.InGameNotification;
using Kiss.Network;
using Kiss.Stats;
using Kiss.Statistics;
using Kiss.UI.Dialogs.StickersBooster;
using Kiss.UI.Effects;
using Kiss.UI.Room;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;
using Kiss.Utils;

namespace Kiss.UI.Dialogs
{
	public class StickersBoostersDialogView : AnimatedAppearDialogView<StickersBoostersDialog>
	{
		#region SerializedFields
		[SerializeField]
		private Button _buyButton;
		[SerializeField]
		private Text _costButtonCaption;
		[SerializeField]
		private Button _receiveButton;
		[SerializeField]
		private List<UnknownSticker> _stickers;
		[SerializeField]
		private List<HorizontalLayoutGroup> _stickersRows;
		[SerializeField]
		private StickerBoosterInfo _stickersInfoPopup;
        
		[Header("Stickers Animation")]
		public StickersAnimationParams stickersAnim;
        /// <summary>
        /// Reveal timing: slot i starts at animationsBeginDelay + i * animationsDelay. The whole
        /// reveal is taken to last the slot count times animationsDelay plus the other two values.
        /// </summary>
        [Serializable]
        public class StickersAnimationParams
        {
            public AnimationCurve rotateCurve;
            public AnimationCurve upDownCurve;
            public float animationTime;
            public float animationsBeginDelay;
            public float animationsDelay;
        }

		[Header("Help")]
		[SerializeField]
		private PopupWithArrow _helpPopup;
		[SerializeField]
		private RectTransform _helpTargetRect;
        #endregion

        #region fields
        /// <summary>
        /// Flight coroutine started by the receive button. It is kept so OnHide can stop it, and
        /// its completion callback clears it.
        /// </summary>
        private Coroutine _stickersAnimation;
        private InGameNotificationController _inGameNotificationController;
		#endregion

		#region Public Functions
        public void Initialize (bool firstTime, InGameNotificationController inGameNotificationController)
		{                
            _inGameNotificationController = inGameNotificationController;
            _costButtonCaption.text = LocalizationData.instance.GetString("unity_stickers_booster_dialog_buy", "Buy for {amount}")
                .Replace("{amount}", ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.stickersBoosters.coins.ToString());
			for (int i = 0; i < _stickers.Count; i++)
			{
				// Slots beyond the booster's sticker groups get null; for example, 6 slots and 4
				// groups leave slots 4 and 5 with null.
				if (i < ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.stickersBoosters.stickers.Count)
				{
					_stickers[i].Initialize(ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.stickersBoosters.stickers[i].stickers,
						stickersAnim.animationsBeginDelay + (i * stickersAnim.animationsDelay),
						firstTime);
				}
				else
				{
					_stickers[i].Initialize(null, 0, firstTime);
				}
			}

			// A row stays visible only if some slot in it is active after the slot setup above, so
			// this loop has to run after that setup.
			foreach (var row in _stickersRows)
			{
				bool isRowActive = false;
                foreach (Transform stickerPos in row.transform)
                {
                    if (stickerPos.gameObject.activeSelf)
                    {
                        isRowActive = true;
                        break;
                    }
                }
				row.gameObject.SetActive(isRowActive);
			}

			// When firstTime is false the buttons keep their state until the delayed reset below.
			if (firstTime)
			{
				_receiveButton.gameObject.SetActive(false);
				_buyButton.gameObject.SetActive(true);
			}

			// For example, 4 groups with animationsDelay 0.2, begin delay 0.5 and animationTime 1
			// reset the buttons after 4*0.2 + 0.5 + 1 = 2.3.
			float animationTime = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.stickersBoosters.stickers.Count * stickersAnim.animationsDelay + stickersAnim.animationsBeginDelay + stickersAnim.animationTime;
			CoroutinesHost.DelayedInvoke(animationTime, () =>
			{
				_receiveButton.interactable = true;
				_receiveButton.gameObject.SetActive(false);
				_buyButton.gameObject.SetActive(true);
			});
		}

        public IEnumerator Uncover(List<StickerWithRarity> stickers)
        {
            // Only slots that currently hold a sticker group receive stickers, filled in slot
            // order.
            List<UnknownSticker> unusedStickers = new List<UnknownSticker>();
			foreach (var unknownSticker in _stickers)
			{
				if (unknownSticker.stickers != null)
				{
					unusedStickers.Add(unknownSticker);
				}
            }

            for (int i = 0; i < stickers.Count; i++)
            {
				// Needs at least as many filled slots as received stickers; otherwise
				// unusedStickers[0] throws.
				var unknownSticker = unusedStickers[0];
				unusedStickers.Remove(unknownSticker);
				unknownSticker.Uncover(stickers[i], i * stickersAnim.animationsDelay);
				// The notification controller's animation is suppressed for each received sticker
				// id.
				_inGameNotificationController.PreventStickerAnimation(stickers[i].id);
            }
            
			float animationTime = stickers.Count * stickersAnim.animationsDelay + stickersAnim.animationsBeginDelay + stickersAnim.animationTime;
            yield return new WaitForSeconds(animationTime);
            // Resumes the notifications that OnBuyPressed paused, once the reveal time has passed.
            _inGameNotificationController.stickersAnimationsPaused = false;

            _receiveButton.gameObject.SetActive(true);
            _buyButton.gameObject.SetActive(false);
        }
        
        public void ShowStickersPopup(Rect rect, string name, IEnumerable<int> stickers)
		{
		}

		public void OnBuyPressed()
		{
			// The button stays disabled until the task completes or fails. On failure
			// notifications also resume here; on success Uncover resumes them.
			_buyButton.interactable = false;
            _inGameNotificationController.stickersAnimationsPaused = true;
			var task = new FunctionalTask(_model.BuyStickers); 
			task.onCompleted += delegate
			{
				_buyButton.interactable = true;
			};
			task.onFailed += delegate(string err)
			{
				_buyButton.interactable = true;
				_inGameNotificationController.stickersAnimationsPaused = false;
			};
			task.Start();
		}

		public void OnReceivePressed()
		{
            Statistic.Send(Statistics.LogKeys.stickersBoostersReceive);
            
			_receiveButton.interactable = false;

            foreach (var sticker in _stickers)
            {
				sticker.AnimatePickup();
            }

            _stickersAnimation = SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Flush(() =>
			{
				_stickersAnimation = null;
			});

			// Re-initialization waits 0.2 for each filled slot, so 3 filled slots wait 0.6, then
			// resets the slots with firstTime false.
			CoroutinesHost.DelayedInvoke(_stickers.Sum(x => x.stickers != null ? 0.2f : 0f), () => Initialize(false, _inGameNotificationController));

			if (AlbumsButton.instance != null)
			{
				SingletonMonoBehaviour<UIManager>.instance.BringUIToTop(AlbumsButton.instance.gameObject);
			}
		}

		public void ShowHelp()
		{
			Statistic.Send(LogKeys.stickersBoostersHelpView);
			_helpPopup.Show(_helpTargetRect.GetScreenRect());
		}
		#endregion

		#region CallbacksFromDialogManager
		public override void OnShow()
		{
			base.OnShow();
			if (CoinsPanel.currentVisible != null)
			{
				SingletonMonoBehaviour<UIManager>.instance.BringUIToTop(CoinsPanel.currentVisible.gameObject);
			}
		}

		public override void OnHide()
		{
			base.OnHide();
			// Stops the flight if the view hides mid-animation, so it doesn't keep running after
			// the dialog closes.
			if (_stickersAnimation != null)
			{
				CoroutinesHost.StopCoroutine(_stickersAnimation);
				_stickersAnimation = null;
			}

			if (CoinsPanel.currentVisible != null)
			{
				SingletonMonoBehaviour<UIManager>.instance.PullUIBack(CoinsPanel.currentVisible.gameObject);
			}

			// The albums button raised in OnReceivePressed is lowered here.
			if (AlbumsButton.instance != null)
			{
				SingletonMonoBehaviour<UIManager>.instance.PullUIBack(AlbumsButton.instance.gameObject);
			}
		}
		#endregion
	}
}
