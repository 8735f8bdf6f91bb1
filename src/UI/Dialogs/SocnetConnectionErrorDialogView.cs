using UnityEngine;
using UnityEngine.SocialPlatforms;
using Kiss;
using System.Runtime.Serialization.Formatters.Binary;
using Kiss.UI.Dialogs;
using Kiss.UI.Room;
using Kiss.UI.Rooms;
using Kiss.LootBoxes;
using Kiss.Tournament;
using Kiss.BackendInteraction;
using Kiss.Config;
using Mellemex.Push;
using Mellemex.Socnet;
using Kiss.Stats;
using Kiss.UI.Authorization;
using Mellemex.Socnet.FakeSocnet;
using Kiss.UI.Rooms;
using Kiss.UI.Tournament;
using Karma;
using Kiss.Encrypt;
using Kiss.Network;
using Kiss.Network_Custom;
using Kiss.Statistics;

using Mellemex.Utils;
using Kiss.Rooms;
using Kiss.Utils;
using Kiss.InGameNotification;
using UnityEngine.UI;
using Kiss.Sales.Animated;
using Statistics;
using Kiss.Stickers;
using Kiss.Tutorial;
using Kiss.UI.Panels;
using Kiss.Purchasing;
using Kiss.ABTests;

using Kiss.Utils.Trackers;
using Kiss.Networking;
using Kiss.XpSystem;
using Kiss.Segment;

namespace Kiss.UI.Dialogs
{
	public class SocnetConnectionErrorDialogView : AnimatedAppearDialogView<SocnetConnectionErrorDialog>
	{
		[SerializeField]
		private Text _description;

		public void OnChooseOtherPressed()
		{
			_model.ChooseOtherSocnet();
			Hide();
		}

		public void SetDescriptionText(string text)
		{
			if (Debug.isDebugBuild)
			{
				_description.text = text;
			}
			else
			{
				_description.gameObject.SetActive(false);
			}
		}
	}
}
