/*
 * Shows one row of up to three contact widgets. SetupData turns on one child widget per element in
 * the row data, hides the rest and fills each shown widget. Clicks from the child widgets go
 * through OnElementClicked, which records a profile-open statistic and forwards the tapped
 * element's data to this row's own onClicked.
 */
using System.Collections.Generic;
using Kiss.Statistics;
using UnityEngine;

namespace Kiss.UI.Contacts
{
    public class ContactsLineWidget : IScrollElementWidget
    {
        /// <summary>
        /// Rows built by ContactsScreen hold at most this many elements. SetupData picks child
        /// widgets by element position, so the serialized list needs at least this many entries.
        /// </summary>
        public const int maxElementsInWidget = 3;
        
        [SerializeField]
        private List<ContactsElementWidget> _contacsElementWidget;
        
        public override void SetupData(IScrollElementData data)
        {
            var temp = data as ContactsLineData;

            for (int i = 0; i < _contacsElementWidget.Count; i++)
            {
                if (i < temp.contactsElementData.Count)
                {
                    _contacsElementWidget[i].gameObject.SetActive(true);
                    // Assignment replaces any earlier handler, so repeated SetupData calls on a
                    // reused row do not stack subscriptions.
                    _contacsElementWidget[i].onClicked = OnElementClicked;
                }
                else
                {
                    _contacsElementWidget[i].gameObject.SetActive(false);
                }
            }

            for (int i = 0; i < temp.contactsElementData.Count; i++)
            {
                // A null entry leaves its widget active but gives it no new data.
                if (temp.contactsElementData[i] != null)
                {
                    _contacsElementWidget[i].SetupData(temp.contactsElementData[i]);
                }
            }
        }
        
        public void OnElementClicked(IScrollElementData data)
        {
            Statistic.Send(LogKeys.profileOpen, string.Empty, "fromContact");
            
            if(onClicked != null)
            {
                // The element's data is forwarded, not the row's, so the scroller's listener
                // receives ContactsElementData.
                onClicked(data);
            }
        }

        void OnDestroy()
        {
            for (int i = 0; i < _contacsElementWidget.Count; i++)
            {
                _contacsElementWidget[i].onClicked -= OnElementClicked;
            }
        }
        
        private void OnDisable()
        {
            for (int i = 0; i < _contacsElementWidget.Count; i++)
            {
                _contacsElementWidget[i].onClicked -= OnElementClicked;
            }
        }
    }
}
