/*
 * Base screen view model. Initialize binds the view and Game; StartPostShowLoadingTask wraps the
 * OnPostShowing coroutine in a FunctionalTask and starts it, and OnHiding breaks that task if it
 * is still processing, so post-show loading stops once the screen starts hiding. Subclasses
 * override the virtual flags and coroutines, and AScreenViewModel casts the view to T.
 */
using System.Collections;
using System.Collections.Generic;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI {
  public class IScreenViewModel {
    protected Game _game;

    public IScreenView view { get; private set; }
    public AsyncTask postShowLoadingTask { get; private set; }

    public virtual bool destroyingOnHide {
      get {
        return false;
      }
    }

    public virtual bool canGoBack {
      get {
        return false;
      }
    }

    public virtual bool ignoringInScreensStory {
      get {
        return false;
      }
    }

    #region Mehods

    public void Initialize(IScreenView view, Game game) {
      this.view = view;
      this._game = game;
    }

    public virtual void OnInitialized() {
    }

    public virtual bool OnGoBackHandle() {
      return false;
    }

    public virtual void StartPostShowLoadingTask() {
      // Each call replaces postShowLoadingTask, so OnHiding can only break the most recent task.
      postShowLoadingTask = new FunctionalTask(OnPostShowing);
      postShowLoadingTask.Start();
    }

    public virtual IEnumerator OnShowing(ProgressState state, object parameter = null) {
      yield break;
    }

    public virtual IEnumerator OnHiding(ProgressState state) {
      // Subclasses overriding OnHiding must call the base to keep this cancellation.
      if (postShowLoadingTask != null && postShowLoadingTask.state == AsyncTask.State.Processing)
        postShowLoadingTask.Break();

      yield break;
    }

    public virtual void OnUnload() {
    }

    protected virtual IEnumerator OnPostShowing(ProgressState state) {
      yield break;
    }

    #endregion
  }

  public class AScreenViewModel<T> : IScreenViewModel where T : IScreenView {
    protected T _view {
      get {
        return view as T;
      }
    }
  }
}
