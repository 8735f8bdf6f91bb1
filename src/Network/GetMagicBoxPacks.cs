/*
 * Request with no fields for magic box packs from api/SmartOptions/getMagicboxPacks.
 */
using Kiss.Config;
using Kiss.Player;
using Kiss.Utils;

namespace Kiss.Network
{
    public class GetMagicBoxPacks : ServerRequestBase
    {
        public override string requestName
        {
            get { return "api/SmartOptions/getMagicboxPacks"; }
        }
    }
}
