/*
 * Fills a popup with one preview row per prize good, then shows it anchored to a screen rect. Rows
 * already under the container are reused before new ones are instantiated from the prefab. Each
 * row shows the current player's own photo, gender and first name wearing that good.
 */
using System.Collections.Generic;
using Kiss.Artifacts;
using Kiss.Player;
using Kiss.Stats;
using Kiss.UI.Common;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Albums
{
    public class AlbumPrizePreviewPopup : PopupWithArrow
    {
        [SerializeField] private AlbumPrizeItemView _itemPrefab;
        [SerializeField] private RectTransform _container;

        public void Show(Rect point, List<ExpiredGood> goods)
        {
            InitializeItems(goods);
            Show(point);
        }

        private void InitializeItems(List<ExpiredGood> goods)
        {
            var freeItems = new List<AlbumPrizeItemView>();
            // All existing rows are hidden first, and rows that are not reused stay hidden. For
            // example, three old rows and two goods leave one row hidden.
            foreach (Transform t in _container)
            {
                var itemView = t.GetComponent<AlbumPrizeItemView>();
                if (itemView != null)
                {
                    itemView.gameObject.SetActive(false);
                    freeItems.Add(itemView);
                }
            }

            foreach (var good in goods)
            {
                AlbumPrizeItemView item = null;
                if (freeItems.Count > 0)
                {
                    item = freeItems[0];
                    freeItems.RemoveAt(0);
                    item.gameObject.SetActive(true);
                }
                else
                {
                    item =
                        Instantiate(_itemPrefab.gameObject, _container)
                            .GetComponent<AlbumPrizeItemView>();
                }

				ProfileReadOnly profile = PlayerStats.readOnly.profile;
				// Each good goes into the frame, hat or icon slot that matches its artifact type.
				// Other types fill no slot but still pass their rarity.
				item.Initialize(profile.photo, profile.gender, profile.firstName
						, good.type == Artifact.Type.Frames ? good : null
                        , good.type == Artifact.Type.Hats ? good : null
                        , good.type == Artifact.Type.Icons ? good : null, good.rarity);
            }
        }
    }
}
