/*
 * Stores one message dialog per user id and adds batches of messages to the start or the end of a
 * dialog, creating the dialog when the first batch for that user arrives. A read-only view exposes
 * the dialogs and a lookup by id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Kiss.Dialogs;
using Kiss.Network;
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Stats
{
	[Serializable]
	public class Dialogs : ReadOnlyProvider<DialogsReadOnly>
	{
		public List<PersonalDialogData> list = new List<PersonalDialogData>();
		
		public bool ContainsDialogById(UInt64 id)
		{
			return list.Find(personalDialogs => personalDialogs.userId == id) != null;
		}
		
		/// <summary>
		/// The local variable shadows the field, so this.list refers to the stored dialogs. With
		/// atStart true, a batch [a,b] added to [c,d] gives [a,b,c,d]; with false it gives
		/// [c,d,a,b].
		/// </summary>
		public void AddMessagesInDialogById(UInt64 userId, List<Message> messages, bool atStart = true)
		{
			PersonalDialogData list = this.list.FirstOrDefault(dialog => dialog.userId == userId);
			
			if (list == null)
			{
				list = new PersonalDialogData { userId = userId };
				this.list.Add(list);
			}
			
			if (atStart)
				list.messages.InsertRange(0, messages);
			else
				list.messages.AddRange(messages);
		}

		/// <summary>
		/// Removes every dialog, along with its messages.
		/// </summary>
		public void Reset()
		{
			list.Clear();
		}
	}

	public class DialogsReadOnly : ReadOnlyBase<Dialogs>
	{
		public ReadOnlyCollection<PersonalDialogDataReadOnly> list
		{
			get { return GetReadOnlyCollection<PersonalDialogData, PersonalDialogDataReadOnly>(_object.list); }
		}

		public bool ContainsDialogById(UInt64 id)
		{
			return _object.ContainsDialogById(id);
		}
	}
}
