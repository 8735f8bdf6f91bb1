/*
 * Confirms quitting: the view's quit button has the model call Application.Quit, which Unity
 * ignores in the Editor.
 */
using UnityEngine;

namespace Kiss.UI.Dialogs
{
    [DialogResource("QuitDlg", typeof(QuitDialogView))]
    public class QuitDialog : ADialogWithStatistics<QuitDialogView>
    {
        public void QuitApp()
        {
            Application.Quit();
        }
    }

    public class QuitDialogView : AnimatedAppearDialogView<QuitDialog>
    {
        public void OnQuitBtnPressed()
        {
            _model.QuitApp();
        }
    }
}
