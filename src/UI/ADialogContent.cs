/*
 * Base for dialog content MonoBehaviours: OnInstantiate must run first to store the model and
 * view, because Hide forwards to the stored view and Initialize receives typed parameters.
 */
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI {
  public abstract class ADialogContentParams {
  }
  public abstract class ADialogContent : MonoBehaviour {
    protected IDialogViewModel _model;
    protected IDialogView _view;

    public void OnInstantiate(IDialogViewModel model, IDialogView view) {
      _model = model;
      _view = view;
    }

    public abstract void Initialize<T>(T content) where T : ADialogContentParams;

    public void Hide() {
      _view.Hide();
    }
  }
}
