/*
 * Keeps the player's owned frames, hats and icons in three typed bags; each bag drops timed goods
 * on a one-second coroutine and raises an event whenever its contents change. Inventory builds the
 * bags from a server response, links each bag back to itself and relays bag change events as
 * onNewItemAdded; read-only wrappers relay them again to outside listeners. Appending a good also
 * records its id in NewItemsConfig, which counts unseen items and saves itself to PlayerPrefs as
 * JSON.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Kiss.Artifacts;
using Kiss.Config;
using Kiss.Utils;
using Mellemex.Utils;
using Newtonsoft.Json;
using UnityEngine;

namespace Kiss.Stats
{
	[Serializable]
	public class Inventory : ReadOnlyProvider<InventoryReadOnly>
	{
		public InventoryBag framesBag = new InventoryBag(Artifact.Type.Frames);
		public InventoryBag hatsBag = new InventoryBag(Artifact.Type.Hats);
		public InventoryBag iconsBag = new InventoryBag(Artifact.Type.Icons);
	    public NewItemsConfig newItemConfig = new NewItemsConfig();

		private List<InventoryBag> _bags;
		
		public Inventory()
		{}

		/// <summary>
		/// Bags missing from data["result"] are created empty, so all three fields are set after
		/// construction; each bag is sorted, starts its expiry loop and gets the back-link to this
		/// inventory that AppendGood needs.
		/// </summary>
		public Inventory(Newtonsoft.Json.Linq.JToken data, NewItemsConfig newItemsCfg)
		{
			_bags = data["result"] != null ? data["result"].ToObject<List<InventoryBag>>() : new List<InventoryBag>();
			
			framesBag = _bags.Find(bag => bag.type == Artifact.Type.Frames) ?? new InventoryBag(Artifact.Type.Frames);
			framesBag.Sort();
			framesBag.StartCheckingGoodsFinishTime();
			framesBag.inventory = this;
			
			hatsBag = _bags.Find(bag => bag.type == Artifact.Type.Hats) ?? new InventoryBag(Artifact.Type.Hats);
			hatsBag.Sort();
			hatsBag.StartCheckingGoodsFinishTime();
			hatsBag.inventory = this;
			
			iconsBag = _bags.Find(bag => bag.type == Artifact.Type.Icons) ?? new InventoryBag(Artifact.Type.Icons);
			iconsBag.Sort();
			iconsBag.StartCheckingGoodsFinishTime();
			iconsBag.inventory = this;

			SubscribeBagsAddingItemEvents();
			// A null saved config falls back to a fresh one with a zero count.
			newItemConfig = newItemsCfg ?? new NewItemsConfig();
		}
		
		public event Action onNewItemAdded;
	    
		public int newItemCount { get { return newItemConfig.newItemsCount; } }
		
		public void ResetNewItemsConfig()
		{
			newItemConfig = new NewItemsConfig();
			// Writes an empty string rather than deleting the key, clearing the saved new-item
			// state.
			PlayerPrefs.SetString(PlayerPrefsKeys.newItemsConfigJson, string.Empty);
		}

		public void AddExpiredGood(ExpiredGood good)
		{
			switch (good.type)
			{
				case Artifact.Type.Frames:
					framesBag.AppendGood(good);
					break;
				
				case Artifact.Type.Hats:
					hatsBag.AppendGood(good);
					break;
				
				case Artifact.Type.Icons:
					iconsBag.AppendGood(good);
					break;
			}
		}
		
		/// <summary>
		/// Wraps the estimated good in an ExpiredGood and takes the same path as an expired good,
		/// so it is marked new and fires change events.
		/// </summary>
		public void AddEstimatedGood(EstimatedGood estimatedGood)
		{
			AddExpiredGood(new ExpiredGood(estimatedGood, 1));
		}
		
		public void Reset()
		{
			framesBag = new InventoryBag(Artifact.Type.Frames);
			hatsBag = new InventoryBag(Artifact.Type.Hats);
			iconsBag = new InventoryBag(Artifact.Type.Icons);
		}

		private void SubscribeBagsAddingItemEvents()
		{
			framesBag.onBagChanged += FireNewItemAddedEvent;
			hatsBag.onBagChanged += FireNewItemAddedEvent;
			iconsBag.onBagChanged += FireNewItemAddedEvent;
		}

		private void FireNewItemAddedEvent()
		{
			if (onNewItemAdded != null)
			{
				onNewItemAdded();
			}
		}
	}

	[Serializable]
	public class InventoryBag : ReadOnlyProvider<InventoryBagReadOnly>
	{
		public Artifact.Type type;
		[JsonIgnore]
		public Inventory inventory;
		
		[JsonProperty("states")]
		public List<ExpiredGood> goods = new List<ExpiredGood>();

		public InventoryBag()
		{}
		public InventoryBag(Artifact.Type newBagType)
		{
			type = newBagType;
		}
		
		public event Action onBagChanged;

		public void StartCheckingGoodsFinishTime()
		{
			CoroutinesHost.StartCoroutine(CheckGoodsFinishTime());
		}
		
		private System.Collections.IEnumerator CheckGoodsFinishTime()
		{
			// Loops without end, pausing one second per pass; goods whose finishTime is positive
			// and not later than the current Unix time are removed, and a finishTime of zero or
			// less never expires.
			while (true)
			{
				var itemsToDelete = new List<string>();
				foreach (var good in goods)
				{
					if (good.finishTime > 0 && (ulong)good.finishTime <= DateUtils.ConvertToUnixTimestamp(DateTime.Now))
					{
						itemsToDelete.Add(good.id);
					}
				}

				// Ids are collected first and removed after the foreach, because removing from
				// goods while enumerating it would throw.
				if (itemsToDelete.Count > 0)
				{
					foreach (var item in itemsToDelete)
					{
						RemoveGoodById(item);
					}
				}
				yield return new WaitForSeconds(1);
			}
		}
		
		public void AppendGood(ExpiredGood good)
		{
			// Needs inventory set, as Inventory's constructor does; NewItemsConfig ignores an id
			// it already lists.
			inventory.newItemConfig.AddNewItem(good.type, good.id);
			
			if (good.type == Artifact.Type.Hats)
			{
				var goodItem = GameConfig.instance.inventory.hatsGroup.FindItem(good.id);
				// A non-animated hat from the config replaces every non-animated hat already in
				// the bag, so at most one such hat is kept; animated hats and ids not in the
				// config stay.
				if (goodItem != null && !goodItem.isAnimated)
				{
					goods.RemoveAll(expiredGood =>
					{
						var item = GameConfig.instance.inventory.hatsGroup.FindItem(expiredGood.id);
						return (item != null && !item.isAnimated);
					});
				}
			}

			if (good.type == Artifact.Type.Icons)
			{
				// Icons stack by level: re-adding an id held at level 2 gives the new good level 3
				// and drops the old entry; a first copy gets level 1.
				var foundedGood = FindGood(good.id); 
				good.level = foundedGood != null ? foundedGood.level + 1 : 1;
				goods.RemoveAll(expiredGood => expiredGood.id == good.id);
			}

			// Contains compares with ExpiredGood's equality, so a good already in the list is not
			// added again.
			if (!goods.Contains(good))
			{
				goods.Add(good);
			}

            Sort();
			FireBagChangedEvent();
		}
		
		public void RemoveGoodById(string id)
		{
			goods.RemoveAll(good => good.id == id);
			FireBagChangedEvent();
		}

	    private void FireBagChangedEvent()
	    {
	        if (onBagChanged != null)
	        {
	            onBagChanged();
	        }
	    }
		
		private ExpiredGood FindGood(string id)
		{
			return goods.Find(good => good.id == id);
		}

		/// <summary>
		/// Every bag orders goods by finishTime, latest first, so 300, 100, 0 stays in that order
		/// and goods without an expiry time end up last; icons also put the VIP icon ahead of all
		/// others.
		/// </summary>
		public void Sort()
		{
			switch (type)
			{
				case Artifact.Type.Icons:
					SortIcons();
					break;
				
				case Artifact.Type.Frames:
					SortFrames();
					break;
				
				case Artifact.Type.Hats:
					SortHats();
					break;
				
				default:
					break;
			}
		}

		private void SortIcons()
		{
			goods.Sort((good1, good2) =>
			{
				if (good1.id == Artifact.vipIconId)
				{
					return -1;
				}

				if (good2.id == Artifact.vipIconId)
				{
					return 1;
				}

				return good2.finishTime.CompareTo(good1.finishTime);
			});
		}

		private void SortFrames()
		{
			goods.Sort((good1, good2) => good2.finishTime.CompareTo(good1.finishTime));
		}

		private void SortHats()
		{
			goods.Sort((good1, good2) => good2.finishTime.CompareTo(good1.finishTime));
		}
		
	}

	public class InventoryReadOnly : ReadOnlyBase<Inventory>
	{
		public InventoryBagReadOnly framesBag { get { return _object.framesBag.readOnly; } }
		public InventoryBagReadOnly hatsBag { get { return _object.hatsBag.readOnly; } }
		public InventoryBagReadOnly iconsBag { get { return _object.iconsBag.readOnly; } }

		public int newItemCount { get { return _object.newItemCount; } }
		public NewItemsConfig newItemConfig { get { return _object.newItemConfig; } }
		public event Action onNewItemAdded;
		
		public void ResetNewItemsConfig()
		{
			_object.ResetNewItemsConfig();
		}
		
		/// <summary>
		/// Subscribes when the wrapped inventory is assigned and re-raises its onNewItemAdded to
		/// this wrapper's own listeners.
		/// </summary>
		protected override void OnObjectChanged()
		{
			if (_object != null)
			{
				_object.onNewItemAdded += OnNewItemAdded;
			}
		}

		private void OnNewItemAdded()
		{
			if (onNewItemAdded != null)
			{
				onNewItemAdded();
			}
		}
    }

	public class InventoryBagReadOnly : ReadOnlyBase<InventoryBag>
	{
		public event Action onBagChanged;
		public Artifact.Type type { get { return _object.type; } }
		/// <summary>
		/// Builds a new list of read-only goods on each read, so the result is a snapshot of the
		/// bag at that moment.
		/// </summary>
		public ReadOnlyCollection<ExpiredGoodReadOnly> goods { get { return _object.goods != null ? _object.goods.Select(x => x.readOnly).ToList().AsReadOnly() : null; } }
		
		protected override void OnObjectChanged()
		{
			if (_object != null)
			{
				_object.onBagChanged += OnBagChanged;
			}
		}

		private void OnBagChanged()
		{
			if (onBagChanged != null)
			{
				onBagChanged();
			}
		}
	}
	
	public class NewItemsConfig
	{
		public int newItemsCount = 0;
		public List<string> newFramesItemList = new List<string>();
		public List<string> newHatsItemList = new List<string>();
		public List<string> newIconsItemList = new List<string>();

		/// <summary>
		/// The count only rises when an id is new for its type, while the JSON is saved on every
		/// call even when nothing changed.
		/// </summary>
		public void AddNewItem(Artifact.Type type, string id)
		{
			bool itemAdded = false;
			switch (type)
			{
				case Artifact.Type.Frames:
					if (!newFramesItemList.Contains(id))
					{
						newFramesItemList.Add(id);
						itemAdded = true;
					}
					break;
				
				case Artifact.Type.Hats:
					if (!newHatsItemList.Contains(id))
					{
						newHatsItemList.Add(id);
						itemAdded = true;
					}
					break;
				
				case Artifact.Type.Icons:
					if (!newIconsItemList.Contains(id))
					{
						newIconsItemList.Add(id);
						itemAdded = true;
					}
					break;
				
				default:
					Debug.Log("Unknown inventory type: " + type);
					break;
			}
			
			if (itemAdded)
			{
				newItemsCount++;
			}

			PlayerPrefs.SetString(PlayerPrefsKeys.newItemsConfigJson, JsonConvert.SerializeObject(this));
		}
	}
}
