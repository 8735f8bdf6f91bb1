/*
 * Chat list entry holding a role icon and role id, tagged "RoleChatMessage".
 */
using Kiss.UI;

namespace Kiss.Room
{
    [System.Serializable]
    public class RoleMessageData : IScrollElementData
    {
        public SpriteRef roleIc;
        public int roleId;

        public override string type
        {
            get { return "RoleChatMessage"; }
        }
    }
}
