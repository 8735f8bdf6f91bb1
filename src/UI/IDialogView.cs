/*
 * Base MonoBehaviour for dialog views: Initialize stores the model that Hide later passes to
 * UIManager, so Initialize must come first; the generic subclass casts the model to T, giving null
 * for other types.
 */
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI {
  public class IDialogView : ValidateMonoBehaviour {
    public IDialogViewModel model { get; private set; }

    public void Initialize(IDialogViewModel model) {
      this.model = model;
    }

    public void Hide() {
      UIManager.instance.HideDialog(model);
    }

    public virtual void OnInitialized() {
    }

    public virtual void OnShow() {
    }

    public virtual void OnHide() {
    }
  }

  public abstract class ADialogView<T> : IDialogView where T : IDialogViewModel {
    protected T _model {
      get {
        return model as T;
      }
    }
  }
}
