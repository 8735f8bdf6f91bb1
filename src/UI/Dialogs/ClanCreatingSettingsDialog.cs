/*
 * Settings dialog for founding a clan, together with the error keys and callback holder it uses.
 * The view is set up before the base show, with the in-game notification controller and any
 * ClanSettingData. SwitchEmblem opens the emblem chooser over every configured icon and feeds the
 * choice back to the view. CreateClan checks the name, creates the clan, then opens the clan
 * screen; at the first failure it stops and shows an error on the view.
 */
using System.Collections;
using System.Collections.Generic;
using Kiss.Config;
using Kiss.UI.Clans;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Dialogs
{
    /// <summary>
    /// Keys passed to the view's ShowServerError.
    /// </summary>
    public class ClanCreateJoinErrors
    {
        public static string duplicateClanName = "duplicate_clan_name_error";
        public static string alreadyInClan = "already_in_clan_error";
        public static string notEnoughMoney = "not_enough_money_error";

        public static string clanCooldown = "clan_cooldown_error";
        public static string createFailed = "create_error";
    }

    public class ClanSettingData
    {
        /// <summary>
        /// The arguments are the emblem id, the description and the private flag, in that order.
        /// </summary>
        public System.Action<int /* emblem id */, string /* description */, bool /* private */ > onSaveSettingButtonPressed;
    }

    [DialogResource("ClanCreatingSettingsDlg", typeof (ClanCreatingSettingsDialogView))]
    public class ClanCreatingSettingsDialog : ADialogWithStatistics<ClanCreatingSettingsDialogView>
    {
        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            // Null when the parameter is absent or of another type; the view then gets null
            // settings.
            ClanSettingData settingData = parameter as ClanSettingData;

            if (settingData != null)
            {
                _view.Initialize(_game.inGameNotificationController, settingData);
            }
            else
            {
                _view.Initialize(_game.inGameNotificationController, null);
            }

            // Unlike the other dialogs here, the view is initialized before the base show runs.
            yield return base.OnShow(state, parameter);
        }

        public void SwitchEmblem()
        {
            List<EmblemData> availableIcons = new List<EmblemData>();

            foreach (var icon in SingletonMonoBehaviour<GameConfig>.instance.clans.availableIcons)
            {
                // Each configured icon becomes a selectable emblem.
                availableIcons.Add(new EmblemData() { icon = icon });
            }

            var emblemChosingData = new ClanEmblemChoosingData
            {
                FreeEmblemsForChoosing = availableIcons,
                onButtonPressed = (emblem) =>
                {
                    // Picking an emblem closes the chooser and applies the icon id to the settings
                    // view.
                    SingletonMonoBehaviour<UIManager>.instance.HideDialog<ClanEmblemChoosingDialog>();
                    _view.SetEmblemId(emblem.icon);
                }
            };

            SingletonMonoBehaviour<UIManager>.instance.ShowDialog<ClanEmblemChoosingDialog>(emblemChosingData);
        }

        public IEnumerator CreateClan(ProgressState state, string name, string description, bool isPrivate, int emblemId)
        {
										// check name of clan on duplicats
            ProgressWithResultState<bool> checkNameState = state.SubProgressWithResult<bool>(0.3f);
            // The name check takes 30% of the progress and clan creation the remaining 70%.
            yield return state.SafeContinue(_game.clans.CheckClanName(checkNameState, name));
            // A failed check and a taken name both report duplicateClanName.
            if (checkNameState.isFailed || !checkNameState.result)
            {
                _view.ShowServerError(ClanCreateJoinErrors.duplicateClanName);
                yield break;
            }

										// then creates clan
            ProgressState createClanState = state.SubProgress(0.7f);
            yield return state.SafeContinue(_game.clans.CreateClan(createClanState, isPrivate, name, description, emblemId));
            if (createClanState.isFailed)
            {
                // Shows the server's own error from the creation step.
                _view.ShowServerError(createClanState.error);
                yield break;
            }

										// show clan screen
            var task = new FunctionalTask(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<ClanScreen>);
            // The flag is true only when the clan screen is not cached yet.
            SingletonMonoBehaviour<LoadingScreen>.instance.Show(task, !SingletonMonoBehaviour<UIManager>.instance.IsScreenCached<ClanScreen>());
            _view.Hide();

            // The state is completed only on this success path; the failure paths above return
            // early.
            state.Complete();
        }
    }
}
