/*
 * View model for the contacts screen. OnShowing resets the view and the cached row list.
 * OnPostShowing loads the player's contacts, groups them into rows of
 * ContactsLineWidget.maxElementsInWidget and shows them. Search filters those cached rows by first
 * name without reloading. ShowTargetProfile opens a tapped contact's profile and Back returns to
 * the lobby. The screen is kept rather than destroyed on hide, so its rows are rebuilt on every
 * show.
 */
using System.Collections;
using System.Collections.Generic;
using Kiss.Config;
using Kiss.Utils;
using Kiss.Network;
using Kiss.Advertisement;
using Kiss.Player;
using Kiss.Stats;
using Mellemex.Utils;
using Kiss.UI.PlayerProfile;

namespace Kiss.UI.Contacts
{
    [ScreenResource("ContactsScreen", typeof(ContactsScreenView))]
    public class ContactsScreen : AScreenViewModel<ContactsScreenView>
    {
        public override bool destroyingOnHide
        {
            get { return false; }
        }
        
        public override bool canGoBack
        {
            get { return true; }
        }
        
        /// <summary>
        /// Rows from the last load. Search reads them as the full unfiltered list and restores them
        /// when the query is cleared.
        /// </summary>
        private List<IScrollElementData> data;

        public override IEnumerator OnShowing(ProgressState state, object parameter)
        {
            _view.CheckAds();
            
            _view.HideSearchStub();
            _view.HideContactsStub();
            
            // A new list is created on every show, so OnPostShowing does not append rows from an
            // earlier visit a second time.
            data = new List<IScrollElementData>();
            
            state.Complete();
            yield break;
        }

        public override IEnumerator OnHiding(ProgressState state)
        { 
            _view.HideAds();
            yield return state.SafeContinue(base.OnHiding(state));
        }

        public void Back()
        {
            var task = new FunctionalTask(UIManager.instance.ShowScreenAsync<LobbyScreen>);
            // The second argument is true only when the lobby screen is not already cached.
            LoadingScreen.instance.Show(task, !UIManager.instance.IsScreenCached<LobbyScreen>(), false);
        }
        
        public void Search(string searchStr)
        {
            // An empty query restores the full cached list and hides the search stub.
            if (searchStr != string.Empty)
            {
                List<ShortProfile> userInfo = new List<ShortProfile>();
                foreach (IScrollElementData lineInfo in data)
                {
                    var temp = (lineInfo as ContactsLineData);
                    for (int j = 0; j < temp.contactsElementData.Count; j++)
                    {
                        // This is a case-insensitive substring match on the first name only; the
                        // age shown in the label is not searched.
                        if (temp.contactsElementData[j].userInfo.firstName.ToLower().Contains(searchStr.ToLower()))
                        {
                            userInfo.Add(temp.contactsElementData[j].userInfo);
                        }
                    }
                }
        
                List<IScrollElementData> contactsData = new List<IScrollElementData>();
                // Matches are regrouped into new rows, so filtered contacts fill rows from the
                // left without gaps.
                var lines = GetContactsLineDataList(userInfo);

                foreach (var line in lines)
                {
                    contactsData.Add(line);
                }

                // No matches shows the search stub, but the view keeps it hidden while the
                // contacts stub is visible.
                if (userInfo.Count == 0)
                {
                    _view.ShowSearchStub();
                }
                else
                {
                    _view.HideSearchStub();
                }

                _view.SetContactsList(contactsData);
            }
            else
            {
                _view.HideSearchStub();
                _view.SetContactsList(data);
            }
        }

        public void ShowTargetProfile(ShortProfile userInfo)
        {
            // The read-only view of the profile is passed as the profile screen's parameter.
            var task = new FunctionalTaskWithParameter<object>(UIManager.instance.ShowScreenAsync<ProfileScreen>, userInfo.readOnly);
            LoadingScreen.instance.Show(task, true, false);
        }

        protected override IEnumerator OnPostShowing(ProgressState state)
        {
            // If the load fails, the list is never filled and stays empty for this show.
            yield return state.SafeContinue(_game.playerStats.contacts.Load(state));

            if (!state.isFailed)
            {
                List<ContactsLineData> lines = GetContactsLineDataList(_game.playerStats.contacts.profiles);
                

                // An empty contact list shows the contacts stub, even though
                // GetContactsLineDataList still returns one empty row in that case.
                if (_game.playerStats.contacts.profiles.Count == 0)
                {
                    _view.ShowContactsStub();
                }
                else
                {
                    _view.HideContactsStub();
                }

                foreach (var line in lines)
                {
                    data.Add(line);
                }

                _view.SetContactsList(data);
            }
            state.Complete();
        }

        private List<ContactsLineData> GetContactsLineDataList(List<ShortProfile> usersInfo)
        {
            List<ContactsLineData> contactsData = new List<ContactsLineData>();

            // The row count is a ceiling division. 7 users give (7 - 1) / 3 + 1 = 3 rows, holding
            // 3, 3 and 1 elements. With 0 users, -1 / 3 truncates to 0, so one empty row is
            // produced.
            for (int i = 0; i < (usersInfo.Count - 1) / ContactsLineWidget.maxElementsInWidget + 1; i++)
            {
                ContactsLineData lineUnit = new ContactsLineData();
                for (int j = 0; j < ContactsLineWidget.maxElementsInWidget; j++)
                {
                    // Slots past the end of the list are skipped, so only the last row can be
                    // short.
                    if (i * ContactsLineWidget.maxElementsInWidget + j < usersInfo.Count)
                    {
                        ContactsElementData element = new ContactsElementData();
                        element.userInfo = usersInfo[i * ContactsLineWidget.maxElementsInWidget + j];
                        lineUnit.contactsElementData.Add(element);
                    }
                }
                contactsData.Add(lineUnit);
            }

            return contactsData;
        }
    }
}
