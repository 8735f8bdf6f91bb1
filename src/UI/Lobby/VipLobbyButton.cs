/*
 * Each time the button is enabled, shows either the super VIP icon or the inherited base icon,
 * depending on the superVipEnabled config flag, so a changed flag is picked up when the button
 * next becomes active.
 */
using Kiss.Config;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Lobby
{
    [RequireComponent(typeof(Button))]
    public class VipLobbyButton : LobbyButton
    {
        [SerializeField] private ImageEx _superIcon;

        private void OnEnable()
        {
            var superVipEnabled = SingletonMonoBehaviour<GameConfig>.instance.superVipEnabled;
            _superIcon.gameObject.SetActive(superVipEnabled);
            _icon.gameObject.SetActive(!superVipEnabled);
        }
    }
}
