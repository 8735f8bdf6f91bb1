/*
 * Builds one group block of the clan league list: a ranked clan slot per clan with separators
 * between them, then a row of prize slots and an optional next or previous league cup. Both the
 * clan slots and the reward slots are reused rather than destroyed. Clan slots and separators are
 * rediscovered from the container's children on each call. Reward slots are tracked in two lists
 * that persist between calls. Sibling order is the display order, so each reused item is moved to
 * the end as it is filled.
 */
using System.Collections.Generic;
using System.Linq;
using Kiss.Basic;
using Kiss.Config;
using Kiss.Stats;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Leagues
{
	public class ClanLeaguePlacesGroup : ValidateMonoBehaviour
	{
		/// <summary>
		/// Chooses which cup icon, if any, sits after the prizes: the lower league's, the higher
		/// league's, or none.
		/// </summary>
		public enum CupType : int
		{
			Previous,
			Next,
			Nothing
		}
		[SerializeField] private RatingClanSlot _clubSlotPrefab;
		[SerializeField] private GameObject _noLeadersYetSlot;
		[SerializeField] private GameObject _separatorPrefab;
		[SerializeField] private Transform _slotsContainer;
		[SerializeField] private Text _rewardCaption;
		[SerializeField] private ProductRewardSlot _productRewardSlotPrefab;
		[SerializeField] private GameObject _prevCupReward;
		[SerializeField] private GameObject _nextCupReward;
		[SerializeField] private GameObject _shadowOfReward;
		[SerializeField] private HorizontalLayoutGroup _rewardsSlotsContainer;

		private Prizes _prizes;

		/// <summary>
		/// Reward slots move between these lists: hidden ones wait in the pool, and shown ones are
		/// on scene until the next rebuild.
		/// </summary>
		private List<ProductRewardSlot> _productRewardSlotsPool;
		private List<ProductRewardSlot> _productRewardSlotsOnScene;
		public void Initialize(ClanLeagueGroup group, bool isLessMinPoints, Prizes prizes, CupType cupType)
		{
			InitClansList(group, isLessMinPoints);
			// The rewards row shows when there is a cup or prizes. With a cup but null prizes, the
			// product slots are left untouched and only the cup is toggled.
			if ((cupType != CupType.Nothing || prizes != null))
			{
				_rewardsSlotsContainer.gameObject.SetActive(true);
				_rewardCaption.gameObject.SetActive(true);
				InitializeRewardsList(prizes);
				var clanLeague = PlayerStats.readOnly.clanLeague;
				_nextCupReward.SetActive(cupType == CupType.Next);
				if(cupType == CupType.Next)
				{
					// The next cup loads only if the next id is within the configured range.
					// Otherwise the image keeps whatever it showed before.
					uint maxLeagueId = GameConfig.instance.clanLeagueConfig.leagues.Max(x => x.leagueId);
					if(clanLeague.leagueId + 1 <= maxLeagueId)
					{
						var rawImage = _nextCupReward.GetComponentInChildren<RemoteRawImage>();
						if (rawImage != null)
						{
							rawImage.Load(GameConfig.instance.GetClanLeagueCupImageUrl(clanLeague.leagueId + 1));
						}
					}
				}
				_prevCupReward.SetActive(cupType == CupType.Previous);
				if(cupType == CupType.Previous)
				{
					// Mirrors the Next branch, bounded by the smallest configured league id.
					uint minLeagueId = GameConfig.instance.clanLeagueConfig.leagues.Min(x => x.leagueId);
					if(clanLeague.leagueId - 1 >= minLeagueId)
					{
						var rawImage = _prevCupReward.GetComponentInChildren<RemoteRawImage>();
						if (rawImage != null)
						{
							rawImage.Load(GameConfig.instance.GetClanLeagueCupImageUrl(clanLeague.leagueId - 1));
						}
					}
				}
			}
			else
			{
				// Only this branch hides the shadow; the branch above never turns it back on.
				_rewardsSlotsContainer.gameObject.SetActive(false);
				_shadowOfReward.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Needs the pool lists created before PoolAllRewardSlots and GetRewardSlots touch them.
		/// </summary>
		private void InitializeRewardsList(Prizes prizes)
		{
			if(prizes == null)
			{
				return;
			}
			if (_productRewardSlotsPool == null)
			{
				_productRewardSlotsPool = new List<ProductRewardSlot>();
			}
			if (_productRewardSlotsOnScene == null)
			{
				_productRewardSlotsOnScene = new List<ProductRewardSlot>();
			}

			// Returns the previous call's slots first, so repeated calls reuse them instead of
			// stacking new ones.
			PoolAllRewardSlots();
			foreach (var prod in prizes.products)
			{
				ProductRewardSlot slot = GetRewardSlots();
				slot.gameObject.SetActive(true);
				slot.transform.SetAsLastSibling();
				slot.Initialize(prod.productId, (int)prod.count, ProductSize.small);
			}
			// Keeps the cup icons after every product slot in the horizontal row.
			_nextCupReward.transform.SetAsLastSibling();
			_prevCupReward.transform.SetAsLastSibling();
		}

		/// <summary>
		/// Takes the oldest pooled slot, or instantiates one under the rewards container. In both
		/// cases it is recorded as on scene so the next rebuild can reclaim it.
		/// </summary>
		private ProductRewardSlot GetRewardSlots()
		{
			ProductRewardSlot slot;
			if (_productRewardSlotsPool.Count == 0)
			{
				slot = Instantiate(_productRewardSlotPrefab.gameObject, _rewardsSlotsContainer.transform).GetComponent<ProductRewardSlot>();
			}
			else
			{
				slot = _productRewardSlotsPool[0];
				_productRewardSlotsPool.RemoveAt(0);
			}
			_productRewardSlotsOnScene.Add(slot);
			return slot;
		}

		private void PoolAllRewardSlots()
		{
			while (_productRewardSlotsOnScene.Count > 0)
			{
				_productRewardSlotsOnScene[0].gameObject.SetActive(false);
				_productRewardSlotsPool.Add(_productRewardSlotsOnScene[0]);
				_productRewardSlotsOnScene.RemoveAt(0);
			}
		}

		/// <summary>
		/// Every existing child is hidden and sorted into a clan slot pool or a separator pool. The
		/// no-leaders placeholder is kept out of both. Anything left unused from the pools stays
		/// hidden.
		/// </summary>
		private void InitClansList(ClanLeagueGroup group, bool isLessMinPoints)
		{
			List<RatingClanSlot> clanSlotsPool = new List<RatingClanSlot>();
			List<GameObject> clanSeparatorsPool = new List<GameObject>();
			//registrating pool
			foreach (Transform slot in _slotsContainer)
			{
				slot.gameObject.SetActive(false);
				RatingClanSlot clanSlot = slot.GetComponent<RatingClanSlot>();
				if(clanSlot == null && slot.gameObject != _noLeadersYetSlot)
				{
					clanSeparatorsPool.Add(slot.gameObject);
				}
				else if(clanSlot != null)
				{
					clanSlotsPool.Add(clanSlot);
				}
			}

			// The placeholder shows when the group has a null or empty clan list.
			_noLeadersYetSlot.SetActive(group.clans == null || group.clans.Count == 0);

			for (int i = 0; group.clans != null && i < group.clans.Count; i++)
			{
				var clan = group.clans[i];
				// A broken entry is logged and skipped, but i still counts it, so the separator
				// rule below uses the full list length.
				if(clan == null || clan.clanInfo == null)
				{
					Debug.LogException(new System.Exception($"Can't initalize clan league slot, clan: {clan}" + (clan != null ? $" clan.clanInfo: {clan.clanInfo}" : string.Empty)));
					continue;
				}
				//registrating clan slot
				RatingClanSlot clanSlot = null;
				if (clanSlotsPool.Count > 0)
				{
					clanSlot = clanSlotsPool[0];
					clanSlotsPool.RemoveAt(0);
					clanSlot.gameObject.SetActive(true);
					clanSlot.transform.SetAsLastSibling();
				}
				else
				{
					// Instantiate with a parent appends the new slot as the container's last
					// child, so no reordering is needed.
					clanSlot = Instantiate(_clubSlotPrefab.gameObject, _slotsContainer).GetComponent<RatingClanSlot>();
				}
				// The money marker goes only to places 1 to 3 in subgroups 1 to 3, and only when
				// the group has reached the minimum points. Example: place 2 in subgroup 1 gets
				// it, but place 2 in subgroup 4 does not.
				bool markerMoney = (!isLessMinPoints && (clan.place <= 3 && group.subgroupId <= 3));
				clanSlot.Initialize(clan, clan.place, clan.clanInfo.points, isLessMinPoints, markerMoney);
				//registrating separator
				if (PlayerStats.readOnly.profile != null && (int)clan.clanInfo.id != PlayerStats.readOnly.profile.clanId && i + 1 < group.clans.Count)
				{
					if (clanSeparatorsPool.Count > 0)
					{
						var separator = clanSeparatorsPool[0];
						clanSeparatorsPool.RemoveAt(0);
						separator.gameObject.SetActive(true);
						separator.transform.SetAsLastSibling();
					}
					else
					{
						Instantiate(_separatorPrefab, _slotsContainer);
					}
				}
			}
		}
	}
}
