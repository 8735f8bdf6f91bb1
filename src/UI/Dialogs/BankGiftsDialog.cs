/*
 * Dialog for bonus-pack gift rewards. The show parameter is kept as the reward and passed to the
 * view. When the player collects, AddGiftsToPlayerProfileFromBonusPack looks up each gift id in
 * the game config and adds the stated count to the profile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Kiss.Config;
using Kiss.Network.Events;
using Kiss.Utils;
using Mellemex.Utils;
using Kiss.UI.Effects;
using Kiss.Statistics;
using Kiss.UI.Leagues;

namespace Kiss.UI.Dialogs
{
    [DialogResource("BankGiftsDlg", typeof (BankGiftsDialogView))]
    public class BankGiftsDialog : ADialogWithStatistics<BankGiftsDialogView>
    {
        PackBonusRewards _reward;

        public override bool queued { get { return false; } }

        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            yield return state.SafeContinue(base.OnShow(state, parameter));

            // A parameter of another type leaves _reward null.
            _reward = parameter as PackBonusRewards;
            
            _view.Initialize(_reward);
        }

        public void AddGiftsToPlayerProfileFromBonusPack()
        {
            foreach (var item in _reward.gifts)
            {
                var gift = SingletonMonoBehaviour<GameConfig>.instance.gifts.Find(item.giftId);
                if (gift == null)
                {
                    // Gifts missing from the config are logged and skipped, so the remaining gifts
                    // are still added.
                    Debug.LogError("Cant add bank prize gift: " + item.giftId + " - not found in config");
                    continue;
                }
                _game.playerStats.profile.AddGifts(gift, (int)item.count, 0);
            }
        }
        
    }
}
