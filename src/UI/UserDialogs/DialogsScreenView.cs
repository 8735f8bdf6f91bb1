/*
 * Screen view with two DialogsPageView pages, one for dialogs and one for wards. It forwards every
 * list, counter and stub call to the page chosen by the isWards flag. OnInitialized wires both
 * pages to the view model's click and search handlers and links each tab toggle to ShowPage. A
 * banner for a fixed ad point is shown or hidden through the Advertising singleton.
 */
using System.Collections.Generic;
using Kiss.Advertisement;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.UserDialogs
{
	public class DialogsScreenView : SpinnerLoadingScreen<DialogsScreen>
	{
		private const string adPoint = "banner_dialogs";

		[SerializeField]
		private DialogsPageView _dialogsPage;

		[SerializeField]
		private DialogsPageView _wardsPage;

		[SerializeField]
		private Toggle _dialogsTab;

		[SerializeField]
		private Toggle _wardsTab;

		[SerializeField]
		private GameObject _adsPanel;

		public void OnBackButtonPressed()
		{
			_viewModel.ShowPreviousScreen();
		}

		/// <summary>
		/// Each public page call routes through GetPage, so true targets the wards page and false
		/// the dialogs page.
		/// </summary>
		public void SetDialogsList(List<IScrollElementData> dialogs, bool isWards)
		{
			GetPage(isWards).SetDialogsList(dialogs);
		}

		public void CreateNewDialog(DialogElementData dialogData, bool isWard)
		{
			GetPage(isWard).CreateNewDialog(dialogData);
		}

		public void UpdateDialog(DialogElementData dialogData, bool isWard)
		{
			GetPage(isWard).UpdateDialog(dialogData);
		}

		public void UpdateUnreadCounter(int count, bool isWards)
		{
			GetPage(isWards).SetUnreadCount(count);
		}

		public void ShowDialogsStub(bool isWards)
		{
			GetPage(isWards).ShowDialogsStub();
		}

		public void HideDialogsStub(bool isWards)
		{
			GetPage(isWards).HideDialogsStub();
		}

		public void ShowSearchStub(bool isWards)
		{
			GetPage(isWards).ShowSearchStub();
		}

		public void HideSearchStub(bool isWards)
		{
			GetPage(isWards).HideSearchStub();
		}

		public void DisableWardsTab()
		{
			// Hiding the wards toggle alone would leave its page showing, so the dialogs tab is
			// forced on and its page shown.
			_wardsTab.gameObject.SetActive(false);
			_dialogsTab.isOn = true;
			ShowPage(false);
		}

		public void CheckAds()
		{
			// The panel follows the ad point's state; when the point is inactive the banner is
			// hidden too, so one from an earlier call does not stay up.
			bool active = SingletonMonoBehaviour<Advertising>.instance.IsAdPointActive(adPoint);
			_adsPanel.SetActive(active);
			if (active)
			{
				SingletonMonoBehaviour<Advertising>.instance.ShowBannerAds(adPoint);
			}
			else
			{
				HideAds();
			}
		}

		public void HideAds()
		{
			SingletonMonoBehaviour<Advertising>.instance.HideBannerAds();
		}

		public override void OnInitialized()
		{
			_dialogsPage.Initialize(OnDialogElementClicked, _viewModel.Search);
			_wardsPage.Initialize(OnDialogElementClicked, _viewModel.SearchWard);
			// Only the toggle turning on picks the page; the one turning off is ignored.
			_dialogsTab.onValueChanged.AddListener(isOn => { if (isOn) ShowPage(false); });
			_wardsTab.onValueChanged.AddListener(isOn => { if (isOn) ShowPage(true); });
			ShowPage(false);
		}

		private void ShowPage(bool isWards)
		{
			// Setting isOn fires the tab listeners, which call back into ShowPage. Unity's Toggle
			// sends no event when the value is unchanged, so the nested call stops there.
			_dialogsTab.isOn = !isWards;
			_wardsTab.isOn = isWards;
			_dialogsPage.gameObject.SetActive(!isWards);
			_wardsPage.gameObject.SetActive(isWards);
		}

		private DialogsPageView GetPage(bool isWards)
		{
			return isWards ? _wardsPage : _dialogsPage;
		}

		private void OnDialogElementClicked(IScrollElementData data)
		{
			DialogElementData dialogData = data as DialogElementData;
			if (dialogData != null)
			{
				_viewModel.ShowPersonalDialog(dialogData.dialog);
			}
		}
	}
}
