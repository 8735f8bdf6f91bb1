/*
 * Tracks the player's current league, its expiry, last place and pending rewards, refreshing them
 * from the backend and granting reward prizes to the player. SetupDependencies has to run first,
 * since both server calls and the prize handling use the stored connection and player stats.
 * Populate copies server data in, notifies listeners and arms a timer that moves the league to
 * waitingResults; status and reward changes each go out through a single callback field that
 * LeagueReadOnly reads and writes directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mellemex.Utils;
using Kiss.Leagues;
using Kiss.Network;
using Kiss.Leagues.Lootbox;
using System.Runtime.Serialization;
using Kiss.Artifacts;
using Kiss.Config;
using Kiss.Utils;
using UnityEngine;

namespace Kiss.Stats
{
    [Serializable]
    [DataContract]
    public class League : ReadOnlyProvider<LeagueReadOnly>
    {
        [DataMember]
        public uint leagueId { get; private set; }
        [DataMember]
        public double expire { get; private set; }
        [DataMember]
        public int lastPlace { get; private set; }
        [DataMember]
        public List<Reward> rewards { get; private set; }

        /// <summary>
        /// Stored as an int under the serialized name status; every assignment, even of the
        /// unchanged value, goes through _intStatus and fires onStatusChanged.
        /// </summary>
        public LeagueStatus status
        {
            get { return (LeagueStatus) _intStatus; }
            set { _intStatus = (int) value; }
        }

        [DataMember(Name="status")]
        private int _intStatus
        {
            get { return _intStatusBack; }
            set
            {
                _intStatusBack = value;
                if (onStatusChanged != null)
                {
                    onStatusChanged();
                }
            }
        }

        /// <summary>
        /// The league counts as active while its status is unknown, active or waitingResults; any
        /// other status is inactive.
        /// </summary>
        public bool isLeagueActive{get { return status == LeagueStatus.unknown || status == LeagueStatus.active || status == LeagueStatus.waitingResults; }}

        public Action onStatusChanged;
        public Action onRewardsChanged;

        private BackendConnection _backendConnection;
        private PlayerStats _playerStats;
        public int _intStatusBack;
        public void SetupDependencies(BackendConnection backendConnection, PlayerStats playerStats)
        {
            _backendConnection = backendConnection;
            _playerStats = playerStats;
        }

        public IEnumerator UpdateLeagueStatus(ProgressState state)
        {
            // The whole progress weight goes to the single request; on failure the league keeps
            // its old data.
            var requestState = state.SeparateSubProgressWithResult<LeagueGetInfoResponse>(1f);
            yield return _backendConnection.SendServerRequestAsync<LeagueGetInfoRequest, LeagueGetInfoResponse>(requestState, new LeagueGetInfoRequest());
            if (requestState.isSuccess)
            {
                Populate(requestState.result.leagueData);
            }
        }

        public void Populate(League other)
        {
            leagueId = other.leagueId;
            expire = other.expire;
            lastPlace = other.lastPlace;
            // Takes the other league's rewards list itself, not a copy.
            rewards = other.rewards;
            status = other.status;

            CheckRewardsChanged();
            
            // Clears any pending Finish before scheduling a new one, passing expire truncated to
            // int, e.g. 3600.7 becomes 3600.
            CoroutinesHost.PreventDelayedInvoke(Finish);
            CoroutinesHost.DelayedInvoke((int)expire, Finish);
        }

        public void CheckRewardsChanged()
        {
            if (onRewardsChanged != null)
            {
                onRewardsChanged();
            }
        }

        public IEnumerator GetAndAcceptRewards(ProgressWithResultState<Prizes> state, int leagueId)
        {
            var requestParams = new LeagueGetRewardsRequest
            {
                leagueId = leagueId,
            };
            var requestState = new ProgressWithResultState<LeagueGetRewardsResponse>(state, false);
            // The reward result is used only when the response and both nested results are
            // present; otherwise state.result is left as it was.
            yield return state.SafeContinue(_backendConnection.SendServerRequestAsync<LeagueGetRewardsRequest, LeagueGetRewardsResponse>(requestState, requestParams));
            if (requestState.isSuccess && requestState.result != null && requestState.result.result != null)
            {
                state.result = requestState.result.result.rewards;
                if (state.result.defaultGroup != null)
                {
                    GiveLootboxPrizesGroup(state.result.defaultGroup);
                }

                if (state.result.rareGroup != null)
                {
                    GiveLootboxPrizesGroup(state.result.rareGroup);
                }

                state.result.rewardTotalCoins = requestState.result.result.rewardTotalCoins;
            }
            
            
            // Here leagueId is the parameter, not the property; the matching reward entry is
            // dropped and listeners notified even when the request failed.
            var reward = rewards.Find(x => x.prevLeagueId == leagueId);
            if (reward != null)
            {
                rewards.Remove(reward);
            }

            CheckRewardsChanged();
        }

        private void Finish()
        {
            // Assigning status fires onStatusChanged, which is how listeners learn the expiry
            // timer elapsed.
            status = LeagueStatus.waitingResults;
        }

        private void GiveLootboxPrizesGroup(Prizes.Group prizesGroup)
        {
            if (prizesGroup.products != null)
            {
                foreach (var product in prizesGroup.products)
                {
                    _playerStats.AddProduct(product.productId, (ulong)product.count);
                }
            }

            if (prizesGroup.freeGifts != null)
            {
                foreach (var gift in prizesGroup.freeGifts)
                {
                    // Gifts missing from the game config are logged and skipped; the rest of the
                    // group is still granted.
                    Gift cfgGift = GameConfig.instance.gifts.Find(gift.id);
                    if (cfgGift == null)
                    {
                        Debug.LogError("Cant add received prizes gift: " + gift.id + " - not found in config");
                        continue;
                    }

                    _playerStats.profile.AddGifts(cfgGift, gift.count);
                }
            }

            if (prizesGroup.goods != null)
            {
                foreach (var expiredGood in prizesGroup.goods)
                {
                    // Each good's finishTime becomes the estimate, and AddEstimatedGood routes it
                    // into the matching inventory bag, marking it new.
                    _playerStats.inventory.AddEstimatedGood(new EstimatedGood
                    {
                        id = expiredGood.id,
                        type = expiredGood.type,
                        estimate = expiredGood.finishTime
                    });
                }
            }
        }
    }
    
    public class LeagueReadOnly : ReadOnlyBase<League>
    {
        public uint leagueId { get { return _object.leagueId; } }
        public double expire { get { return _object.expire; } }
        public int lastPlace { get { return _object.lastPlace; } }
        public ReadOnlyCollection<RewardReadOnly> rewards { get { return GetReadOnlyCollection<Reward, RewardReadOnly>(_object.rewards);} }
        public LeagueStatus status { get { return _object.status; } }

        /// <summary>
        /// Setting replaces the League's single callback rather than adding to it, so only the last
        /// assigned listener is called.
        /// </summary>
        public Action onStatusChanged { set { _object.onStatusChanged = value; } get { return _object.onStatusChanged; } }
        public Action onRewardsChanged { set { _object.onRewardsChanged = value; } get { return _object.onRewardsChanged; } }
    }
}
