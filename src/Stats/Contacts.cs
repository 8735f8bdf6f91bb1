/*
 * Keeps the player's contact list and two server-fetched online lists, all loaded through the
 * backend connection given to SetupDependencies. Adding or deleting a contact sends a request
 * without waiting for a reply and updates the local list at once. Requests for online interactions
 * are throttled by a cooldown taken from game config. A read-only view exposes the contact list
 * and a lookup by id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Kiss.Config;
using Kiss.Network;
using Kiss.Network.Events;
using Kiss.Player;
using Kiss.Utils;
using Mellemex.Utils;

namespace Kiss.Stats
{
	[Serializable]
	public class Contacts : ReadOnlyProvider<PlayerContactsReadOnly>
	{
		public List<ShortProfile> profiles = new List<ShortProfile>();
		public List<ShortProfile> profilesOnline = new List<ShortProfile>();
		public List<ShortProfile> interactionsOnline = new List<ShortProfile>();

		/// <summary>
		/// Earliest local time at which the next online-interactions request may go out; null means
		/// no request has been made yet.
		/// </summary>
		private DateTime? _allowInteractionRequestDate;
		private BackendConnection _backendConnection;

		public void SetupDependencies(BackendConnection backendConnection)
		{
			_backendConnection = backendConnection;
		}

		public void Reset()
		{
			profiles.Clear();
			profilesOnline.Clear();
			interactionsOnline.Clear();
		}
		
		/// <summary>
		/// Gives the whole parent progress to the request. On success the server list replaces
		/// profiles outright rather than merging with it; on failure the old list is kept.
		/// </summary>
		public IEnumerator Load(ProgressState state)
		{
			ProgressWithResultState<ContactsListResponse> requestState = state.SeparateSubProgressWithResult<ContactsListResponse>(1f);
			yield return requestState.SafeContinue(_backendConnection.SendServerRequestAsync<ContactsListRequest, ContactsListResponse>(requestState, new ContactsListRequest()));
			
			if (requestState.isSuccess)
				profiles = requestState.result.contacts;
		}

		public bool ContainsContactById(ulong id)
		{
			return profiles.Find(userInfo => userInfo.userId == id) != null;
		}

		/// <summary>
		/// The add request is not awaited, so the local entry appears whatever the server answers.
		/// No duplicate check is made here, so callers use ContainsContactById first.
		/// </summary>
		public void AddContact(Profile profile)
		{
			_backendConnection.SendServerRequestAsync<ContactsAddRequest, Newtonsoft.Json.Linq.JObject>(new ContactsAddRequest { userId = profile.userId });
			profiles.Add(new ShortProfile(profile));
		}

		/// <summary>
		/// Sends the delete request without waiting for it and removes every local entry with that
		/// id.
		/// </summary>
		public void DeleteContact(ulong id)
		{
			_backendConnection.SendServerRequestAsync<ContactsDeleteRequest, Newtonsoft.Json.Linq.JObject>(new ContactsDeleteRequest { userId = id });
			profiles.RemoveAll(userInfo => userInfo.userId == id);
		}

		/// <summary>
		/// On success a null result becomes an empty list; on failure the previous online list is
		/// kept.
		/// </summary>
		public IEnumerator GetOnlineContacts(ProgressState state)
		{
	        ProgressWithResultState<ContactsOnlineResponse> requestState = state.SubProgressWithResult<ContactsOnlineResponse>(1f);
	        yield return requestState.SafeContinue(_backendConnection.SendServerRequestAsync<ContactsOnlineRequest, ContactsOnlineResponse>(requestState, new ContactsOnlineRequest()));
	        
	        if (requestState.isSuccess)
		        profilesOnline = requestState.result.result ?? new List<ShortProfile>();
		}

	    /// <summary>
	    /// Ends without a request while the cooldown is running. For example, with a cooldown of 30
	    /// seconds, a call at time t allows the next request at t+30, and a call at t+10 returns at
	    /// once. The cooldown is stamped before the request is sent, so a failed request still
	    /// blocks retries until it passes.
	    /// </summary>
	    public IEnumerator GetOnlineInteractions(ProgressState state)
	    {
		    DateTime nowTime = DateTime.Now;
		    if (_allowInteractionRequestDate != null && _allowInteractionRequestDate > nowTime)
			    yield break;
		    _allowInteractionRequestDate = nowTime.AddSeconds(GameConfig.instance.interactionsTopConfig.cooldownRequest);
		    
		    ProgressWithResultState<InteractionsOnlineResponse> requestState = state.SubProgressWithResult<InteractionsOnlineResponse>(1f);
		    yield return requestState.SafeContinue(_backendConnection.SendServerRequestAsync<InteractionsOnlineRequest, InteractionsOnlineResponse>(requestState, new InteractionsOnlineRequest()));
	        
		    if (requestState.isSuccess)
			    interactionsOnline = requestState.result.result ?? new List<ShortProfile>();
	    }
	}
	
	/// <summary>
	/// Read-only view over Contacts that exposes the profiles as read-only wrappers.
	/// </summary>
	public class PlayerContactsReadOnly : ReadOnlyBase<Contacts>
	{
		public ReadOnlyCollection<ShortProfileReadOnly> profiles
		{
			get { return GetReadOnlyCollection<ShortProfile, ShortProfileReadOnly>(_object.profiles); }
		}

		public bool ContainsContactById(ulong id)
		{
			return _object.ContainsContactById(id);
		}
	}
}
