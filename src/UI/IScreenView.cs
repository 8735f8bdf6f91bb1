/*
 * Base MonoBehaviour for screen views. InitializeViewModel stores the view model and, on iPhone X
 * only, lowers the top edge. Show and Hide set the visibility flag, toggle the GameObject, call
 * the overridable hook and then raise the public event, in that order, so subclass hooks run
 * before outside listeners.
 */
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI {
  public class IScreenView : ValidateMonoBehaviour {

    public IScreenViewModel viewModel { get; private set; }
    public bool isVisible { get; private set; }

    public event System.Action onShow;
    public event System.Action onHide;

    public void InitializeViewModel(IScreenViewModel viewModel) {
      this.viewModel = viewModel;
      CheckCutoff();
    }

    public virtual void Show() {
      isVisible = true;

      gameObject.SetActive(true);
      OnShow();

      if (onShow != null) {
        onShow();
      }
    }

    public virtual void Hide() {
      isVisible = false;

      gameObject.SetActive(false);
      OnHide();

      if (onHide != null) {
        onHide();
      }
    }

    public virtual void OnInitialized() {
    }

    public virtual void OnPostShowLoading(AsyncTask loadingTask) {
    }

    protected virtual void OnShow() {
    }

    protected virtual void OnHide() {
    }

    void CheckCutoff() {
      if (!SystemInfoEx.IsIPhoneX()) {
        return;
      }

      // Lowers the rect's top edge by setting offsetMax.y to -44, keeping the current x offset.
      RectTransform rt = transform as RectTransform;
      rt.offsetMax = new Vector2(rt.offsetMax.x, -44);
    }
  }

  public class AScreenView<T> : IScreenView where T : IScreenViewModel {
    protected T _viewModel {
      get {
        return viewModel as T;
      }
    }
  }
}
