/*
 * Copies the player's profile settings into a save request for api/me/save; the response carries a
 * single result flag.
 */
using Kiss.Player;
using Kiss.UI;
using Newtonsoft.Json;
using PlayerProfileSettings = Kiss.UI.PlayerProfileSettings;

namespace Kiss.Network
{
    public class MeSaveRequest : ServerRequestBase
    {
        public string firstName;
        public long birthday;
        public int sex;
        public bool isAgeHidden;
        public bool isCityHidden;
        public string pushSettings;

        [JsonIgnore]
        public override string requestName
        {
            get { return "api/me/save"; }
        }

        public MeSaveRequest(PlayerProfileSettings.ProfileSettingsData settings)
        {
            firstName = settings.firstName;
            birthday = settings.birthday;
            // Only Male maps to the Male value; any other gender value is sent as Female.
            sex = settings.gender == Mellemex.Utils.Gender.Male ? (int)Mellemex.Utils.Gender.Male : (int)Mellemex.Utils.Gender.Female;
            isAgeHidden = settings.isAgeHidden;
            isCityHidden = settings.isCityHidden;
            // Push settings are serialized to a JSON string here, so they travel as one string
            // field inside the body.
            pushSettings = JsonConvert.SerializeObject(settings.pushSettings);
        }
    }
    
    public class MeSaveResponse
    {
        [JsonProperty]
        public bool result;
    }
}
