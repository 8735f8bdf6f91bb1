/*
 * Drives the clan search screen: it asks the clans service for a list using the view's search text
 * and sort settings, and hands the rows to the view. Showing the screen makes the view load the
 * saved sort and start a search. Each search runs LoadClans as a task behind the view's loading
 * indicator, and hiding the screen breaks a task that is still running. ClanSortingData holds the
 * sort type and direction and stores them as JSON in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Kiss.Statistics;
using Kiss.Stats;
using Mellemex.Utils;
using Kiss.UI.Dialogs;

namespace Kiss.UI.Clans
{
    [ScreenResource("ClanSearchScreen", typeof(ClanSearchScreenView))]
    public class ClanSearchScreen : AScreenViewModel<ClanSearchScreenView>
    {
        private List<IScrollElementData> _data;
        private AsyncTask _loadingTask;

        /// <summary>
        /// The screen is kept when hidden, so the view's fields, such as search text and sort,
        /// survive until the next show.
        /// </summary>
        public override bool destroyingOnHide { get { return false; } }
        public override bool canGoBack { get { return true; } }

        public override IEnumerator OnShowing(ProgressState state, object parameter)
        {
            _view.HideClansStub();
            // Initialize loads the stored sort and starts the first search through SearchClans.
            _view.Initialize();
            state.Complete();
            yield break;
        }

        public void Back()
        {
            var uiTask = new FunctionalTask(UIManager.instance.ShowPreviousScreen);
            // The second argument is true only when the previous screen is not cached.
            LoadingScreen.instance.Show(uiTask, !UIManager.instance.IsPreviousScreenCached(1), false);
        }

        public void ShowSelectedClan(int clanId)
        {
            Statistic.Send(LogKeys.clanScreenClick, clanId.ToString(), "fromClanSearch");
            var uiTask = new FunctionalTaskWithParameter<object>(UIManager.instance.ShowScreenAsync<ClanScreen>, clanId);
            LoadingScreen.instance.Show(uiTask, !UIManager.instance.IsScreenCached<ClanScreen>(), false);
        }

        public override IEnumerator OnHiding(ProgressState state)
        {
            if (_loadingTask != null && _loadingTask.state == AsyncTask.State.Processing)
            {
                _loadingTask.Break();
            }
            yield break;
        }

        public void SearchClans()
        {
            // Each call replaces _loadingTask, so OnHiding can only break the latest search.
            _loadingTask = new FunctionalTask(LoadClans);
            _view.ShowLoadingAndStartTask(_loadingTask);
        }

        public void CreateClans()
        {
            UIManager.instance.ShowDialog<ClanCreatingSettingsDialog>(null);
        }

        private IEnumerator LoadClans(ProgressState state)
        {
            // The request gets the whole progress weight (1f), and its result is read after
            // SafeContinue returns.
            var requestState = state.SeparateSubProgressWithResult<List<Kiss.Clans.ShortClanData>>(1f);
            // The stored int sort type is cast to the Sorting enum, so the toggle parameters must
            // match that enum's values.
            yield return state.SafeContinue(_game.clans.SearchClans(requestState, _view.searchingText, (Kiss.Clans.Sorting)_view.sortingData.sortingType, _view.sortingData.sortingDirection));
            var clans = new List<Kiss.Clans.ShortClanData>();
            // A null result is treated as an empty list, which shows the empty-list stub.
            if (requestState.result != null)
            {
                clans.AddRange(requestState.result);
            }
            if (clans.Count == 0)
                _view.ShowClansStub();
            else
                _view.HideClansStub();
            _data = new List<IScrollElementData>();
            // Each short clan record is wrapped in a ClanSearchElementData so the scroller and row
            // widget can take it.
            var clansConverted = clans.Select(clan => new ClanSearchElementData { clanInfo = clan }).ToList();
            foreach (var converted in clansConverted)
            {
                _data.Add(converted);
            }
            _view.SetClansList(_data);
        }

    }


    /// <summary>
    /// Plain data saved whole to PlayerPrefs as JSON; a new instance starts at sort type 0 with
    /// direction true.
    /// </summary>
    public class ClanSortingData
    {
        public int sortingType;
        public bool sortingDirection;

        public ClanSortingData()
        {
            sortingType = 0;
            sortingDirection = true;
        }

        public void SaveData()
        {
            UnityEngine.PlayerPrefs.SetString(PlayerPrefsKeys.clanSortingDataJson, Newtonsoft.Json.JsonConvert.SerializeObject(this));
        }

        /// <summary>
        /// Returns a new object and leaves this one unchanged, so callers must assign the result.
        /// </summary>
        public ClanSortingData LoadData()
        {
            var json = UnityEngine.PlayerPrefs.GetString(PlayerPrefsKeys.clanSortingDataJson, string.Empty);
            // When deserialization gives null, the defaults of a new instance are used.
            var data = Newtonsoft.Json.JsonConvert.DeserializeObject<ClanSortingData>(json) ?? new ClanSortingData();  
            return data;
        }
    }
}
