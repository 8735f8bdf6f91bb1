/*
 * Renders the clan screen and turns its widgets' events into plain callbacks that the ClanScreen
 * view model assigns. UpdateClan derives two flags, whether the player owns and whether they
 * belong to the shown clan, and the header, tab and member-list setup all read them, so it sets
 * them before calling those steps. Chat updates reset the chat widget and reassign its callbacks
 * each time. Start and OnDestroy add and remove the list and chat subscriptions as a pair.
 */
using System;
using System.Collections.Generic;
using Kiss.Clans;
using Kiss.Player;
using Kiss.UI.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Clans
{
	public class ClanScreenView: SpinnerLoadingScreen<ClanScreen>
	{
		[Header("Controls"), SerializeField]
		private Text _clanName;

		[SerializeField]
		private GameObject _newbieCounter;

		[SerializeField]
		private Text _newbieCounterText;

		[SerializeField]
		private ClanDescriptionView _clanDescriptionView;

		[SerializeField]
		private ClanChatView _chatView;

		[SerializeField]
		private SymplePlayersListView _playersListView;

		[SerializeField]
		private ClanOptionMenueView _clanOptionMenueView;

		[SerializeField]
		private GameObject _locker;

		[SerializeField]
		private ImageEx _backImage;

		[SerializeField]
		private ImageEx _optionImage;

		[SerializeField]
		private Button _backButton;

		[SerializeField]
		private HorizontalPager _horizontalPager;

		[SerializeField]
		private AnimatorPageIndexView _animatorPageIndexView;

		[Header("Options"), SerializeField]
		private Color _adminColor;

		/// <summary>
		/// Assigned by ClanScreen in OnShowing; they are invoked without null checks, so they must
		/// be set before the user can click.
		/// </summary>
		public Action<Profile> onShowParticipaterProfile;
		public Action<ShortProfileReadOnly> onShowChatParticipaterProfile;
		public Action<Profile> onDeleteParticipaterFromClan;
		public Action onLeaveClan;
		public Action onOptionClan;
		public Action onShowPreviousScreen;
		public Action onJoinToClan;
		public Action<string> onClanChatMessageSent;

		private bool _isIamOwner;
		private bool _isThisMyClan;

		public ClanChatView chatView
		{
			get { return _chatView; }
		}

		public HorizontalPager horizontalPager
		{
			get { return _horizontalPager; }
		}

		/// <summary>
		/// Does nothing when either argument is null; the ownership and membership flags must be
		/// computed before the Initialize steps that read them.
		/// </summary>
		public void UpdateClan(ClanData clanData, Profile playerProfile, int clansMaxCapacity)
		{
			if (clanData == null || playerProfile == null)
			{
				return;
			}

			_isIamOwner = clanData.ownerId == playerProfile.userId;
			_isThisMyClan = clanData.id == playerProfile.clanId;
			InitializeHeader();
			InitializeDescription(clanData, clansMaxCapacity, playerProfile.isInClan);
			InitializeTab();
			InitializeParticipants(clanData);
		}

		/// <summary>
		/// Called when no clan is loaded; the overload below takes chat history, which may be null
		/// for a foreign clan.
		/// </summary>
		public void UpdateChat()
		{
			_chatView.Initialize();
			_chatView.onElementClicked = onShowChatParticipaterProfile;
			_chatView.onMessageSendClicked = onClanChatMessageSent;
		}

		public void UpdateChat(List<MessageBody> messages)
		{
			_chatView.Initialize(messages);
			_chatView.onElementClicked = onShowChatParticipaterProfile;
			_chatView.onMessageSendClicked = onClanChatMessageSent;
		}

		public void RemoveParticipant(Profile profile)
		{
			_playersListView.RemoveParticipant(profile);
		}

		public void AddParticipant(Profile profile, ulong ownerId, bool isIamOwner)
		{
			_playersListView.AddParticipant(profile, ownerId, isIamOwner);
		}

		public void AddNewMessagesToClanChat(MessageBody message)
		{
			_chatView.AddNewChatMessages(message);
		}

		public void MarkIncorrectMessageInClanChat(MessageBody message)
		{
			_chatView.MarkIncorrectMessage(message);
		}

		public void UpdateClanPoints(float points)
		{
			_clanDescriptionView.UpdateClanPoints(points);
		}

		private void InitializeHeader()
		{
			_backImage.color = _adminColor;
			_optionImage.color = _adminColor;

			if (_isThisMyClan)
			{
				_clanOptionMenueView.Initialize(true, _isIamOwner);
			}
			else
			{
				_clanOptionMenueView.Initialize();
			}

			_clanOptionMenueView.onMenuButtonClick = HandleMenuButtonClick;

			// Listeners are cleared first so repeated UpdateClan calls do not stack back handlers.
			_backButton.onClick.RemoveAllListeners();
			_backButton.onClick.AddListener(() => { onShowPreviousScreen(); });
		}

		private void InitializeDescription(ClanData clanData, int clansMaxCapacity, bool isIInClan)
		{
			if (clanData == null)
			{
				return;
			}

			_clanName.text = clanData.name;
			_locker.SetActive(clanData.isClosed);

			_clanDescriptionView.onJoinToClan = onJoinToClan;
			_clanDescriptionView.Initialize(isIInClan, _isThisMyClan, clanData.isClosed, clanData.icon, clanData.description,
				clanData.points, clanData.usersCount, clansMaxCapacity);
		}

		/// <summary>
		/// Temporarily raises the pager's lerp coefficient to a very large value so the page set
		/// here applies at once, then restores the saved value. Members see both tabs with swiping;
		/// others lose the chat tab, are placed on page 1 and cannot swipe.
		/// </summary>
		private void InitializeTab()
		{
			_newbieCounter.gameObject.SetActive(false);

			var t = _horizontalPager.lerpCoefficient;
			_horizontalPager.lerpCoefficient = 100000f;

			if (_isThisMyClan)
			{
				_animatorPageIndexView.animatorTabs[0].gameObject.SetActive(true);
				_animatorPageIndexView.enabled = true;
				_horizontalPager.scrollRect.horizontal = true;
			}
			else
			{
				_animatorPageIndexView.animatorTabs[0].gameObject.SetActive(false);
				_animatorPageIndexView.enabled = false;
				_horizontalPager.currentPage = 1;
				_horizontalPager.scrollRect.horizontal = false;
			}

			_horizontalPager.lerpCoefficient = t;
		}

		private void InitializeParticipants(ClanData clanData)
		{
			if (clanData != null)
			{
				_playersListView.Initialize(clanData.users, clanData.ownerId, _isIamOwner);
			}
		}

		private void Start()
		{
			_playersListView.onShowParticipaterProfile += OnElementClicked;
			_playersListView.onDeleteParticipaterFromClan += DeleteParticipaterFromClan;
			_playersListView.onClickOnName += ClickOnPlayersName;
			_chatView.onForeignMsgClicked += SendMsgToTranslator;
		}

		private void OnDestroy()
		{
			_playersListView.onShowParticipaterProfile -= OnElementClicked;
			_playersListView.onDeleteParticipaterFromClan -= DeleteParticipaterFromClan;
			_playersListView.onClickOnName -= ClickOnPlayersName;
			_chatView.onForeignMsgClicked -= SendMsgToTranslator;
		}

		/// <summary>
		/// Clicking a name only works in the player's own clan: it switches to the chat page and
		/// addresses the next message to that member.
		/// </summary>
		private void ClickOnPlayersName(Profile profile)
		{
			if (_isThisMyClan)
			{
				_horizontalPager.currentPage = 0;
				_chatView.AddReciverToMessage(profile);
			}			
		}

		private void OnElementClicked(Profile profile)
		{
			onShowParticipaterProfile(profile);
		}

		/// <summary>
		/// Menu choices other than Leave and Options are ignored.
		/// </summary>
		private void HandleMenuButtonClick(ClanOptionMenueView.MenueType menuType)
		{
			switch (menuType)
			{
				case ClanOptionMenueView.MenueType.Leave:
					onLeaveClan();
					break;
				case ClanOptionMenueView.MenueType.Options:
					onOptionClan();
					break;
			}
		}

		private void DeleteParticipaterFromClan(Profile user)
		{
			onDeleteParticipaterFromClan(user);
		}

		/// <summary>
		/// Forwards straight to the view model, which runs the translation request.
		/// </summary>
		private void SendMsgToTranslator(string msg, string lang, string place)
		{
			_viewModel.SendMsgToTranslator(msg, lang, place);
		}
	}
}
