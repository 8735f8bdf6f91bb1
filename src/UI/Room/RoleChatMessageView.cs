/*
 * Shows a role-received notice in the chat: the role icon from a RoleMessageData and a localized
 * sentence whose {role} placeholder is replaced with the role name. The name is looked up by
 * roleId in the contest action config. Data of any other type is ignored.
 */
using Kiss.Utils;
using Kiss.Room;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Room
{
    public class RoleChatMessageView : IScrollElementWidget
    {
        [SerializeField] private ImageEx _roleIc;
        [SerializeField] private TextWithImages _text;

        public override void SetupData(IScrollElementData data)
        {
            var messageData = data as RoleMessageData;
            if (messageData == null)
                return;

            _roleIc.sprite = messageData.roleIc.sprite;
            _text.textWithImages = LocalizationData.instance.GetString("unity_role_received", "You have a new role: <b>{role}</b>").Replace("{role}", Config.GameConfig.instance.contestAction.GetRoleById(messageData.roleId).name);
        }
    }
}
