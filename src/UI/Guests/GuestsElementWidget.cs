/*
 * Renders one guest row in a scroll list. SetupData keeps the GuestsElementData so a button press
 * can hand it to onClicked subscribers, then fills the avatar, online icon, name with clan emblem,
 * last visit date and visit count from it. Users found in the player's blacklist get their avatar
 * reset instead of loaded.
 */
using Kiss.Network;
using Kiss.Player;
using Kiss.Stats;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Guests {
  public class GuestsElementWidget : IScrollElementWidget {
    [SerializeField]
    private PlayerAvatar _avatar;
    [SerializeField]
    private ImageEx _statusIcon;
    [SerializeField]
    private TextWithImages _userName;
    [SerializeField]
    private TextWithImages _lastVisitDate;
    [SerializeField]
    private TextWithImages _visitCounter;

    private const int maxCharInName = 25;
    private GuestsElementData _data;

    public override void SetupData(IScrollElementData data) {
      GuestsElementData _data = data as GuestsElementData;
      this._data = _data;

      UpdateGuestInfo(data);
    }

    public void OnGuestButtonPressed() {
      // onClicked is inherited from the base widget; with no subscriber the press does nothing.
      if (onClicked != null) {
        onClicked(_data);
      }
    }

    void UpdateGuestInfo(IScrollElementData data) {
      GuestsElementData guestData = data as GuestsElementData;

      // The null check on blackList means guests are shown with avatars whenever no blacklist is
      // loaded.
      if (PlayerStats.readOnly.blackList != null &&
        PlayerStats.readOnly.blackList.IsPlayerInBlackList(guestData.userInfo.user.userId)) {
        _avatar.Reset();
      } else {
        _avatar.LoadAvatar(guestData.userInfo.user.photo);
      }

      // The icon is shown only for online users and hidden otherwise, so a reused row never keeps
      // a stale state.
      UpdateStatusIcon(guestData.userInfo.user.isOnline);
      _userName.textWithImages = guestData.userInfo.user.GetNameWithClanEmblem(IconSize.Small);
      _lastVisitDate.textWithImages = guestData.userInfo.time.ConvertDateToFormat(Extensions.DateFormats.combined);
      _visitCounter.textWithImages = guestData.userInfo.count.ToString();
    }

    void UpdateStatusIcon(bool online) {
      if (online) {
        _statusIcon.gameObject.SetActive(true);
      } else {
        _statusIcon.gameObject.SetActive(false);
      }
    }

    string GetShortName(string name) {
      if (name.Length > maxCharInName) {
        return name.Substring(0, 24) + "..";
      }

      return name;
    }
  }
}
