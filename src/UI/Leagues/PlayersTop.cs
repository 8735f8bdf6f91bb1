/*
 * Builds the list of ranked players from a list of places, reusing the container's existing
 * children before creating new ones. All current children are hidden and sorted into two pools:
 * those with a RatingPlayerSlot are slots, and anything else is treated as a separator. Each place
 * then takes a slot from the front of a pool, or instantiates a prefab, and every place except the
 * first also gets a separator before it, so leftover children simply stay hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Kiss.Player;
using Kiss.Utils;

namespace Kiss.UI.Leagues
{
    /// <summary>
    /// Список основных игроков лиги по рассмотренному месту
    /// </summary>
    public class PlayersTop : Kiss.Utils.ValidateMonoBehaviour
    {
        [SerializeField]
        private RatingPlayerSlot  _playerSlotPrefab = null;
        [SerializeField]
        private GameObject        _separatorPrefab = null;
        [SerializeField]
        private Transform         _slotsContainer = null;

        /// <summary>
        /// Заполняем список игроков
        /// </summary>
        public void Initialize(List<Place> places)
        {
            List<RatingPlayerSlot> slotsForReuse = new List<RatingPlayerSlot>();
            List<GameObject> separatorsForReuse = new List<GameObject>();
            // Hiding everything first leaves unclaimed children inactive; for example, 5 old slots
            // and 3 places leave 2 hidden slots.
            foreach (Transform suitableSlot in this._slotsContainer)
            {
                suitableSlot.gameObject.SetActive(false);
                RatingPlayerSlot slot = suitableSlot.GetComponent<RatingPlayerSlot>();
                if (slot == null)
                {
                    separatorsForReuse.Add(suitableSlot.gameObject);
                }
                else
                {
                    slotsForReuse.Add(slot);
                }
            }

            bool isFirst = true;
            foreach (var place in places)
            {
                // Separators go only between entries, so 3 places give 3 slots and 2 separators.
                if (isFirst == false)
                {
                    if (separatorsForReuse.Count > 0)
                    {
                        var suitableSeparator = separatorsForReuse[0];
                        separatorsForReuse.RemoveAt(0);
                        suitableSeparator.gameObject.SetActive(true);
                        suitableSeparator.transform.SetAsLastSibling();
                    }
                    else
                    {
                        Instantiate(this._separatorPrefab, this._slotsContainer);
                    }
                }
                else
                {
                    isFirst = false;
                }

                RatingPlayerSlot slotInstance = null;
                if (slotsForReuse.Count > 0)
                {
                    slotInstance = slotsForReuse[0];
                    slotsForReuse.RemoveAt(0);
                    slotInstance.gameObject.SetActive(true);
                    // Moving a reused object to the end keeps the visual order equal to the order
                    // of places; fresh instances are already appended last.
                    slotInstance.transform.SetAsLastSibling();
                }
                else
                {
                    slotInstance = Instantiate(this._playerSlotPrefab.gameObject, this._slotsContainer).GetComponent<RatingPlayerSlot>();
                }
                // Rows built here never hide the place number or show the medal, and this short
                // Initialize overload hides the loot box button.
                slotInstance.Initialize(place.user, place.rank, place.count, false, false);
            }
        }

    }
}
