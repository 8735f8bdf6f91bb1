/*
 * Keeps a local list of blocked user ids and mirrors additions and removals to the backend.
 * SetupDependencies must set the connection before AddToBlackList or DeleteFromBlackList is
 * called. Lookups read only the local list, and BlackListReadOnly forwards its reads to it.
 */
namespace Kiss.Stats
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using Kiss.Network;
    using Kiss.Utils;
    using UnityEngine;

    [Serializable]
    public class BlackList : ReadOnlyProvider<BlackListReadOnly>
    {
        public List<ulong> usersIds = new List<ulong>();

        BackendConnection _backendConnection;
        
        public BlackList()
        {
            
        }
        
        public void SetupDependencies(BackendConnection backendConnection)
        {
            this._backendConnection = backendConnection;
        }
        
        /// <summary>
        /// Clears only the local list and sends no request.
        /// </summary>
        public void Reset()
        {
            usersIds.Clear();
        }

        public void AddToBlackList(ulong id)
        {
            // A duplicate add returns early and sends no request. DeleteFromBlackList likewise
            // skips ids that are not in the list.
            if (this.usersIds.Contains(id))
            {
                return;
            }
            // The id is added locally before the request is sent. Both callbacks are empty, so a
            // failed request leaves the local list changed.
            this.usersIds.Add(id);
            this._backendConnection.SendServerRequestAsync<BlackListAddRequest, BlackListAddResponse>(new BlackListAddRequest() { id = id }, (response) => { }, (response) => { });
        }

        public void DeleteFromBlackList(ulong id)
        {
            if (!this.usersIds.Contains(id))
            {
                return;
            }
            this.usersIds.Remove(id);
            this._backendConnection.SendServerRequestAsync<BlackListRemoveRequest, BlackListRemoveResponse>(new BlackListRemoveRequest() { id = id }, (response) => { }, (response) => { });
        }

        public bool IsPlayerInBlackList(ulong userId)
        {
            return usersIds.Contains(userId);
        }
    }
    
    public class BlackListReadOnly : ReadOnlyBase
    <BlackList>
    {
        public ReadOnlyCollection<ulong> usersIds { get { return _object.usersIds.AsReadOnly(); } }

        public bool IsPlayerInBlackList(ulong userId)
        {
            return _object.IsPlayerInBlackList(userId);
        }
    }
}
