using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Kiss.Config;
using Kiss.Dialogs;
using Kiss.Network;
using Kiss.Network.Events;
using Kiss.Stats;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.UserDialogs
{
    [ScreenResource("DialogsScreen", typeof(DialogsScreenView))]
    public class DialogsScreen : AScreenViewModel<DialogsScreenView>
    {
		public List<IScrollElementData> data { get; private set; }
		public List<IScrollElementData> dataWard { get; private set; }
		public override bool destroyingOnHide { get { return false; } }
        public override bool canGoBack { get { return true; } }

        private List<Dialog> _dialogs = new List<Dialog>();
        bool _isMentor = false;

		private int _unreadMessagesIncrement = 0;
		private int _unreadMessagesIncrementWard = 0;

		public override IEnumerator OnShowing(ProgressState state, object parameter)
        {
            _isMentor = SingletonMonoBehaviour<GameConfig>.instance.mentorsEnabled && SingletonMonoBehaviour<GameConfig>.instance.mentorsConfig.isMentor;
            _view.CheckAds();

            _view.HideDialogsStub(_isMentor);
            _view.HideSearchStub(_isMentor);
			
			_view.HideDialogsStub(!_isMentor);
			_view.HideSearchStub(!_isMentor);
			
			data = new List<IScrollElementData>();
			dataWard = new List<IScrollElementData>();

			if (_isMentor == false)
			{
				_view.DisableWardsTab();
			}

			BackendConnection.AddEventsListener<DialogsReceiveMessage>(OnMessageReceived);

			state.Complete();
			yield break;
		}

		public override IEnumerator OnHiding(ProgressState state)
		{
			_view.HideAds();
			_game.backendConnection.RemoveListener<DialogsReceiveMessage>(OnMessageReceived);
			yield return state.SafeContinue(base.OnHiding(state));
		}

		public void ShowPreviousScreen()
        {
			FunctionalTask task = new FunctionalTask(SingletonMonoBehaviour<UIManager>.instance.ShowPreviousScreen);
			SingletonMonoBehaviour<LoadingScreen>.instance.Show(task, !SingletonMonoBehaviour<UIManager>.instance.IsPreviousScreenCached());
        }

        public void Search(string searchStr)
        {
            if (searchStr.IsNullOrWhiteSpace() == false && string.IsNullOrEmpty(searchStr) == false)
            {
                List<IScrollElementData> searchResult = new List<IScrollElementData>();
                foreach (IScrollElementData searchData in data)
                {
                    DialogElementData dialogData = searchData as DialogElementData;
                    if (dialogData.dialog.userInfo.firstName.ToLower().Contains(searchStr.ToLower()))
                    {
                        searchResult.Add(searchData);
                    }
                }
                if (searchResult.Count == 0)
                {
                    _view.ShowSearchStub(_isMentor);
                }
                else
                {
                    _view.HideSearchStub(_isMentor);
                }
                _view.SetDialogsList(searchResult, _isMentor);
            }
            else
            {
                _view.HideSearchStub(_isMentor);
                _view.SetDialogsList(data, _isMentor);
            }
        }

		public void SearchWard(string searchStr)
		{
			if (searchStr.IsNullOrWhiteSpace() == false && string.IsNullOrEmpty(searchStr) == false)
			{
				List<IScrollElementData> searchResult = new List<IScrollElementData>();
				foreach (IScrollElementData searchData in dataWard)
				{
					DialogElementData dialogData = searchData as DialogElementData;
					if (dialogData.dialog.userInfo.firstName.ToLower().Contains(searchStr.ToLower()))
					{
						searchResult.Add(searchData);
					}
				}
				if (searchResult.Count == 0)
				{
					_view.ShowSearchStub(_isMentor);
				}
				else
				{
					_view.HideSearchStub(_isMentor);
				}
				_view.SetDialogsList(searchResult, _isMentor);
			}
			else
			{
                _view.HideSearchStub(_isMentor);
				_view.SetDialogsList(data, _isMentor);
			}
		}

		public void ShowPersonalDialog(Dialog dialogInfo)
        {
            if (dialogInfo == null || dialogInfo.userInfo == null)
            {
                return;
            }
            FunctionalTaskWithParameter<object> task = new FunctionalTaskWithParameter<object>(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<PersonalDialogScreen>, (object)dialogInfo.userInfo.readOnly);
			SingletonMonoBehaviour<LoadingScreen>.instance.Show(task);
        }

        private void OnMessageReceived(DialogsReceiveMessage eventData)
        {
            if (eventData == null || eventData.message == null)
            {
                return;
            }

            DialogElementData newDialogData = new DialogElementData()
            {
                dialog = new Dialog(eventData.message.sender, eventData.message.message, eventData.message.unreadedCount, eventData.message.isWard)
            };

			if (_isMentor && newDialogData.dialog.isWard)
			{
				dataWard.Add(newDialogData);
				_view.HideDialogsStub(true);
			}
			else
			{
				data.Add(newDialogData);
				_view.HideDialogsStub(false);
			}

            UpdateDialogs(newDialogData);
        }
        protected override IEnumerator OnPostShowing(ProgressState state)
        {
            ProgressWithResultState<DialogListResponse> requestState = state.SeparateSubProgressWithResult<DialogListResponse>(1);
            yield return requestState.SafeContinue(_game.backendConnection.SendServerRequestAsync<DialogListRequest, DialogListResponse>(requestState, new DialogListRequest()));
            if (!requestState.isFailed && requestState.result != null)
            {
                _dialogs = requestState.result.dialogs;

				List<Dialog> sortedDialogs = _dialogs.OrderByDescending(x => x.lastMessage.time).ToList();

				List<Dialog> dataToShow = new List<Dialog>();
				List<Dialog> wardsDataToShow = new List<Dialog>();

				if (_isMentor == false)
				{
					dataToShow.AddRange(_dialogs);
				}
				else
				{
					foreach (Dialog dialog in sortedDialogs)
					{
						if (dialog.isWard == false)
						{
							dataToShow.Add(dialog);
						}
						else
						{
							wardsDataToShow.Add(dialog);
						}
					}
				}

				data.AddRange(dataToShow.Select(x => new DialogElementData()
				{
					dialog = x
				}));
				_view.SetDialogsList(data, false);
				
                if (dataToShow.Count != 0)
                {
                    _view.HideDialogsStub(false);
                }
                else
                {
                    _view.ShowDialogsStub(false);
                }

				if (_isMentor)
				{
					dataWard.AddRange(wardsDataToShow.Select(x => new DialogElementData()
					{
						dialog = x
					}));
					_view.SetDialogsList(dataWard, true);

					if (wardsDataToShow.Count != 0)
					{
						_view.HideDialogsStub(true);
					}
					else
					{
						_view.ShowDialogsStub(true);
					}
				}
			}

			_view.UpdateUnreadCounter(ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.totalUnreadedMessageCountWard, true);
			_view.UpdateUnreadCounter(ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.totalUnreadedMessageCount, false);

            state.Complete();
        }

        private void UpdateDialogs(DialogElementData newDialogData)
        {
            if (newDialogData == null || newDialogData.dialog == null)
            {
                return;
            }

            foreach (Dialog dialog in _dialogs)
            {
                if (dialog == null || dialog.userInfo == null || newDialogData.dialog.userInfo == null)
                {
                    continue;
                }
                if (dialog.userInfo.userId == newDialogData.dialog.userInfo.userId)
                {
                    dialog.lastMessage = newDialogData.dialog.lastMessage;
                    _view.UpdateDialog(newDialogData, _isMentor && newDialogData.dialog.isWard);
                    return;
                }
            }
			_dialogs.Add(newDialogData.dialog);
			_view.CreateNewDialog(newDialogData, _isMentor && newDialogData.dialog.isWard);

			if (_isMentor && newDialogData.dialog.isWard)
			{
				_unreadMessagesIncrementWard++;
				_view.UpdateUnreadCounter(ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.totalUnreadedMessageCountWard + _unreadMessagesIncrementWard, true);
			}
			else
			{
				_unreadMessagesIncrement++;
				_view.UpdateUnreadCounter(ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.totalUnreadedMessageCount + _unreadMessagesIncrement, false);
			}
        }
	}
}
