/*
 * Holds an editable set of profile settings that the settings screen fills from a ProfileReadOnly,
 * changes field by field and sends in a save request. Sound is the one setting that is not copied
 * from the profile. The caller sets it afterwards.
 */
using System.Collections.Generic;
using System.Linq;

using Mellemex.Utils;
using Kiss.Player;

namespace Kiss.UI.PlayerProfileSettings
{
    public class ProfileSettingsData
    {
        public string firstName;
        public Gender gender;
        public int age;
        public string city;
        public string country;
        public long birthday;

        public bool isAgeHidden;
        public bool isCityHidden;
        /// <summary>
        /// The constructor never sets this, so callers must assign it after construction or it
        /// stays false.
        /// </summary>
        public bool isSoundOff;
        
        public List<PushSetting> pushSettings;

        public ProfileSettingsData(ProfileReadOnly profile)
        {
            // With a null profile every field keeps its default, including a null pushSettings,
            // which is why the view checks that list before indexing it.
            if (profile == null)
            {
                return;
            }

            firstName = profile.firstName;
            gender = profile.gender;
            age = profile.age;
            city = profile.city;
            country = profile.country;
            birthday = profile.birthday;
            isAgeHidden = profile.isAgeHidden;
            isCityHidden = profile.isCityHidden;
            // Builds a new list with one PushSetting per profile entry, keeping the profile's
            // order, so index 0 and index 1 mean the same setting as in the profile.
            pushSettings = profile.pushSettings.Select(x => new PushSetting(x)).ToList();
        }
    }
}
