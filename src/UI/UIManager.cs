/*
 * Manages three kinds of UI: screens loaded as additive scenes, dialogs instantiated from prefabs,
 * and objects temporarily lifted onto a TopUI layer with background blur. To show a screen, the
 * manager looks up a cached view model in _screens by exact runtime type and loads its scene
 * through LoadScreenAsync if none is cached. ChangeScreen then hides the current screen, pushes it
 * onto _shownScreenHistory and shows the new one; ShowPreviousScreen pops from that history. For
 * dialogs, ShowDialogAsync reuses or creates a dialog through LoadDialog and either shows it or
 * defers it to _queuedDialogs, which the DialogsQueue coroutine started in Start drains.
 * SetupDependencies must run before any load so view models receive the Game.
 */
using Kiss.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using Kiss.Statistics;

namespace Kiss.UI
{
    public class UIManager : SingletonMonoBehaviour<UIManager>
    {
        [SerializeField]
        [DontValidate] private Camera _topUICamera;
        [SerializeField]
        [DontValidate] private Transform _topUIContainer;
        [SerializeField]
        [DontValidate] private SuperBlur.SuperBlurFast _mainCameraBlur;
        /// <summary>
        /// Canvases of loaded screen scenes are switched to render through this camera.
        /// </summary>
        [SerializeField] private Camera _mainCamera;
        [SerializeField]
        [DontValidate] private UnityEngine.UI.ImageEx _fullscreenShadow;
        /// <summary>
        /// Parent under which every dialog prefab is instantiated.
        /// </summary>
        [SerializeField]
        public Transform _dialogsContainer;

        Game _game;
        /// <summary>
        /// Set at the start of every ChangeScreen call, including calls where the screen does not
        /// actually change.
        /// </summary>
        Type _previousScreenType;

        IScreenViewModel _currentScreen;
        object _currentScreenParameter;
        /// <summary>
        /// Loaded screen view models mapped to the additive scene that holds them; the scene is
        /// needed later to unload it.
        /// </summary>
        Dictionary<IScreenViewModel, UnityEngine.SceneManagement.Scene> _screens = new Dictionary<IScreenViewModel, UnityEngine.SceneManagement.Scene>();
        /// <summary>
        /// Types whose scene load is in progress; a second load request for the same type waits on
        /// this list instead of loading again.
        /// </summary>
        List<Type> _currentLoadingScreens = new List<Type>();
        /// <summary>
        /// Used as a stack: the last element is the most recent screen, so deep = 1 addresses the
        /// last entry.
        /// </summary>
        List<ScreenStackElement> _shownScreenHistory = new List<ScreenStackElement>();

        /// <summary>
        /// Every instantiated dialog; dialogs that destroy on hide are removed when hidden, the
        /// rest stay for reuse.
        /// </summary>
        protected Dictionary<IDialogViewModel, IDialogView> _dialogs = new Dictionary<IDialogViewModel, IDialogView>();
        /// <summary>
        /// Kept in show order, so the last element is the topmost dialog that TryHideDialog closes.
        /// </summary>
        List<IDialogViewModel> _visibleDialogs = new List<IDialogViewModel>();
        /// <summary>
        /// Dialogs whose OnShow coroutine is still running; TryHideDialog refuses to close them.
        /// </summary>
        List<IDialogViewModel> _loadingDialogs = new List<IDialogViewModel>();
        /// <summary>
        /// Kept sorted by weight, highest first, so DialogsQueue always takes element 0.
        /// </summary>
        List<QueuedDialog> _queuedDialogs = new List<QueuedDialog>();

        /// <summary>
        /// Original placement of each lifted object, used by PullUIBack to restore it.
        /// </summary>
        Dictionary<GameObject, UIPlacement> _topUIObjects = new Dictionary<GameObject, UIPlacement>();
        /// <summary>
        /// True while ShowDialogAsync runs, so DialogsQueue does not start a queued dialog at the
        /// same time.
        /// </summary>
        bool _showingDialog = false;

        /// <summary>
        /// The game passed here is handed to Initialize of every screen and dialog view model
        /// created afterwards.
        /// </summary>
        public void SetupDependencies(Game game)
        {
            _game = game;
        }

        public void BringUIToTop(GameObject gameObject, bool placeOnTopUI = true, bool blurBackground = true)
        {
            // A repeated call for an already lifted object is ignored, so the stored placement
            // stays the original one and not the top container.
            if(_topUIObjects.ContainsKey(gameObject))
                return;
            _topUIObjects.Add(gameObject, new UIPlacement { parent = gameObject.transform.parent, siblingIndex = gameObject.transform.GetSiblingIndex(), layer = gameObject.layer, blurBackground = blurBackground });
            // With placeOnTopUI false the object keeps its place in the hierarchy and only its
            // layer and the blur change.
            if (placeOnTopUI)
                gameObject.transform.SetParent(_topUIContainer, true);
            gameObject.SetLayerRecursively(LayerMask.NameToLayer("TopUI"));
            if (blurBackground)
            {
                // Blur and shadow stay on until the last lifted object that requested blur is
                // pulled back.
                _mainCameraBlur.enabled = true;
                _fullscreenShadow.enabled = true;
            }
        }

        public void PullUIBack(GameObject gameObject)
        {
            // Objects that were never lifted are ignored.
            if(!_topUIObjects.ContainsKey(gameObject))
                return;
            gameObject.transform.SetParent(_topUIObjects[gameObject].parent, true);
            // SetParent appends the object as the last child, so the sibling index has to be
            // restored after reparenting.
            gameObject.transform.SetSiblingIndex(_topUIObjects[gameObject].siblingIndex);
            gameObject.SetLayerRecursively(_topUIObjects[gameObject].layer);
            _topUIObjects.Remove(gameObject);

            // Blur is cleared only when no remaining lifted object asked for it: if A blurs and B
            // does not, pulling back B keeps the blur and pulling back A turns it off.
            if (!_topUIObjects.Any(x => x.Value.blurBackground == true))
            {
                _mainCameraBlur.enabled = false;
                _fullscreenShadow.enabled = false;
            }
        }

        public bool IsScreenCached<T>() where T : IScreenViewModel
        {
            // Compares exact runtime types, so a cached subclass of T does not count.
            return _screens.FirstOrDefault(kv => kv.Key.GetType() == typeof(T)).Key != null;
        }

        /// <summary>
        /// deep counts back from the end of the history: with entries [A, B], deep 1 checks B and
        /// deep 2 checks A, while an empty history returns false.
        /// </summary>
        public bool IsPreviousScreenCached(int deep = 1)
        {
            if (_shownScreenHistory.Count - deep < 0)
                return false;

            return _screens.FirstOrDefault(kv => kv.Key.GetType() == _shownScreenHistory[_shownScreenHistory.Count - deep].screenType).Key != null;
        }

        public void PreloadScreen<T>() where T : IScreenViewModel, new()
        {
            // Loads with disableAfterLoad set, so the view's GameObject is left inactive until the
            // screen is shown.
            var task = new FunctionalTaskWith2Parameters<Type, bool>(LoadScreenAsync, typeof(T), true);
            task.Start();
        }

        /// <summary>
        /// Loads the screen scene additively, finds its view, canvas and camera among the scene
        /// roots, binds the view model to the view, and finally registers the pair in _screens.
        /// </summary>
        public IEnumerator LoadScreenAsync(ProgressState state, Type screenType, bool disableAfterLoad = false)
        {
            var loadedScreen = _screens.FirstOrDefault(kv => kv.Key.GetType() == screenType).Key;
            if (loadedScreen != null)
            {
                // Reports an error rather than loading a second copy of a cached screen.
                state.error = "Screen already loaded";
                yield break;
            }
            if (_currentLoadingScreens.Contains(screenType))
            {
                // Another coroutine is loading this type; wait until it removes the type from the
                // list, then complete without loading.
                while (_currentLoadingScreens.Contains(screenType))
                    yield return new WaitForEndOfFrame();
                state.Complete();
                yield break;
            }

            // Indexing [0] requires the screen type to carry a ScreenResource attribute; without
            // one this throws.
            ScreenResource resourceAttr = screenType.GetCustomAttributes(typeof(ScreenResource), true)[0] as ScreenResource;
            string scenePath = "Scenes/hdpi/" + resourceAttr.sceneName;
            // Registered before the load starts so that concurrent requests for the same type wait
            // instead of loading again.
            _currentLoadingScreens.Add(screenType);
            var sceneOp = SceneManager.LoadSceneAsync(scenePath, LoadSceneMode.Additive);
            float prevSceneProgress = sceneOp.progress;

            while (!sceneOp.isDone)
            {
                // Only the increase since the last frame is reported: progress going from 0.1 to
                // 0.4 adds 0.3 to the state.
                state.IncreaseProgress(sceneOp.progress - prevSceneProgress);
                prevSceneProgress = sceneOp.progress;
                yield return new WaitForEndOfFrame();
            }

            var newScreenVM = (IScreenViewModel)Activator.CreateInstance(screenType);
            // The scene is looked up by its bare name, although it was loaded by its
            // "Scenes/hdpi/" path.
            var newScene = SceneManager.GetSceneByName(resourceAttr.sceneName);
            var newScreenV = default(IScreenView);
            var newSceneCanvas = default(Canvas);
            var newSceneCamera = default(Camera);

            // Takes the first matching view, canvas and camera across the root objects and stops
            // as soon as all three are found.
            foreach (var go in newScene.GetRootGameObjects())
            {
                if (newScreenV == null)
                    newScreenV = go.GetComponentInChildren(resourceAttr.viewType) as IScreenView;
                if (newSceneCanvas == null)
                    newSceneCanvas = go.GetComponentInChildren<Canvas>();
                if (newSceneCamera == null)
                    newSceneCamera = go.GetComponentInChildren<Camera>();

                if (newScreenV != null && newSceneCanvas != null && newSceneCamera != null)
                    break;
            }

            if (newSceneCanvas != null)
            {
                newSceneCanvas.renderMode = RenderMode.ScreenSpaceCamera;
                newSceneCanvas.worldCamera = _mainCamera;
                // Puts the canvas plane midway between the main camera's clip planes: near 0.3 and
                // far 1000 give 499.85.
                newSceneCanvas.planeDistance = (_mainCamera.farClipPlane - _mainCamera.nearClipPlane) / 2f;
            }

            // The scene's own camera is destroyed so that the loaded screen is rendered only
            // through the main camera.
            if (newSceneCamera != null)
                DestroyImmediate(newSceneCamera.gameObject);

            // Order matters: the model is initialized with the view and the game, the view is
            // bound to the model, and only then do both OnInitialized hooks run. A missing view
            // still leaves the model initialized, with a null view.
            newScreenVM.Initialize(newScreenV, _game);
            if (newScreenV != null)
                newScreenV.InitializeViewModel(newScreenVM);
            newScreenVM.OnInitialized();
            if (newScreenV != null)
                newScreenV.OnInitialized();

            if (disableAfterLoad && newScreenV != null)
                newScreenV.gameObject.SetActive(false);

            // The type is removed from the loading list only after registration, so waiting
            // coroutines find the screen in _screens once they resume.
            _screens.Add(newScreenVM, newScene);
            _currentLoadingScreens.Remove(screenType);
            state.Complete();
        }

        /// <summary>
        /// Fire-and-forget wrapper: the async variant runs in a task with its own progress state.
        /// </summary>
        public void ShowScreen<T>(object parameter = null) where T : IScreenViewModel, new()
        {
            var task = new FunctionalTaskWithParameter<object>(this.ShowScreenAsync<T>, parameter);
            task.Start();
        }

        public IEnumerator ShowScreenAsync<T>(ProgressState state, bool storeInHistory) where T : IScreenViewModel, new()
        {
            yield return state.SafeContinue(ShowScreenAsync(state, typeof(T), null, storeInHistory));
        }

        public IEnumerator ShowScreenAsync<T>(ProgressState state) where T : IScreenViewModel, new()
        {
            yield return state.SafeContinue(ShowScreenAsync(state, typeof(T)));
        }

        public IEnumerator ShowScreenAsync<T>(ProgressState state, object parameter) where T : IScreenViewModel, new()
        {
            yield return state.SafeContinue(ShowScreenAsync(state, typeof(T), parameter));
        }

        public IEnumerator ShowScreenAsync(ProgressState state, Type screenType, object parameter = null, bool storeInHistory = true)
        {
            // Timing key is "<screenLoadingTime>_<TypeName>" for a cached screen; on the first
            // load "_first" is appended.
            var performanceId = PerformanceKeys.screenLoadingTime + "_" + screenType.Name;
            var loadedScreen = _screens.FirstOrDefault(kv => kv.Key.GetType() == screenType).Key;
            if (loadedScreen != null)
            {
                PerformanceStatistics.instance.StartInterval(performanceId);
                yield return state.SafeContinue(ChangeScreen(loadedScreen, state, parameter, storeInHistory));
                if (onScreenChanged != null)
                    onScreenChanged(screenType);
                PerformanceStatistics.instance.CompleteInterval(performanceId);
                yield break;
            }

            performanceId += "_first";
            PerformanceStatistics.instance.StartInterval(performanceId);

            // Loading the scene gets one 0.5 share of progress and changing the screen the other.
            yield return state.SafeContinue(LoadScreenAsync(state.SubProgress(0.5f), screenType));
            if (onScreenChanged != null)
                onScreenChanged(screenType);

            if (state.isFailed)
                yield break;

            // Looked up again because LoadScreenAsync registers the screen in _screens rather than
            // returning it; after a concurrent wait this is the instance the other loader added.
            var newScreen = _screens.FirstOrDefault(kv => kv.Key.GetType() == screenType).Key;
            if (newScreen == null)
            {
                state.error = "New screen is null";
                yield break;
            }

            yield return state.SafeContinue(ChangeScreen(newScreen, state.SubProgress(0.5f), parameter, storeInHistory));
            if (onScreenChanged != null)
                onScreenChanged(screenType);
            PerformanceStatistics.instance.CompleteInterval(performanceId);
            state.Complete();
        }

        /// <summary>
        /// The current screen handles back navigation first through OnGoBackHandle, and a true
        /// result consumes it. Otherwise, if canGoBack is set, the previous screen is shown behind
        /// LoadingScreen, whose second argument is true when that screen is not cached. The method
        /// returns false when there is no current screen or it cannot go back.
        /// </summary>
        public bool TryShowPreviousScreen()
        {
            if (_currentScreen != null && _currentScreen.OnGoBackHandle())
                return true;

            if (_currentScreen != null && _currentScreen.canGoBack)
            {
				var task = new FunctionalTask(this.ShowPreviousScreen);
                LoadingScreen.instance.Show(task, !IsPreviousScreenCached(1), false);
                return true;
            }
            return false;
        }

        public void ShowPreviousScreen(Action onShown = null)
        {
            var task = new FunctionalTask(this.ShowPreviousScreen);
            // onShown is attached to the task's completion, so it runs after the previous screen
            // has been shown.
            task.onCompleted += onShown;
            task.Start();
        }

        public void ShowPreviousScreen(int deep, Action onShown = null)
        {
            var task = new FunctionalTaskWithParameter<int>(this.ShowPreviousScreen, deep);
            task.onCompleted += onShown;
            task.Start();
        }

        public IEnumerator ShowPreviousScreen(ProgressState state)
        {
            yield return state.SafeContinue(ShowPreviousScreen(state, 1));
        }

        /// <summary>
        /// Drops the last deep entries and shows the oldest one dropped: history [A, B, C] with
        /// deep 2 shows B and leaves [A]. storeInHistory is false so the screen being left is not
        /// pushed back. With too short a history it falls back to LobbyScreen behind LoadingScreen.
        /// </summary>
        public IEnumerator ShowPreviousScreen(ProgressState state, int deep)
        {
            if (_shownScreenHistory.Count - deep < 0)
            {
                Debug.LogWarning("UIManager: cant show previous screen - stack is empty");
                var task = new FunctionalTask(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<LobbyScreen>);
                LoadingScreen.instance.Show(task, true, false);
                yield break;
            }

            var prevScreen = _shownScreenHistory[_shownScreenHistory.Count - deep];
            _shownScreenHistory.RemoveRange(_shownScreenHistory.Count - deep, deep);
            yield return state.SafeContinue(ShowScreenAsync(state, prevScreen.screenType, prevScreen.parameter, false));
        }

        /// <summary>
        /// Unloads every cached screen except the current one. The dictionary cannot be changed
        /// while it is being iterated, so it is cleared and rebuilt afterwards with only the
        /// current screen.
        /// </summary>
        public void UnloadAllScreens()
        {
            foreach (var screen in _screens)
            {
                if(screen.Key == _currentScreen)
                    continue;
                screen.Key.OnUnload();
                SceneManager.UnloadSceneAsync(screen.Value);
            }
            if (_currentScreen != null)
            {
                var currentScreenScene = _screens[_currentScreen];
                _screens.Clear();
                _screens.Add(_currentScreen, currentScreenScene);
            }
        }

        /// <summary>
        /// Raised with the screen type after ShowScreenAsync has changed the screen.
        /// </summary>
        public event Action<Type> onScreenChanged;

        void Start()
        {
            // The dialog queue polls for the whole lifetime of this component.
            StartCoroutine(DialogsQueue());
        }

        /// <summary>
        /// Hides the current screen and shows newScreen, splitting progress into two 0.5 shares
        /// between the OnHiding and OnShowing coroutines.
        /// </summary>
        IEnumerator ChangeScreen(IScreenViewModel newScreen, ProgressState state, object parameter = null, bool storeInHistory = true)
        {
            _previousScreenType = currentScreen == null ? null : currentScreen.GetType();

            // Showing the current screen again does nothing: the parameter is not updated and no
            // history entry is added.
            if (_currentScreen == newScreen)
            {
                state.Complete();
                yield break;
            }

            if (_currentScreen != null)
            {
                yield return state.SafeContinue(_currentScreen.OnHiding(state.SubProgress(0.5f)));
                _currentScreen.view.Hide();

                // FPS counting is per screen, ended when a screen hides and started when one
                // shows.
                var performanceId = PerformanceKeys.screenAverageFPS + "_" + _currentScreen.GetType().Name;
                PerformanceStatistics.instance.CompleteFPSCounting(performanceId);

                // The scene is unloaded and removed from the cache, so the next show reloads it;
                // the screen is still recorded in history.
                if (_currentScreen.destroyingOnHide)
                    UnloadScreen(_currentScreen);
                // The leaving screen's parameter is stored with it, so going back shows it with
                // the same parameter.
                if(storeInHistory && !_currentScreen.ignoringInScreensStory)
                    _shownScreenHistory.Add(new ScreenStackElement { screenType = _currentScreen.GetType(), parameter = _currentScreenParameter });
            }

            _currentScreen = newScreen;
            _currentScreenParameter = parameter;

            if (_currentScreen != null)
            {
                // The view is shown before OnShowing runs.
                _currentScreen.view.Show();
                yield return state.SafeContinue(_currentScreen.OnShowing(state.SubProgress(0.5f), parameter));

                // The post-show loading task is started and then handed to the view.
                _currentScreen.StartPostShowLoadingTask();
                _currentScreen.view.OnPostShowLoading(_currentScreen.postShowLoadingTask);

                var performanceId = PerformanceKeys.screenAverageFPS + "_" + _currentScreen.GetType().Name;
                PerformanceStatistics.instance.StartFPSCounting(performanceId);
            }

            // Unused assets are released one second after the change.
            StartCoroutine(DelayedResourceUnload());
            state.Complete();
        }

        /// <summary>
        /// The screen must be registered in _screens; the dictionary indexer throws otherwise.
        /// </summary>
        void UnloadScreen(IScreenViewModel screen)
        {
            screen.OnUnload();
            SceneManager.UnloadSceneAsync(_screens[screen]);
            _screens.Remove(screen);
        }

        protected class DialogViewAndModel
        {
            public IDialogView view;
            public IDialogViewModel model;
        }

        /// <summary>
        /// Every call creates a new instance from the "Dialogs/hdpi/" prefab named by the required
        /// DialogResource attribute, binds model and view in the same order used for screens, and
        /// registers the pair in _dialogs.
        /// </summary>
        protected DialogViewAndModel LoadDialog(Type dialogType)
        {
            DialogResource resAttr = (DialogResource)dialogType.GetCustomAttributes(typeof(DialogResource), true)[0];
            string prefabPath = "Dialogs/hdpi/" + resAttr.prefabName;

            var mvc = new DialogViewAndModel
            {
                view = (Instantiate(Resources.Load(prefabPath), _dialogsContainer) as GameObject).GetComponent<IDialogView>(),
                model = (IDialogViewModel)Activator.CreateInstance(dialogType)
            };

            mvc.model.Initialize(mvc.view, _game);
            mvc.view.Initialize(mvc.model);

            mvc.model.OnInitialized();
            mvc.view.OnInitialized();
            _dialogs.Add(mvc.model, mvc.view);
            return mvc;
        }

        /// <summary>
        /// Fire-and-forget wrappers around ShowDialogAsync.
        /// </summary>
        public void ShowDialog<T>(object parameter = null) where T : IDialogViewModel, new()
        {
            var task = new FunctionalTaskWithParameter<object>(this.ShowDialogAsync<T>, parameter);
            task.Start();
        }

        public void ShowDialog(Type dialogType, object parameter = null)
        {
            var task = new FunctionalTaskWith2Parameters<Type, object>(ShowDialogAsync, dialogType, parameter);
            task.Start();
        }

        public IEnumerator ShowDialogAsync<T>(ProgressState state) where T : IDialogViewModel, new()
        {
            yield return state.SafeContinue(ShowDialogAsync(state, typeof(T)));
        }

        public IEnumerator ShowDialogAsync<T>(ProgressState state, object parameter = null) where T : IDialogViewModel, new()
        {
            yield return state.SafeContinue(ShowDialogAsync(state, typeof(T), parameter));
        }

        public IEnumerator ShowDialogAsync(ProgressState state, Type dialogType, object parameter = null)
        {
            _showingDialog = true;

            var performanceId = PerformanceKeys.dialogLoadingTime + "_" + dialogType.Name;
            // Only dialogs that survive hiding are reused; destroy-on-hide dialogs are created
            // anew on every show.
            var loadedDialog = _dialogs.FirstOrDefault(kv => kv.Key.GetType() == dialogType && !kv.Key.destroyingOnHide).Key;
            if (loadedDialog != null)
            {
                PerformanceStatistics.instance.StartInterval(performanceId);
                yield return state.SafeContinue(ShowDialog(loadedDialog, state, parameter));
                PerformanceStatistics.instance.CompleteInterval(performanceId);
                _showingDialog = false;
                yield break;
            }

            performanceId += "_first";
            PerformanceStatistics.instance.StartInterval(performanceId);

            var mvc = LoadDialog(dialogType);

            // A queued dialog is instantiated but deferred while another queued dialog is visible;
            // non-queued dialogs are shown immediately.
            if (mvc.model.queued && _visibleDialogs.Any(x => x.queued == true))
            {
                _queuedDialogs.Add(new QueuedDialog { dialog = mvc.model, parameter = parameter, weight = mvc.model.queueWeight });
                // Sorts by descending weight: weights 1, 5, 3 become 5, 3, 1. List.Sort is
                // unstable, so the order of equal weights is not guaranteed.
                _queuedDialogs.Sort((QueuedDialog a, QueuedDialog b) => { return b.weight - a.weight; });
            }
            else
                yield return state.SafeContinue(ShowDialog(mvc.model, state.SubProgress(0.5f), parameter));

            PerformanceStatistics.instance.CompleteInterval(performanceId);
            state.Complete();
            _showingDialog = false;
        }

        class QueuedDialog
        {
            public IDialogViewModel dialog;
            public object parameter;
            public int weight;
        }

        public bool IsDialogVisible<T>() where T : IDialogViewModel
        {
            // Also true while the dialog's OnShow is still running, since dialogs enter this list
            // before OnShow.
            var dialog = _visibleDialogs.FirstOrDefault((model) => model.GetType() == typeof(T));
            return dialog != null;
        }

        /// <summary>
        /// Creates and registers the dialog with its view deactivated, so a later ShowDialogAsync
        /// reuses it unless it destroys on hide.
        /// </summary>
        public void PreloadDialog<T>() where T : IDialogViewModel, new()
        {
            var mvc = LoadDialog(typeof(T));
            mvc.view.gameObject.SetActive(false);
        }

        /// <summary>
        /// Closes only the topmost dialog, and only if it can be closed and has finished showing.
        /// </summary>
        public bool TryHideDialog()
        {
            if (_visibleDialogs != null && _visibleDialogs.Count > 0)
            {
                var lastDialog = _visibleDialogs[_visibleDialogs.Count - 1];
                if (lastDialog.canClose && !_loadingDialogs.Contains(lastDialog))
                {
                    HideDialog(lastDialog);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Calls OnHide on the model and then the view, and removes the dialog from both lists. A
        /// destroy-on-hide dialog is deregistered immediately and its GameObject is destroyed two
        /// seconds later.
        /// </summary>
        public void HideDialog(IDialogViewModel dialog)
        {
            dialog.OnHide();
            dialog.view.OnHide();
            _visibleDialogs.Remove(dialog);
            _loadingDialogs.Remove(dialog);

            if (dialog.destroyingOnHide)
            {
                StartCoroutine(DelayedDialogDestroy(dialog));
                _dialogs.Remove(dialog);
            }
        }

        public void HideDialog<T>() where T : IDialogViewModel
        {
            var dialog = _visibleDialogs.Find(x => x.GetType() == typeof(T));
            if (dialog != null)
                HideDialog(dialog);
            // Pending queued entries of the type are dropped as well, so the dialog does not
            // appear later.
            _queuedDialogs.RemoveAll(x => x.dialog.GetType() == typeof(T));
        }

        IEnumerator ShowDialog(IDialogViewModel newDialog, ProgressState state, object parameter = null)
        {
            // The containment check avoids a duplicate entry when an already visible dialog is
            // shown again.
            if (!_visibleDialogs.Contains(newDialog))
                _visibleDialogs.Add(newDialog);
            _loadingDialogs.Add(newDialog);

            // The dialog stays in _loadingDialogs while its OnShow runs.
            yield return state.SafeContinue(newDialog.OnShow(state, parameter));

            newDialog.view.OnShow();
            _loadingDialogs.Remove(newDialog);
            StartCoroutine(DelayedResourceUnload());
        }

        IEnumerator DelayedDialogDestroy(IDialogViewModel dialog)
        {
            yield return new WaitForSeconds(2f);
            // The view may already be gone by the time the delay ends, hence the null check.
            if(dialog.view != null)
                Destroy(dialog.view.gameObject);
        }

        public Type previousScreenType { get { return _previousScreenType; } }
        public IScreenViewModel currentScreen { get { return _currentScreen; } }

        /// <summary>
        /// Runs once per second and shows the heaviest queued dialog only when no queued dialog is
        /// visible and no ShowDialogAsync is running. The entry is removed after its show finishes,
        /// with a fresh ProgressState for each show.
        /// </summary>
        IEnumerator DialogsQueue()
        {
            while (true)
            {
                if (!_visibleDialogs.Any(x => x.queued == true) && _queuedDialogs.Count > 0 && !_showingDialog)
                {
                    ProgressState state = new ProgressState();
                    var queued = _queuedDialogs[0];
                    yield return state.SafeContinue(ShowDialog(queued.dialog, state, queued.parameter));
                    _queuedDialogs.Remove(queued);
                }
                yield return new WaitForSeconds(1.0f);
            }
        }

        struct ScreenStackElement
        {
            public Type screenType;
            public object parameter;
        }

        class UIPlacement
        {
            public Transform parent;
            public int siblingIndex;
            public int layer;
            public bool blurBackground;
        }

        IEnumerator DelayedResourceUnload()
        {
            yield return new WaitForSeconds(1.0f);
            Resources.UnloadUnusedAssets();
        }
    }
}
