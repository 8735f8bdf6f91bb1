/*
 * Lets the player send a paid action, chosen by their equipped frame, to another user, and passes
 * actions that arrive from the backend on to subscribers. SetupDependencies must run before
 * Initialize, which registers the backend listener and starts preloading animation bundles.
 * Animations are cached in loadedItemActions by id, and an entry's callback is continued once its
 * prefab has loaded. MakeAction takes the coins locally before the server request and gives them
 * back if the request fails.
 */
using Kiss.Artifacts;
using Kiss.Config;
using Kiss.Network;
using Kiss.Stats;
using Kiss.UI;
using Kiss.Utils;
using Mellemex.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Kiss.ActionItems {
	public class ActionItemsController : SingletonMonoBehaviour<ActionItemsController> {
		[SerializeField] bool _verboseLogging = false;
		BackendConnection _backendConnection = null;
		GameConfig _gameConfig = null;
		PlayerStats _playerStats = null;

		public event Action<ulong, ulong, int, string> onActionReceived;

		public List<ActionItemsAnimation> loadedItemActions = new List<ActionItemsAnimation>();

		/// <summary>
		/// Returns the cached callback for an id. If the id is not cached yet, it adds a
		/// placeholder entry with no bundle; PrepareActionAnimation later fills that same entry and
		/// continues its callback.
		/// </summary>
		public WaitCallback GetLeagueActionAnimationCallback(int actionId) {
			var anim = loadedItemActions.Find(x => x.id == actionId);
			if (anim != null) {
				return anim.callback;
			}

			var newAnim = new ActionItemsAnimation();
			newAnim.id = actionId;
			loadedItemActions.Add(newAnim);
			return newAnim.callback;
		}

		public void SetupDependencies(BackendConnection backendConnection, GameConfig gameConfig, PlayerStats playerStats) {
			_backendConnection = backendConnection;
			_gameConfig = gameConfig;
			_playerStats = playerStats;
		}

		public void Initialize() {
			// Fallback ids, used when the config has no Frames item set.
			var preloadedActions = new List<int> {1, 2};

			if (_gameConfig != null && _gameConfig.actionItemsConfig != null && _gameConfig.actionItemsConfig.actionItemsSets != null) {
				var itemSet = _gameConfig.actionItemsConfig.actionItemsSets.Find(x => x.type == Artifact.Type.Frames);
				if (itemSet != null) {
					preloadedActions = itemSet.actionItems.Select(x => x.actionId).ToList();
				}
			}			

			// Removing the handler before adding it means that calling Initialize again does not
			// register it twice.
			_backendConnection.RemoveListener<ActionReceived>(OnActionReceived);
			_backendConnection.AddListener<ActionReceived>(OnActionReceived);

			if (_gameConfig != null && _gameConfig.actionItemsEnabled && _gameConfig.actionItemsConfig != null) {
				StartCoroutine(PrepareActionAnimation(preloadedActions));
			}
		}

		public IEnumerator MakeAction(ProgressState state, ulong receiverId) {
			var equippedGood = _playerStats.profile.GetActiveFrame();
			if (equippedGood == null) {
				state.Complete();
				yield break;
			}

			var actionItem = SingletonMonoBehaviour<GameConfig>.instance.actionItemsConfig.GetActionItem(equippedGood);
			if (actionItem == null) {
				state.Complete();
				yield break;
			}

			if (_verboseLogging) {
				Debug.Log($"[ActionItemsController] MakeAction, actionId: {actionItem.actionId}");
			}

			var requiredCoinsAmount = (uint)actionItem.actionCost;
			// Example: a cost of 50 with a balance of 30 opens the dialog asking for the missing
			// 20 coins.
			if (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.money < requiredCoinsAmount) {
				ulong balanceToBuy = requiredCoinsAmount - ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.money;
				SingletonMonoBehaviour<KissUI>.instance.ShowNotEnoughMoneyDialog(NotEnoughMoneyReason.BuyGift, balanceToBuy);
				state.Complete();
				yield break;
			}

			// Sending to yourself ends here, with no charge and no request.
			if (receiverId == _playerStats.profile.userId) {
				state.Complete();
				yield break;
			}

			// The animation bundle starts loading while the request is still in progress.
			StartCoroutine(PrepareActionAnimation(new List<int> { actionItem.actionId }));

			// The coins are deducted before the server answers, and the revert action adds the
			// same amount back if the request fails.
			_playerStats.money.local -= requiredCoinsAmount;
			var localRequiredCoinsAmount = requiredCoinsAmount;
            var revertLocalCoins = new RevertAction(() => _playerStats.money.local += localRequiredCoinsAmount);

            var parameters = new MakeActionRequest {
				actionId = actionItem.actionId,
				receiverId = receiverId,
			};

			var requestState = state.SubProgressWithResult<MakeActionResponse>(1.0f);

			yield return state.SafeContinue(_backendConnection.SendServerRequestAsync<MakeActionRequest, MakeActionResponse>(requestState, parameters));
			if (!requestState.CheckOnSuccess()) {
				Debug.LogError("Failed to send make action request");
                revertLocalCoins.ApplyRevert();
            }

			state.Complete();
		}

		private void OnActionReceived(ActionReceived data) {
			if (_verboseLogging) {
				Debug.Log("[ActionItemsController] OnActionReceived");
			}
			// Passes the sender id, receiver id, action id and message, in that order.
			onActionReceived.Dispatch(data.sender.userId, data.receiverId, data.actionId, data.message);
		}

		IEnumerator PrepareActionAnimation(List<int> ids) {

			foreach (var id in ids) {
				var anim = loadedItemActions.Find(x => x.id == id);
				// A bundle that was already requested is waited on again instead of being
				// downloaded a second time.
				if (anim != null && anim.bundle != null) {
					yield return anim.bundle;
					continue;
				}

				var bundleUrlTemplate = _gameConfig.actionItemsConfig.GetActionAnimationsTemplateUrl(Artifact.Type.Frames);
				// An empty template stops preloading for every remaining id, not only for this
				// one.
				if (string.IsNullOrEmpty(bundleUrlTemplate)) {
					yield break;
				}

				// {format} becomes PVRTC on iPhone and ETC elsewhere, {id} becomes the action id
				// and {resolution} becomes the current resolution name.
				var bundleUrl = bundleUrlTemplate.Replace("{format}", Application.platform == RuntimePlatform.IPhonePlayer ? "PVRTC" : "ETC").Replace("{id}", id.ToString()).Replace("{resolution}", Kiss.Utils.Resolution.currentName);

				// Reusing a placeholder made by GetLeagueActionAnimationCallback makes sure the
				// callback that callers already hold is the one continued.
				if (anim == null) {
					anim = new ActionItemsAnimation();
					loadedItemActions.Add(anim);
				}

				anim.id = id;
				anim.bundle = RemoteAssetBundle.GetAssetBundle(bundleUrl, gameObject);
				yield return anim.bundle;
				// After a failure the entry keeps its bundle, so later calls wait on it again
				// without retrying, and its callback is never continued.
				if (!string.IsNullOrEmpty(anim.bundle.error) || anim.bundle.bundle == null) {
					Debug.LogError("Can't load action animation: failed to load from:" + bundleUrl + ", " + anim.bundle.error);
					continue;
				}

				var asyncOp = anim.bundle.bundle.LoadAssetAsync("Animation.prefab");
				yield return asyncOp;
				anim.prefab = asyncOp.asset as GameObject;

				// Wakes whoever is waiting on the callback from GetLeagueActionAnimationCallback.
				anim.callback.Continue();
			}
		}
	}
}
