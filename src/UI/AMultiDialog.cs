/*
 * Multi-content dialog base that sends a popup-show statistic on show, using the key of the view's
 * current content note as the placement.
 */
using System.Collections;
using System.Collections.Generic;
using Kiss.Statistics;
using Mellemex.Utils;

namespace Kiss.UI {
  [System.Serializable]
  public class DialogContentNote {
    public string key;
    public ADialogContent contentPrefab;
  }

  public abstract class AMultiDialogWithStatistics<T> : ADialog<T> where T : IDialogView, IMultiDialogView {
    public string StatisticPlc {
      get {
        var currentContentNote = _view.GetDialogContentNote();
        // Falls back to the class name when the view reports no current content note, so the
        // statistic always carries a placement value.
        return currentContentNote != null ? currentContentNote.key : GetType().Name;
      }
    }

    public override IEnumerator OnShow(ProgressState state, object parameter = null) {
      Statistic.Send(LogKeys.popupShow, GetType().Name, StatisticPlc);
      return base.OnShow(state, parameter);
    }
  }
}
