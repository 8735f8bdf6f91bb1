/*
 * Request with no fields that fetches from api/me/get.
 */
using Kiss.Player;

namespace Kiss.Network
{
    public class MeGetRequest : ServerRequestBase
    {
        public override string requestName
        {
            get { return "api/me/get"; }
        }
    }
}
