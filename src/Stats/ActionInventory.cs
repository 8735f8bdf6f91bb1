/*
 * Holds the player's action frame items along with the count and ids of newly added action items.
 * The JSON constructor reads frames from data["result"]["frames"] and tags each one as a frame.
 * ActionInventoryReadOnly exposes the same data without setters. NewActionItemsConfig saves itself
 * to PlayerPrefs as JSON each time an item is added.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Kiss.ActionItems;
using Kiss.Artifacts;
using Kiss.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Kiss.Stats
{
    [Serializable]
    [Obsolete("It's false decision result")]
    public class ActionInventory : ReadOnlyProvider<ActionInventoryReadOnly>
    {
        public List<ActionInventoryItem> actionFrameBag = new List<ActionInventoryItem>();
        public NewActionItemsConfig newItemConfig = new NewActionItemsConfig();
        public ActionInventory(JToken data, NewActionItemsConfig newItemsCfg)
        {
            // With no result token or no frames token, the bag is an empty list.
            JToken result = data["result"];
            if (result != null)
            {
                var framesToken = result["frames"];
                actionFrameBag = framesToken != null ? framesToken.ToObject<List<ActionInventoryItem>>() : new List<ActionInventoryItem>();
            }
            // Every loaded item is marked as a frame, whatever the JSON said.
            actionFrameBag.ForEach((x) => x.itemType = Artifact.Type.Frames);
            newItemConfig = newItemsCfg ?? new NewActionItemsConfig();
        }

        public ActionInventory()
        {
        }

        public void AddActionItem(ActionInventoryItem item)
        {
            // Only frame items are stored; other item types are dropped without notice.
            switch (item.itemType)
            {
                case Artifact.Type.Frames:
                    actionFrameBag.Add(item);
                    break;
            }
        }
    }
    
    public class ActionInventoryReadOnly : ReadOnlyBase
    <ActionInventory>
    {
        public int newItemCount
        {
            get { return _object.newItemConfig.newItemsCount; }
        }
        public NewActionItemsConfig newActionItemConfig
        {
            get { return _object.newItemConfig; }
        }
        public ReadOnlyCollection<ActionInventoryItem> actionFrameBag
        {
            get { return _object.actionFrameBag == null ? null : _object.actionFrameBag.AsReadOnly(); }
        }
    }

    public class NewActionItemsConfig
    {
        public int newItemsCount = 0;
        public List<string> newActionItemsList = new List<string>();

        
        public void AddNewItem(ActionItem item, string id)
        {
            // The counter rises on every call, including repeated ids, because the list is not
            // checked for duplicates.
            newItemsCount++;
            List<string> list = null;
            switch (item.itemType)
            {
                case Artifact.Type.Frames:
                    list = newActionItemsList;
                    break;
            }
            list.Add(id);


            PlayerPrefs.SetString(PlayerPrefsKeys.newActionItemsConfigJson, JsonConvert.SerializeObject(this));
        }
    }
}
