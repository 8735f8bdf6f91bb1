/*
 * Generic dialog view-model bases: one casts the untyped view to T, giving null for other view
 * types; the other also sends a popup-show statistic before running the base show routine.
 */
using System.Collections;
using System.Collections.Generic;
using Kiss.Statistics;
using Mellemex.Utils;

namespace Kiss.UI {
  public abstract class ADialog<T> : IDialogViewModel where T : IDialogView {
    protected T _view {
      get {
        return view as T;
      }
    }
  }

  public abstract class ADialogWithStatistics<T> : ADialog<T> where T : IDialogView {
    public override IEnumerator OnShow(ProgressState state, object parameter = null) {
      Statistic.Send(LogKeys.popupShow, GetType().Name, string.Empty);
      return base.OnShow(state, parameter);
    }
  }
}
