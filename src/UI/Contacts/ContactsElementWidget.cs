/*
 * Shows one contact in a contacts row: the avatar, an online marker and a shortened "name, age"
 * label. A tap passes this widget's ContactsElementData to onClicked. SetupData stores the data
 * for later clicks and then fills the visible parts from it.
 */
using Kiss.Stats;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Contacts
{
    public class ContactsElementWidget : IScrollElementWidget
    {
        [SerializeField]
        private PlayerAvatar _avatar;
        [SerializeField]
        private ImageEx _statusIcon;
        [SerializeField]
        private TextWithImages _userName;

        private ContactsElementData _data;
        /// <summary>
        /// Labels longer than this are cut to 9 characters plus "..", so a 13-character label
        /// becomes 11 characters.
        /// </summary>
        private const int maxCharInName = 10;

        public override void SetupData(IScrollElementData data)
        {
            var temp = data as ContactsElementData;
            
            _data = temp;
            
            UpdateContactInfo(data);
        }
        
        public void OnContactButtonPressed()
        {
            if(onClicked != null)
            {
                // Passes the stored data so that a listener can read the tapped contact's profile.
                onClicked(_data);
            }
        }
        
        private void UpdateContactInfo(IScrollElementData data)
        {
            var temp = data as ContactsElementData;
            
            // A blacklisted player gets a reset avatar, and their photo is not loaded.
            if (PlayerStats.readOnly.blackList != null && PlayerStats.readOnly.blackList.IsPlayerInBlackList(temp.userInfo.userId))
            {
                _avatar.Reset();
            }
            else
            {
                _avatar.LoadAvatar(temp.userInfo.photo);
            }
            
            UpdateStatusIcon(temp.userInfo.isOnline);

            var year = temp.userInfo.age;

            // The age is added only when it is positive, so an age of 0 gives the bare first name.
            _userName.textWithImages = GetShortName(temp.userInfo.firstName + (year > 0? ", " + year : string.Empty));
        }

        private void UpdateStatusIcon(bool online)
        {
            if (online)
            {
                _statusIcon.gameObject.SetActive(true);
            }
            else
            {
                _statusIcon.gameObject.SetActive(false);
            }
        }
        
        private string GetShortName(string name)
        {
            if (name.Length > maxCharInName)
                return name.Substring(0, maxCharInName - 1) + "..";
            return name;
        }
    }
}
