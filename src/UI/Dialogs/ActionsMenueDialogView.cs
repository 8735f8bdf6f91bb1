/*
 * Fills a row of action slots from a list of actions. Each slot is wired to send its action, the
 * target player id and a multiplier read from an input field. Initialize stores the target and the
 * actions, hooks the field so that finishing an edit refreshes the slots, then refreshes once. A
 * slot click forwards to the model, hides the selected-user HUD if one was given, and closes this
 * dialog.
 */
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Kiss.Config;
using Kiss.Network;
using Kiss.Statistics;
using Kiss.UI.Room;

using Reaction = Kiss.Config.Reaction;

namespace Kiss.UI.Dialogs
{
    public class ActionsMenueDialogView : AnimatedAppearDialogView<ActionsMenueDialog>
    {
        [Header("Controls")]
        [SerializeField]
        InputField _actionsNumber;
        [SerializeField]
        List<ActionsMenueActionSlot> _actionSlots;

        SelectedUserHUD _selectedHUD;
        List<Actions> _actions;
        int _koef;
        ulong _resiverPlayerId;

        public void Initialize(ulong resiverPlayerId, List<Actions> actions, SelectedUserHUD selectedHUD)
        {
			_resiverPlayerId = resiverPlayerId;
            _actions = actions;
            // Listeners are cleared first so that repeated Initialize calls leave a single refresh
            // handler on the field.
            _actionsNumber.onEndEdit.RemoveAllListeners();
            _actionsNumber.onEndEdit.AddListener(delegate(String a)
            {
                UpdateActionSlots();
            });
            _selectedHUD = selectedHUD;
            UpdateActionSlots();
        }

        void OnClickedAction(int actionIndex, ulong receiverId, uint count)
        {
            _model.OnClickedAction(actionIndex, receiverId, count);
            if (_selectedHUD != null)
            {
                _selectedHUD.Hide();  
            }
            Hide();
        }

        void UpdateActionSlots()
        {
            // An unparsable or zero entry leaves _koef at 0, which is reset to 1 and written back,
            // so typing "abc" shows "1".
            int.TryParse(_actionsNumber.text, out _koef);
            if (_koef == 0)
            {
                _koef = 1;
                _actionsNumber.text = _koef.ToString();
            }

            var j = 0;
            if (_actions == null) return;
            foreach (var action in _actions)
            {
                // Actions beyond the number of available slots are dropped.
                if (j >= _actionSlots.Count) break;
                var actionId = action.id;
                var actionSlot = _actionSlots[j++];
				// actionId is copied on each pass, but _koef is read only when the slot is
				// clicked, so the count sent is the multiplier current at click time.
				actionSlot.Initialize(action, _koef, () => OnClickedAction(actionId, _resiverPlayerId, (uint) _koef));
            }
        }
    }
}
