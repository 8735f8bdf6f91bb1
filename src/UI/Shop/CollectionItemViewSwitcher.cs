/*
 * Chooses which of two child views shows a collection entry. When the collection is listed among
 * the frame-type action items in the game config, the action view is shown; otherwise the common
 * view is shown. The other view is hidden, and the chosen one receives the scroll index and the
 * data.
 */
using Kiss.Artifacts;
using Mellemex.Utils;
using UnityEngine;
using GameConfigExt = Mellemex.Utils.SingletonMonoBehaviour<Kiss.Config.GameConfig>;

namespace Kiss.UI.Shop
{
    [RequireComponent(typeof(CanvasGroup))]
    public class CollectionItemViewSwitcher : IScrollElementWidget
    {
        [SerializeField]
        private CollectionItemView _commonItem;
        [SerializeField]
        private CollectionActionItemView _actionItem;

        public override void SetupData(IScrollElementData data)
        {
            var collectionItemData = data as CollectionItemData;
            if (IsActionItemsData(collectionItemData))
            {
                _commonItem.gameObject.SetActive(false);
                _actionItem.gameObject.SetActive(true);
                _actionItem.index = index;
                // Only the action view receives the RectTransform of this widget's parent as its
                // content rect.
                _actionItem.contentRectTransform = transform.parent.GetComponent<RectTransform>();
                _actionItem.SetupData(data);
            }
            else
            {
                _actionItem.gameObject.SetActive(false);
                _commonItem.gameObject.SetActive(true);
                _commonItem.index = index;
                _commonItem.SetupData(data);
            }
        }

        private bool IsActionItemsData(CollectionItemData data)
        {
            // Every link of the config chain is checked for null or empty before the search. If
            // the feature is off or the config is missing, the answer is false.
            if (GameConfigExt.instance.actionItemsEnabled && (GameConfigExt.instance.actionItemsConfig != null && GameConfigExt.instance.actionItemsConfig.actionItemsSets != null &&
                GameConfigExt.instance.actionItemsConfig.actionItemsSets.Count > 0))
            {
                var actionItemsSet =
                    GameConfigExt.instance.actionItemsConfig.actionItemsSets.Find(
                        s => s.type == Artifact.Type.Frames);
                // Only the frames set is searched, and ids are compared as strings. For example,
                // collectionId 42 matches itemId "42".
                return actionItemsSet != null && actionItemsSet.actionItems.Find(i => i.itemId == data.collection.collectionId.ToString()) != null;
            }

            return false;
        }
    }
}
