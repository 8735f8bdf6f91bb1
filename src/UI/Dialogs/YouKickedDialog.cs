/*
 * Handles the dialog shown when another player kicks the user. SaveFromKick pays for staying,
 * using an owned kick product first and otherwise coins. It then starts the room controller's
 * KickSaveUser task with the profile's user id. If that task fails, the local payment is undone.
 * OnShow finishes the base show before passing the kicker's profile to the view and playing a beat
 * sound.
 */
using System.Collections;
using Kiss.Audio;
using Kiss.Config;
using Kiss.Player;
using Kiss.Stats;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
	[DialogResource("YouKickedDlg",typeof(YouKickedDialogView))]
	public class YouKickedDialog : ADialogWithStatistics<YouKickedDialogView>
	{
		public void SaveFromKick()
		{
			Statistic.Send(Statistics.LogKeys.roomDialogKickSaveClick);
			// This holds the undo step for whichever payment is made. SubstractProduct replaces it
			// through its out parameter, and the coin branch sets its callback.
			RevertAction revert = new RevertAction();
			ProfileReadOnly profile = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile;
			if (profile != null && profile.GetProductsAmount(ProductType.Kick) > 0)
			{
				_game.playerStats.SubstractProduct(ProductType.Kick, 1, out revert);
			}
			else
			{
				// Example: price 50 and balance 30 give a missing amount of 20, which is passed to
				// the not-enough-money dialog. No request is sent in that case.
				if (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.money < (ulong)SingletonMonoBehaviour<GameConfig>.instance.kickSavePrice)
				{
					ulong missingAmount = (ulong)SingletonMonoBehaviour<GameConfig>.instance.kickSavePrice - ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.money;
					SingletonMonoBehaviour<KissUI>.instance.ShowNotEnoughMoneyDialog(NotEnoughMoneyReason.TrySaveFromKick, missingAmount);
					return;
				}
				else
				{
					// Coins are taken locally before the request. The revert callback adds the
					// same configured price back if the task reports failure.
					_game.playerStats.money.local -= (ulong)SingletonMonoBehaviour<GameConfig>.instance.kickSavePrice;
					revert.revert = () =>
					{
						_game.playerStats.money.local += (ulong)SingletonMonoBehaviour<GameConfig>.instance.kickSavePrice;
					};
				}
			}

			FunctionalTaskWithParameter<ulong> task = new FunctionalTaskWithParameter<ulong>(_game.roomController.KickSaveUser, profile.userId);
			task.onFailed += (error) =>
			{
				revert.ApplyRevert();
			};
			task.Start();
		}

		public override IEnumerator OnShow(ProgressState state, object parameter = null)
		{
			yield return state.SafeContinue(base.OnShow(state, parameter));

			if (parameter != null)
			{
				// A parameter that is not a profile reaches SetKicked as null.
				_view.SetKicked(parameter as ProfileReadOnly);
			}

			GameAudio.instance.PlaySound(GameAudio.SoundTypes.beat);
		}
	}
}
