/*
 * Shows a scroll list of join-friend profile buttons and can dim and lock the whole list.
 * Initialize stores the hide-menu callback before building the list, because each new button
 * copies that callback when it is created. The list is capped by a config count. The whole view
 * deactivates itself when the player is in the join queue or there is nobody to show.
 */
using System;
using System.Collections.Generic;
using Kiss.Config;
using Kiss.Player;
using Kiss.Room;
using Kiss.UI.Dialogs;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class InteractionsListView : MonoBehaviour {

    [SerializeField] private ScrollRect _playersList;
    [SerializeField] private CanvasGroup _canvasGroup;

    [Header("Prefabs")]
    [SerializeField] private Kiss.UI.Room.JoinFriendElementWidget _profileButtonPrefab;
    private Action _hideMenuAction;

    public void Initialize (JoinFriendDialogData data, Action hideMenuAction, bool inJoinQueue) {
        _hideMenuAction = hideMenuAction;
        SetUpPlayersList(data.playersForJoin, data.onUserPressed, inJoinQueue);
    }

    /// <summary>
    /// Disabled means half alpha and no input through the CanvasGroup; enabled restores full alpha
    /// and input.
    /// </summary>
    public void SetInteractive(bool enable)
    {
        if (enable)
        {
            _canvasGroup.alpha = 1;
            _canvasGroup.interactable = true;
        }
        else
        {
            _canvasGroup.alpha = 0.5f;
            _canvasGroup.interactable = false;
        }
    }
    
    private void SetUpPlayersList (List<ShortProfile> playersForJoin, Action<ShortProfile> onUserPressed, bool inJoinQueue) {
        // Returns before touching the content, so buttons from an earlier build stay under the
        // hidden object.
        if (inJoinQueue || playersForJoin == null || playersForJoin.Count == 0) {
            gameObject.SetActive(false);
            return;
        }

        _playersList.content.transform.Clear();

        gameObject.SetActive(true);

        // For example, 12 players with a config count of 5 give 5 buttons, and 3 players give 3
        // buttons, taken from the start of the list.
        var clampedPlayersCount = Mathf.Clamp(playersForJoin.Count, 0, GameConfig.instance.interactionsTopConfig.count);

        for (int i = 0; i < clampedPlayersCount; i++) {

            var buttonObj = Instantiate(_profileButtonPrefab, _playersList.content);
            buttonObj.Initialize(playersForJoin[i]);
            buttonObj.onButtonClick = onUserPressed;
            buttonObj.onButtonClickHideMenu = _hideMenuAction;
        }
    }
}
