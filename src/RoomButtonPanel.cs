/*
 * Shows a limited set of room buttons. Awake hides every configured button. ActivateButton shows
 * one by type and records it in an active list, and DeactivateButton hides it and removes it from
 * that list. Once the active list reaches the maximum count, activation goes through
 * TrySwapButtons instead. It replaces the lowest-priority active button only when the requested
 * one ranks strictly higher. The limit and the duplicate check count the active list, not what is
 * visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class RoomButton
{
    public RoomButtonPanel.ButtonTypes type;
    public GameObject buttonObj;
    /// <summary>
    /// Compared only in TrySwapButtons, where a larger value outranks a smaller one.
    /// </summary>
    public uint priority;
}

public class RoomButtonPanel : MonoBehaviour
{
	[SerializeField]
    private uint _maxButtonsCount = 8;

    [SerializeField]
    private List<RoomButton> _roomButtons = new List<RoomButton>();

	private List<RoomButton> _activatedButtons = new List<RoomButton>();

    public enum ButtonTypes
    {
        tasks,
        multipleGifts,
        magicbox,
        magickiss,
        ads,
        albums,
        messanger,
        stickerBooster,
        actionLeague,
        leaguepass,
        supervip,
        offersBlock,
    }

	public void ActivateButton(ButtonTypes type)
	{
        // A type already in the active list is ignored, so repeated calls never add duplicates.
        if (_activatedButtons.Exists(x => x.type == type))
        {
            return;
        }

        if (_activatedButtons.Count >= _maxButtonsCount)
        {
            TrySwapButtons(type);
        }
        else
        {
            RoomButton roomButton =  _roomButtons.Find(x => x.type == type);
            // An unknown type, or an object already active in the hierarchy, is neither shown nor
            // counted.
            if (roomButton != null && roomButton.buttonObj.activeInHierarchy == false)
            {
                roomButton.buttonObj.SetActive(true);
                _activatedButtons.Add(roomButton);
            }
        }
	}

	public void DeactivateButton(ButtonTypes type)
	{
		RoomButton roomButton =  _activatedButtons.Find(x => x.type == type);
		if (roomButton != null)
		{
			roomButton.buttonObj.SetActive(false);
			_activatedButtons.Remove(roomButton);
		}
	}

	private void Awake()
	{
		foreach (RoomButton roomButton in _roomButtons)
		{
			roomButton.buttonObj.SetActive(false);
		}
	}

    private void TrySwapButtons(ButtonTypes type)
    {
        // Example: with active priorities 3, 1 and 5, a request with priority 2 replaces the
        // priority-1 button, while a request with priority 1 changes nothing because ties do not
        // swap.
        RoomButton roomButtonToDeactivate =  _activatedButtons.OrderBy(x => x.priority).FirstOrDefault();
        RoomButton roomButtonToActivate =  _roomButtons.Find(x => x.type == type);
        if (roomButtonToActivate != null && roomButtonToDeactivate != null && roomButtonToActivate.priority > roomButtonToDeactivate.priority)
        {
            roomButtonToDeactivate.buttonObj.SetActive(false);
            _activatedButtons.Remove(roomButtonToDeactivate);
            
            roomButtonToActivate.buttonObj.SetActive(true);
            _activatedButtons.Add(roomButtonToActivate);
        }
    }
}
