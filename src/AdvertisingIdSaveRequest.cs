/*
 * Posts a single string to "api/user/save_ad_id" under the key "ad_id". The HTTP method property
 * is excluded from the JSON body.
 */
using Kiss.Utils;
using Newtonsoft.Json;

public class AdvertisingIdSaveRequest : Kiss.Network.ServerRequestBase {
    [JsonProperty("ad_id")]
    public string adId;

    public override string requestName {
        get {
            return "api/user/save_ad_id";
        }
    }

    [JsonIgnore]
    public override HTTPMethod httpMethod {
        get {
            return HTTPMethod.Post;
        }
    }
}
