/*
 * Drives the clan screen: it loads a clan, fills the paired view with it and its chat, and keeps
 * both current from live clan, translation and league events while shown. OnShowing wires view
 * callbacks and subscribes to events, then loads the clan (another clan when the screen parameter
 * is an int id, otherwise the player's own clan) before the chat, because the chat step reads the
 * clan stored by the first. User actions such as joining, leaving, kicking, saving settings or
 * sending chat run as coroutine tasks that call the clan service and then reload the player's own
 * clan so the view matches the server. OnHiding drops every subscription that OnShowing added.
 */
using System.Collections;
using Kiss.Clans;
using Kiss.Network;
using Kiss.Player;
using Kiss.Stats;
using Kiss.UI.Common;
using Kiss.UI.Dialogs;
using Kiss.UI.PlayerProfile;
using Kiss.Utils;
using Newtonsoft.Json.Linq;
using Mellemex.Utils;

namespace Kiss.UI.Clans
{
	[ScreenResource("ClanScreen", typeof(ClanScreenView))]
	public class ClanScreen: AScreenViewModel<ClanScreenView>
	{
		/// <summary>
		/// Clan currently on screen, or null when the last load returned nothing; the chat loader,
		/// the join task and the points handler all read it.
		/// </summary>
		private ClanData _currentClanData;

		/// <summary>
		/// Picks how far back to go: when the previous screen was the clan search screen and the
		/// player is in a clan, ShowPreviousScreen gets 2 instead of 1. Returning true marks the
		/// back press as handled here.
		/// </summary>
		public override bool OnGoBackHandle()
		{
			FunctionalTaskWithParameter<int> task;

			if (SingletonMonoBehaviour<UIManager>.instance.previousScreenType == typeof(ClanSearchScreen)
				&& _game.playerStats.profile != null
				&& _game.playerStats.profile.isInClan
			)
			{
				task = new FunctionalTaskWithParameter<int>(SingletonMonoBehaviour<UIManager>.instance
					.ShowPreviousScreen, 2);
			}
			else
			{
				task = new FunctionalTaskWithParameter<int>(SingletonMonoBehaviour<UIManager>.instance
					.ShowPreviousScreen, 1);
			}

			SingletonMonoBehaviour<LoadingScreen>.instance.Show(task, true, false);

			return true;
		}

		public override IEnumerator OnShowing(ProgressState state, object parameter = null)
		{
			// Every handler added here has a matching removal in OnHiding; adding one without the
			// other leaves this screen reacting after it is hidden.
			_game.clans.onUserJoinReceived += OnUserJoinToClanReceived;
			_game.clans.onClanUserExitReceived += OnClanUserExitReceived;
			_game.clans.onClanChatNewMessageReceived += OnClanChatNewMessageReceived;
			_game.clans.onIncorrectMessageInClanChat += MarkIncorrectMessageInClanChat;
			_game.translatorController.onTranslationReceived += OnTranslateReceived;
			_game.translatorController.onTranslationError += OnTranslationError;

			// The league object may be absent, so the score subscription is made only when it
			// exists; OnHiding repeats the same check.
			if (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.clanLeague != null)
			{
				ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.clanLeague.scoreUpdated +=
					UpdateClanPoints;
			}

			_view.onClanChatMessageSent = ClanChatMessageSent;
			_view.onDeleteParticipaterFromClan = DeleteParticipaterFromClan;
			_view.onShowParticipaterProfile = ShowParticipaterProfile;
			_view.onShowChatParticipaterProfile = ShowParticipaterProfile;
			_view.onLeaveClan = LeaveClan;
			_view.onOptionClan = OptionClan;
			_view.onShowPreviousScreen = ShowPreviousScreen;
			_view.onJoinToClan = JoinToClan;

			// Order matters: InitializationChat decides what to load from _currentClanData, which
			// InitializationClan sets.
			yield return InitializationClan(state, parameter);
			yield return InitializationChat(state);

			// Page 0 of the pager is the chat page, so the chat tutorial is checked only when that
			// page is showing.
			if (_view.horizontalPager.currentPage == 0)
			{
				_view.chatView.CheckTutorial(_view.transform);
			}

			CheckDailyTaskTrigger();
			state.Complete();
		}

		public override IEnumerator OnHiding(ProgressState state)
		{
			_game.clans.onUserJoinReceived -= OnUserJoinToClanReceived;
			_game.clans.onClanUserExitReceived -= OnClanUserExitReceived;
			_game.clans.onClanChatNewMessageReceived -= OnClanChatNewMessageReceived;
			_game.clans.onIncorrectMessageInClanChat -= MarkIncorrectMessageInClanChat;
			_game.translatorController.onTranslationReceived -= OnTranslateReceived;
			_game.translatorController.onTranslationError -= OnTranslationError;

			if (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.clanLeague != null)
			{
				ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.clanLeague.scoreUpdated -=
					UpdateClanPoints;
			}

			return base.OnHiding(state);
		}

		/// <summary>
		/// Sends a fire-and-forget backend trigger for opening the clan screen when daily tasks are
		/// enabled; the reply is not waited for.
		/// </summary>
		private void CheckDailyTaskTrigger()
		{
			if (SingletonMonoBehaviour<Config.GameConfig>.instance.dailyTaskEnabled)
			{
				var request = new DailyTaskTriggerRequest()
				{
					trigger = "clan.main"
				};
				_game.backendConnection.SendServerRequestAsync<DailyTaskTriggerRequest, JObject>(request);
			}
		}

		private IEnumerator InitializationClan(ProgressState state, object parameter)
		{
			// An int parameter is read as another clan's id; anything else, null included, loads
			// the player's own clan.
			if (parameter is int)
			{
				yield return InitializationOtherClan(state, (int)parameter);
			}
			else
			{
				yield return InitializationMyClan(state);
			}
		}

		private IEnumerator InitializationOtherClan(ProgressState state, int clanId)
		{
			var subStateClan = state.SubProgressWithResult<ClanData>(0.5f);
			yield return state.SafeContinue(_game.clans.GetClan(subStateClan, clanId));
			// The result is applied whether or not the request succeeded, so a failed lookup
			// leaves _currentClanData null.
			CheckResultUpdateClan(subStateClan.result);
		}

		private IEnumerator InitializationMyClan(ProgressState state)
		{
			var subStateClan = state.SubProgressWithResult<ClanData>(0.5f);
			yield return state.SafeContinue(_game.clans.GetMyClan(subStateClan));

			// Unlike the other-clan path, a failed request leaves the previous _currentClanData
			// and view untouched.
			if (subStateClan.isSuccess)
			{
				CheckResultUpdateClan(subStateClan.result);
			}
		}

		/// <summary>
		/// Clears the stored clan first so a null result never leaves stale data behind, then
		/// pushes whatever is stored to the view; UpdateClan does nothing for null.
		/// </summary>
		private void CheckResultUpdateClan(ClanData clanData)
		{
			_currentClanData = null;

			if (clanData != null)
			{
				_currentClanData = clanData;
			}

			UpdateClan(_currentClanData);
		}

		private IEnumerator InitializationChat(ProgressState state)
		{
			// With no clan loaded the chat is reset empty; with a foreign clan it is reset with a
			// null list, because history is fetched only for the player's own clan.
			if (_currentClanData == null)
			{
				UpdateChat();
			}
			else
			{
				System.Collections.Generic.List<MessageBody> messages = null;

				if (_currentClanData.id == _game.playerStats.profile.clanId)
				{
					var subStateChat = state.SubProgressWithResult<System.Collections.Generic.List<MessageBody>>(0.5f);
					yield return state.SafeContinue(_game.clans.GetChat(subStateChat));
					messages = subStateChat.result;
				}

				UpdateChat(messages);
			}
		}

		private void UpdateClan(ClanData clanData)
		{
			if (clanData != null)
			{
				// Capacity falls back to 20 when the config has no clans section.
				_view.UpdateClan(clanData,
					_game.playerStats.profile,
					SingletonMonoBehaviour<Config.GameConfig>.instance.clans != null
						? SingletonMonoBehaviour<Config.GameConfig>.instance.clans.maxCapacity
						: 20);
			}
		}

		private void UpdateChat()
		{
			_view.UpdateChat();
		}

		private void UpdateChat(System.Collections.Generic.List<MessageBody> messages)
		{
			_view.UpdateChat(messages);
		}

		private void OnClanChatNewMessageReceived(MessageBody message)
		{
			_view.AddNewMessagesToClanChat(message);
		}

		private void MarkIncorrectMessageInClanChat(MessageBody message)
		{
			_view.MarkIncorrectMessageInClanChat(message);
		}

		/// <summary>
		/// Exit events come from the clan service and cover both voluntary leaves and kicks; the
		/// work runs behind the view's loading indicator.
		/// </summary>
		private void OnClanUserExitReceived(Profile profile, bool isKick)
		{
			_view.ShowLoadingAndStartTask(
				new FunctionalTaskWith2Parameters<Profile, bool>(UserLeaveClan, profile, isKick));
		}

		/// <summary>
		/// When the player who left is the local player and this screen is current, the player is
		/// sent away: back one screen if kicked, or to the clan search screen if they left. For
		/// anyone else the member is removed from the list and the own clan is reloaded for fresh
		/// counts.
		/// </summary>
		private IEnumerator UserLeaveClan(ProgressState state, Profile profile, bool isKick)
		{
			if (profile == null)
			{
				yield break;
			}

			if (_game.playerStats.profile != null && profile.userId == _game.playerStats.profile.userId &&
				SingletonMonoBehaviour<UIManager>.instance.currentScreen.GetType() == typeof(ClanScreen))
			{
				if (isKick)
				{
					SingletonMonoBehaviour<UIManager>.instance.ShowPreviousScreen();
				}
				else
				{
					var task = new FunctionalTask(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<ClanSearchScreen>);

					// The loading screen is told whether the search screen still needs to be
					// built, based on whether it is cached.
					SingletonMonoBehaviour<LoadingScreen>.instance.Show(task,
						!SingletonMonoBehaviour<UIManager>.instance.IsScreenCached<ClanSearchScreen>(), false);
				}

				yield break;
			}

			_view.RemoveParticipant(profile);
			yield return InitializationMyClan(state);
		}

		private void OnUserJoinToClanReceived(Profile profile)
		{
			_view.ShowLoadingAndStartTask(new FunctionalTaskWithParameter<Profile>(JoinToClan, profile));
		}

		/// <summary>
		/// Ignores join events for the local player and events that arrive while no profile or clan
		/// is known; otherwise adds the member with owner rights passed through and reloads the
		/// clan.
		/// </summary>
		private IEnumerator JoinToClan(ProgressState state, Profile profile)
		{
			if (profile == null || _game.playerStats.profile == null || _game.playerStats.clan == null ||
				profile.userId == _game.playerStats.profile.userId)
			{
				yield break;
			}

			_view.AddParticipant(profile, _game.playerStats.clan.ownerId,
				_game.playerStats.profile.userId == _game.playerStats.clan.ownerId);
			yield return InitializationMyClan(state);
		}

		private void JoinToClan()
		{
			_view.ShowLoadingAndStartTask(new FunctionalTask(JoinToClan));
		}

		/// <summary>
		/// Requires _currentClanData to be set by an earlier load, since its id names the clan to
		/// join. On failure only the cooldown error gets a dialog; on success both clan and chat
		/// are reloaded so the screen switches to member mode.
		/// </summary>
		private IEnumerator JoinToClan(ProgressState state)
		{
			yield return state.SafeContinue(_game.clans.Join(state, _currentClanData.id));

			if (state.isFailed)
			{
				if (state.error == ClanCreateJoinErrors.clanCooldown)
				{
					SingletonMonoBehaviour<KissUI>.instance.ShowClanCooldownErrorDialog();
				}
			}
			else
			{
				Statistic.Send(Statistics.LogKeys.clanJoined);
				yield return InitializationMyClan(state);
				yield return InitializationChat(state);
			}
		}

		private void ShowPreviousScreen()
		{
			OnGoBackHandle();
		}

		private void ClanChatMessageSent(string message)
		{
			FunctionalTaskWithParameter<string> ftask;

			ftask = new FunctionalTaskWithParameter<string>(ClanChatMessageSent, message);
			ftask.Start();
		}

		/// <summary>
		/// The message timestamp is Time.time cast to ulong, so it is whole seconds since start,
		/// for example 12.7 becomes 12.
		/// </summary>
		private IEnumerator ClanChatMessageSent(ProgressState state, string message)
		{
			yield return state.SafeContinue(_game.clans.SendMessageToChat(state,
				new MessageBody(message, (ulong)UnityEngine.Time.time, _game.playerStats.profile,
					SingletonMonoBehaviour<Config.GameConfig>.instance.translatorLang)));
		}

		/// <summary>
		/// Asks for confirmation first; the dialog text takes the user's first name in place of
		/// {name}, and only Yes starts the removal task.
		/// </summary>
		private void DeleteParticipaterFromClan(Profile user)
		{
			var clanRemoveParticipaterData = new ClanRemoveParticipaterData
			{
				title = LocalizationData.instance.GetString("clan_remove_participants", "Removing of participants"),
				description = LocalizationData.instance.GetString(
					"clan_remove_participants_description", "Are you sure you want to remove {name} from the club?")
					.Replace("{name}", user.firstName),
				buttonYes = LocalizationData.instance.GetString("yes", "Yes"),
				buttonNo = LocalizationData.instance.GetString("no", "No"),
				onButtonNoPressed = () =>
				{
					SingletonMonoBehaviour<UIManager>.instance.HideDialog<ClanRemoveParticipaterMessageDialog>();
				},
				onButtonYesPressed = () =>
				{
					_view.ShowLoadingAndStartTask(
						new FunctionalTaskWithParameter<Profile>(DeleteParticipaterFromClan, user));
				}
			};

			SingletonMonoBehaviour<UIManager>.instance.ShowDialog<ClanRemoveParticipaterMessageDialog>(
				clanRemoveParticipaterData);
		}

		/// <summary>
		/// The member is removed from the view before the server call, so the list changes at once;
		/// the clan is reloaded only if removal succeeds.
		/// </summary>
		private IEnumerator DeleteParticipaterFromClan(ProgressState state, Profile user)
		{
			SingletonMonoBehaviour<UIManager>.instance.HideDialog<ClanRemoveParticipaterMessageDialog>();
			_view.RemoveParticipant(user);
			var subStateRemove = state.SubProgress(0.5f);
			yield return state.SafeContinue(_game.clans.RemoveUser(subStateRemove, user.userId));

			if (subStateRemove.isSuccess)
			{
				Statistic.Send(Statistics.LogKeys.clanRemoved, user.userId.ToString(), string.Empty);
				yield return InitializationMyClan(state);
			}
		}

		/// <summary>
		/// Two overloads exist because the members list supplies full profiles while chat entries
		/// supply ShortProfileReadOnly; both open the same profile screen.
		/// </summary>
		private void ShowParticipaterProfile(Profile userProfile)
		{
			Statistic.Send(Statistics.LogKeys.profileOpen, string.Empty, "fromClan");
			var ftask = new FunctionalTaskWithParameter<object>(SingletonMonoBehaviour<UIManager>.instance
				.ShowScreenAsync<ProfileScreen>, userProfile);

			SingletonMonoBehaviour<LoadingScreen>.instance.Show(ftask,
				!SingletonMonoBehaviour<UIManager>.instance.IsScreenCached<ProfileScreen>(), false);
		}
		private void ShowParticipaterProfile(ShortProfileReadOnly userProfile)
		{
			Statistic.Send(Statistics.LogKeys.profileOpen, string.Empty, "fromClan");
			var ftask = new FunctionalTaskWithParameter<object>(SingletonMonoBehaviour<UIManager>.instance
				.ShowScreenAsync<ProfileScreen>, userProfile);

			SingletonMonoBehaviour<LoadingScreen>.instance.Show(ftask,
				!SingletonMonoBehaviour<UIManager>.instance.IsScreenCached<ProfileScreen>(), false);
		}

		/// <summary>
		/// Builds the leave dialog in two forms. A non-owner only confirms. The owner gets a list
		/// of every other member as candidates for ownership, for example 3 members give 2
		/// candidates, and a different description key when fewer than 2 members remain.
		/// </summary>
		private void LeaveClan()
		{
			var data = new Kiss.UI.Dialogs.ClanLeaveDialogData
			{
				title = Kiss.Utils.LocalizationData.instance.GetString("clan_leave", "Leave the club"),
				onButtonPressed = LeaveAndGoToClanFind
			};

			if (_game.playerStats.clan.ownerId != _game.playerStats.profile.userId)
			{
				data.description =
					Kiss.Utils.LocalizationData.instance.GetString("clan_leave_description", "Are you sure?");
				data.button = Kiss.Utils.LocalizationData.instance.GetString("leave", "Leave");
			}
			else
			{
				data.description =
					Kiss.Utils.LocalizationData.instance.GetString(
						_game.playerStats.clan.users.Count < 2
							? "clan_leave_description_new_owner_last"
							: "clan_leave_description_new_owner",
						"Are you sure?");
				data.button = Kiss.Utils.LocalizationData.instance.GetString("confirm", "Confirm");
				var list = new System.Collections.Generic.List<Profile>(_game.playerStats.clan.users.Count - 1);

				foreach (var profile in _game.playerStats.clan.users)
				{
					if (profile.userId == _game.playerStats.profile.userId)
					{
						continue;
					}

					list.Add(profile);
				}

				data.playersForOwnerPosition = list;
			}

			SingletonMonoBehaviour<UIManager>.instance.ShowDialog<Kiss.UI.Dialogs.ClanLeaveDialog>(data);
		}

		private void LeaveAndGoToClanFind(Profile profileOfNewOwner)
		{
			SingletonMonoBehaviour<UIManager>.instance.HideDialog<Kiss.UI.Dialogs.ClanLeaveDialog>();

			_view.ShowLoadingAndStartTask(new FunctionalTaskWithParameter<Profile>(LeaveAndGoToClanFind,
				profileOfNewOwner));
		}

		/// <summary>
		/// Ownership is handed over before leaving, and only when the dialog returned a new owner;
		/// both calls share one progress state.
		/// </summary>
		private IEnumerator LeaveAndGoToClanFind(ProgressState state, Profile profileOfNewOwner)
		{
			if (profileOfNewOwner != null)
			{
				yield return state.SafeContinue(_game.clans.ChangeOwner(state, profileOfNewOwner.userId));
			}

			yield return state.SafeContinue(_game.clans.Leave(state));

			// Only a successful leave logs the statistic and moves to the clan search screen.
			if (state.isSuccess)
			{
				Statistic.Send(Kiss.Statistics.LogKeys.clanLeaved);

				var task = new FunctionalTask(SingletonMonoBehaviour<UIManager>.instance
					.ShowScreenAsync<ClanSearchScreen>);

				SingletonMonoBehaviour<LoadingScreen>.instance.Show(task,
					!SingletonMonoBehaviour<UIManager>.instance.IsScreenCached<ClanSearchScreen>(), false);
			}

			state.Complete();
		}

		private void OptionClan()
		{
			SingletonMonoBehaviour<UIManager>.instance.ShowDialog<ClanCreatingSettingsDialog>(
				new ClanSettingData
				{
					onSaveSettingButtonPressed = OnSaveSettingButtonPressed
				});
		}

		/// <summary>
		/// Settings are saved as a standalone task, not behind the view's loading indicator.
		/// </summary>
		private void OnSaveSettingButtonPressed(int emblemId, string description, bool isPrivate)
		{
			var task =
				new FunctionalTaskWith3Parameters<int, string, bool>(SaveSettings, emblemId, description, isPrivate);

			task.Start();
		}

		private IEnumerator SaveSettings(ProgressState state, int emblemId, string description, bool isPrivate)
		{
			// The save gets the whole progress range; on failure the error is logged and the clan
			// is not reloaded.
			var saveSettingState = state.SubProgress(1f);

			yield return state.SafeContinue(
				_game.clans.UpdateClan(saveSettingState, isPrivate, description, emblemId));

			if (saveSettingState.isFailed)
			{
				UnityEngine.Debug.Log("Clan save setting is failed, error: " + saveSettingState.error);
				yield break;
			}

			yield return InitializationMyClan(state);
			state.Complete();
		}

		/// <summary>
		/// League score updates apply only while the player's own clan is on screen.
		/// </summary>
		private void UpdateClanPoints(float points)
		{
			if (_currentClanData != null && _game.playerStats.profile != null &&
				_currentClanData.id == _game.playerStats.profile.clanId)
			{
				_view.UpdateClanPoints(points);
			}
		}

		/// <summary>
		/// Public so the view can forward chat translation requests; the result comes back through
		/// OnTranslateReceived or OnTranslationError.
		/// </summary>
		public void SendMsgToTranslator(string msg, string lang, string place)
		{
			FunctionalTaskWith3Parameters<string, string, string> ftask;

			ftask = new FunctionalTaskWith3Parameters<string, string, string>(RequestTranslate, msg, lang, place);
			ftask.Start();
		}

		private IEnumerator RequestTranslate(ProgressState state, string msg, string lang, string place)
		{
			yield return state.SafeContinue(_game.translatorController.RequestTranslate(state, msg, lang, place));
		}

		private void OnTranslateReceived(string translate)
		{
			_view.chatView.SetTranslateText(translate);
		}

		private void OnTranslationError()
		{
			_view.chatView.OnCancelButtonPressed();
		}
	}
}
