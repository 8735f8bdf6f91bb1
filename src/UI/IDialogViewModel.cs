/*
 * Base dialog view model holding the view and Game bound by Initialize, close and blur flags,
 * queueing hints and visibility. OnShow is a coroutine that marks the dialog visible, raises
 * onShow and completes the progress state; OnHide clears visibility and raises onHide. Subclasses
 * override the virtual properties to change these defaults.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI {
  public class IDialogViewModel {
    protected Game _game;

    protected bool _canClose = true;
    protected bool _blurBackground = true;

    public bool isVisible { get; protected set; }
    public IDialogView view { get; private set; }

    /// <summary>
    /// Dialogs default to being destroyed on hide, the opposite of the screen view model default.
    /// </summary>
    public virtual bool destroyingOnHide {
      get {
        return true;
      }
    }

    public virtual bool canClose {
      get {
        return _canClose;
      }
      protected set {
        _canClose = value;
      }
    }

    public virtual bool blurBackground {
      get {
        return _blurBackground;
      }
      protected set {
        _blurBackground = value;
      }
    }

    public virtual bool queued {
      get {
        return true;
      }
    }

    public virtual int queueWeight {
      get {
        return 1;
      }
    }

    public event Action onShow;
    public event Action onHide;

    public void Initialize(IDialogView view, Game game) {
      this.view = view;
      _game = game;
    }

    public virtual void OnInitialized() {
    }

    public virtual IEnumerator OnShow(ProgressState state, object parameter = null) {
      isVisible = true;

      if (onShow != null) {
        onShow();
      }

      // The state is completed in the first step of the coroutine, so subclasses that return
      // base.OnShow finish their progress immediately.
      state.Complete();
      yield break;
    }

    public virtual void OnHide() {
      isVisible = false;

      if (onHide != null) {
        onHide();
      }
    }
  }
}
