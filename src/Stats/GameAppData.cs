/*
 * Holds the list of guests and exposes it through a read-only view whose collection is built from
 * the current list on each read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Kiss.Artifacts;
using Kiss.Config;
using Kiss.Effects;
using Kiss.Leagues;
using Kiss.Network;
using Kiss.Player;
using Kiss.Room;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.Stats
{
	[Serializable]
	public class Guests : ReadOnlyProvider<GuestsReadOnly>
	{
		public List<Guest> list = new List<Guest>();

		public void Reset()
		{
			list.Clear();
		}
		
		public void UpdateData(List<Guest> newGuests)
		{
			// Stores the caller's list object itself rather than a copy, so later edits to that
			// list show up here.
			list = newGuests;
		}
	}
	
	public class GuestsReadOnly : ReadOnlyBase<Guests>
	{
		public ReadOnlyCollection<GuestReadOnly> list { get { return GetReadOnlyCollection<Guest, GuestReadOnly>(_object.list); } }
	}
}
