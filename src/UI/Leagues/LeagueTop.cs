/*
 * Rebuilds a list of rating slots for league users, highest extraPoints first, with a separator
 * between neighbouring rows. Existing children are deactivated and sorted into pools: those with a
 * RatingPlayerSlot become the slot pool, and the rest become the separator pool. Pooled items are
 * reactivated and moved to the end in order, new ones are instantiated only when a pool is empty,
 * and leftovers stay inactive.
 */
using UnityEngine;
using Kiss.Stats;
using Mellemex.Utils;
using System.Collections.Generic;
using Kiss.Player;
using Kiss.Config;
using Kiss.Leagues;
using Kiss.Utils;
using System;

namespace Kiss.UI.Leagues
{

    public class LeagueTop : ValidateMonoBehaviour
    {
        [SerializeField]
        RatingPlayerSlot _playerSlotPrefab;

        [SerializeField]
        GameObject _separatorPrefab;

        [SerializeField]
        Transform _slotsContainer;

        public void Initialize(List<LeagueUser> users)
        {
            List<RatingPlayerSlot> pool = new List<RatingPlayerSlot>();
            List<GameObject> poolSeparator = new List<GameObject>();
            foreach (Transform tr in _slotsContainer)
            {
                tr.gameObject.SetActive(false);
                RatingPlayerSlot slot = tr.GetComponent<RatingPlayerSlot>();
                if (slot == null)
                    poolSeparator.Add(tr.gameObject);
                else
                    pool.Add(slot);
            }

            // Sorts the caller's list in place, highest first: a with 30 and b with 10 gives -20,
            // so a comes first.
            users.Sort((LeagueUser a, LeagueUser b) =>
            {
                return b.extraPoints - a.extraPoints;
            });

            // No separator goes before the first row, so n users get n-1 separators.
            bool first = true;
            foreach (var u in users)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    if (poolSeparator.Count > 0)
                    {
                        var sep = poolSeparator[0];
                        poolSeparator.RemoveAt(0);
                        sep.gameObject.SetActive(true);
                        sep.transform.SetAsLastSibling();
                    }
                    else
                    {
                        // A new child is appended last, the same position a reused separator gets
                        // from SetAsLastSibling.
                        GameObject.Instantiate<GameObject>(_separatorPrefab, _slotsContainer);
                    }
                }

                RatingPlayerSlot slot = null;
                if (pool.Count > 0)
                {
                    slot = pool[0];
                    pool.RemoveAt(0);
                    slot.gameObject.SetActive(true);
                    slot.transform.SetAsLastSibling();
                }
                else
                {
                    var go = GameObject.Instantiate<GameObject>(_playerSlotPrefab.gameObject, _slotsContainer);
                    slot = go.GetComponent<RatingPlayerSlot>();
                }

                slot.Initialize(u.profile, u.placeId, u.extraPoints, false, false);
            }
        }
    }
}
