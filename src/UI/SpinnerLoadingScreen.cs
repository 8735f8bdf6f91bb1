/*
 * Once a screen view is shown, the loading spinner appears straight away for the given task. The
 * same spinner can also be shown directly through ShowLoadingAndStartTask.
 */
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI
{
    public class SpinnerLoadingScreen<T> : AScreenView<T> where T : IScreenViewModel
    {
        [SerializeField] private LoadingSpinner _loadingSpinner;

        public override void OnPostShowLoading(AsyncTask loadingTask)
        {
            ShowLoadingAndStartTask(loadingTask);
        }

        public void ShowLoadingAndStartTask(AsyncTask loadingTask)
        {
            _loadingSpinner.ShowImmediate(loadingTask);
        }
    }
}
