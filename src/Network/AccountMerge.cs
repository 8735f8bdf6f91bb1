/*
 * Builds a request to "api/session/merge_account" from four strings passed to the constructor, and
 * maps the reply's "result" key to a string.
 */
using Newtonsoft.Json;

namespace Kiss.Network
{
    public class AccountMergeRequest : ServerRequestBase
    {
        /// <summary>
        /// These fields have no attributes, so under Newtonsoft's defaults they serialize under
        /// their own names, such as "mSocialId".
        /// </summary>
        public string mSocialId;
        public string mAccessToken;
        public string mPlatformId;
        public string mSelected;

        public AccountMergeRequest(string mSocialId, string mAccessToken, string mPlatformId, string mSelected)
        {
            this.mSocialId = mSocialId;
            this.mAccessToken = mAccessToken;
            this.mPlatformId = mPlatformId;
            this.mSelected = mSelected;
        }

        public override string requestName
        {
            get
            {
                return "api/session/merge_account";
            }
        }
    }

    public class AccountMergeResponse
    {
        [JsonProperty]
        public string result;
    }
}
