/*
 * Copies name, birthday and sex from PersonalData into a request to api/me/confirm_profile; the
 * response carries only an error string.
 */
using Kiss.UI.Dialogs;
using Newtonsoft.Json;

namespace Kiss.Network
{
    public class ProfileUpdateRequest : ServerRequestBase
    {
        public string name;
        public long birthday;
        public int sex;

        /// <summary>
        /// Values are copied as they are, with no mapping, unlike the save request.
        /// </summary>
        public ProfileUpdateRequest(PersonalData settings)
        {
            name = settings.name;
            birthday = settings.birthday;
            sex = settings.sex;
        }

        [JsonIgnore]
        public override string requestName
        {
            get { return "api/me/confirm_profile"; }
        }
    }

    public class ProfileUpdateResponse
    {
        [JsonProperty]
        public string error;
    }
}
