/*
 * Guests list screen. Showing hides the empty-list stub and completes at once; the post-show task
 * then requests the guest list from the backend, stores it in player stats, and hands wrapped rows
 * to the view's vertical scroller. The view turns the back press into a lobby transition and a row
 * click into the clicked guest's profile, both run as tasks through the loading screen. On a
 * failed request nothing on the screen changes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Kiss.Network;
using Kiss.Player;
using Kiss.UI.PlayerProfile;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Guests {
  [UnityEngine.RequireComponent(typeof(Animator))]
  public class GuestsScreenView : SpinnerLoadingScreen<GuestsScreen> {
    [SerializeField]
    VerticalScroller _verticalScroller;
    [SerializeField]
    GameObject _guestsStub;

    public void OnBackButtonPressed() {
      _viewModel.Back();
    }

    public void SetGuestsList(List<IScrollElementData> guestsData) {
      _verticalScroller.SetData(guestsData);
    }

    void Start() {
      // Subscribed in Start and removed in OnDestroy, so the scroller keeps no handler once the
      // view is destroyed.
      _verticalScroller.onElementClicked += OnGuestElementClicked;
    }

    void OnDestroy() {
      _verticalScroller.onElementClicked -= OnGuestElementClicked;
    }

    public void ShowGuestsStub() {
      _guestsStub.SetActive(true);
    }

    public void HideGuestsStub() {
      _guestsStub.SetActive(false);
    }

    /// <summary>
    /// Rows of any other data type are ignored rather than opening a profile.
    /// </summary>
    void OnGuestElementClicked(IScrollElementData data) {
      GuestsElementData elementData = data as GuestsElementData;

      if (elementData != null) {
        _viewModel.ShowTargetProfile(elementData.userInfo.user);
      }
    }
  }

  [ScreenResource("GuestsScreen", typeof(GuestsScreenView))]
  public class GuestsScreen : AScreenViewModel<GuestsScreenView> {
    private List<IScrollElementData> _data;

    /// <summary>
    /// The screen stays loaded when hidden, so _data and the scroller contents remain until the
    /// next successful request replaces them.
    /// </summary>
    public override bool destroyingOnHide {
      get {
        return false;
      }
    }

    public override bool canGoBack {
      get {
        return true;
      }
    }

    public override IEnumerator OnShowing(ProgressState state, object parameter = null) {
      _view.HideGuestsStub();
      state.Complete();
      yield break;
    }

    public void Back() {
      var task = new FunctionalTask(UIManager.instance.ShowScreenAsync<LobbyScreen>);
      // The second argument is true only when LobbyScreen is not already cached, whereas the
      // profile path always passes true.
      LoadingScreen.instance.Show(task, !UIManager.instance.IsScreenCached<LobbyScreen>(), false);
    }

    public void ShowTargetProfile(ShortProfile userInfo) {
      var task = new FunctionalTaskWithParameter<object>(UIManager.instance.ShowScreenAsync<ProfileScreen>, userInfo.readOnly);
      LoadingScreen.instance.Show(task, true, false);
    }

    protected override IEnumerator OnPostShowing(ProgressState state) {
      // The request runs as a sub-progress of state; if it fails the list, stub and scroller stay
      // as they were, but state is still completed.
      ProgressWithResultState<GuestsListResponse> requestState = state.SeparateSubProgressWithResult<GuestsListResponse>();

      yield return
        requestState.SafeContinue(_game.backendConnection.SendServerRequestAsync<GuestsListRequest, GuestsListResponse>(requestState, new GuestsListRequest()));
      if (!requestState.isFailed) {
        _game.playerStats.guests.UpdateData(requestState.result.guests);

        List<GuestsElementData> list = GetGuestsDataList(_game.playerStats.guests.list);
        // Stub visibility follows the stored list after UpdateData, not the raw response count.
        if (_game.playerStats.guests.list.Count == 0) {
          _view.ShowGuestsStub();
        } else {
          _view.HideGuestsStub();
        }

        // Rows are copied into a List<IScrollElementData> because SetGuestsList takes the
        // interface type and List<T> is not covariant.
        _data = new List<IScrollElementData>();
        foreach (var k in list) {
          _data.Add(k);
        }

        _view.SetGuestsList(_data);
      }

      state.Complete();
    }

    List<GuestsElementData> GetGuestsDataList(List<Guest> guestsInfo) {
      return
        guestsInfo.Select((Guest guest) => new GuestsElementData { userInfo = guest }).ToList();
    }
  }
}
