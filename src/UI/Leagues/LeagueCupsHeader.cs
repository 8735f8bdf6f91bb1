/*
 * Drives the league screen header: a horizontal strip of league cups that auto-scrolls to the
 * player's current cup, a league expiry timer and caption, and an optional daily stars panel.
 * Initialize must run after Awake, which fetches the drag handler that Initialize rewires. The cup
 * strip is built only on the first Initialize, but every call re-arms the auto-scroll. Update then
 * eases the content toward the active cup until it is close enough. A drag or a cup press halts
 * the scroll, and the end of a drag or the cup callback's continuation restarts it two seconds
 * later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Kiss.Config;
using Kiss.Leagues;
using Kiss.Stats;
using Kiss.UI.Common;
using Kiss.Utils;
using Mellemex.Utils;
using Mellemex.Utils.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Extensions = Kiss.Utils.Extensions;

namespace Kiss.UI.Leagues
{
	public class LeagueCupsHeader : ValidateMonoBehaviour
	{
		[SerializeField] private ScrollRect _cupScroll;
		[SerializeField] private Text _currentLeagueCaption;
		[SerializeField] private Timer _timer;
		
		[Header("Stars")]
		[SerializeField] private GameObject _stars;
		[SerializeField] private List<Text> _daysCaptions;
		[SerializeField] private Slider _starsProgress;
		[SerializeField] private GameObject _firstDayStarsContainer;
		[SerializeField] private List<ImageEx> _firstDayStars;
		[SerializeField] private GameObject _secondDayStarsContainer;
		[SerializeField] private List<ImageEx> _secondDayStars;
		[SerializeField] private Timer _starsDayTimer;
		[SerializeField] private GameObject _starsTargetContainer;
		
		/// <summary>
		/// OnCupHelpPressed reads this, so it needs Initialize to have run first.
		/// </summary>
		private LeaguesScreenView _screenView;
		
		/// <summary>
		/// True while Update should ease the content toward _activeCupRt; it is cleared once within
		/// one unit, or when a drag or cup press stops the scroll.
		/// </summary>
		private bool _scrollToCup;
		/// <summary>
		/// Lerp rate per second: each frame closes deltaTime * 3.5 of the remaining gap, about 5.8%
		/// at 60 frames per second.
		/// </summary>
		private const float _scrollCupCoef = 3.5f;
		
		/// <summary>
		/// Star cost per subgroup, by group order. The array persists across Initialize calls, so a
		/// group without stars keeps its earlier value, which starts at zero.
		/// </summary>
		private int[] _starCosts = new int[3];
		
		public class CupInfo
		{
			public RectTransform rect;
			public RemoteRawImage img;
			public uint leagueId;
			public Button button;
		}

		/// <summary>
		/// Entries added here hold only leagueId and rect, which is all UpdateCups reads.
		/// </summary>
		private List<CupInfo> _cupsInfo = new List<CupInfo>();
		/// <summary>
		/// Rect of the cup for the player's current league, used as the scroll target; UpdateCups
		/// sets it.
		/// </summary>
		private RectTransform _activeCupRt;

		private DragEventsHandler _dragEventsHandler;
		
		private Coroutine _scrollingCoroutine;
		
		/// <summary>
		/// Guards InitializeCups so the strip is built only on the first Initialize.
		/// </summary>
		private bool _cupInitialized;
		
		private Action<Kiss.Basic.Prizes, Rect, Action> _onCupPressed;
		
		public void Initialize(LeaguesScreenView screenView, List<LeagueSubgroup> groups, Action<Kiss.Basic.Prizes, Rect, Action> onCupPressed)
		{
			_screenView = screenView;
			_onCupPressed = onCupPressed;
			
			InitializeStarsCosts(groups);
			
			var league = PlayerStats.readOnly.league;
			
			// Hidden when there is no league or no leagues config; the method then returns before
			// touching any other UI.
			gameObject.SetActive(league != null && GameConfig.instance.leaguesConfig != null);
			
			if (league == null || GameConfig.instance.leaguesConfig == null)
			{
				return;
			}
			
			// data
			LeagueConfig leagueConfig = GameConfig.instance.leaguesConfig.Find(x => x.leagueId == league.leagueId);
			
			// Expire is a number of seconds past the config's reference time, so an expire of 3600
			// ends one hour after it.
			_timer.endTime = GameConfig.instance.referenceTime + TimeSpan.FromSeconds(league.expire);
			_currentLeagueCaption.text = LocalizationData.instance.GetString("you_in_some_league", "You're in {league}").Replace("{league}", leagueConfig.nameGenitiveCase);

			if (!_cupInitialized)
			{
				InitializeCups();
			}

			// Re-arms the auto-scroll on every Initialize, even when the cups already exist.
			_scrollToCup = true;
			
			// stars
		    if (GameConfig.instance.leagueStarsEnabled)
		    {
		    	_stars.SetActive(true);
		        InitializeStars((int)league.leagueId);
		    }
		    else
		    {
		        _stars.SetActive(false);
		    }
		    
		    // Clearing first keeps repeated Initialize calls from stacking duplicate drag
		    // listeners.
		    _dragEventsHandler.onBeginDrag.RemoveAllListeners();
		    _dragEventsHandler.onEndDrag.RemoveAllListeners();
		    
		    _dragEventsHandler.onBeginDrag.AddListener(OnBeginDragCups);
		    _dragEventsHandler.onEndDrag.AddListener(OnEndDragCups);
		}
		
		public void OnCupHelpPressed()
		{		
			// The popup gets the costs gathered from the subgroups and anchors to the stars
			// target's screen rect.
			_screenView.ShowCupInfoPopup(_starCosts, (_starsTargetContainer.transform as RectTransform).GetScreenRect());
			// The statistic is sent only when a league exists, because its id is part of the
			// event.
			if (PlayerStats.readOnly.league != null)
			{
				Statistic.Send(Statistics.LogKeys.starsProgressPressed, 1, string.Empty, PlayerStats.readOnly.league.leagueId.ToString(), string.Empty);
			}
		}
		
		private void Awake()
		{
			// Initialize rewires this handler's events, so it has to run after Awake.
			_dragEventsHandler = _cupScroll.GetComponent<DragEventsHandler>();
		}
		
		private void Update()
		{
			UpdateScrollToCurrentCup();
		}
		
		private void OnEnable()
		{
			// Subscribed only while enabled; OnDisable removes the same handler.
			PlayerStats.readOnly.league.onStatusChanged += UpdateCups;
		}

		private void OnDisable()
		{
			PlayerStats.readOnly.league.onStatusChanged -= UpdateCups;
		}
		
		private void OnBeginDragCups(PointerEventData data)
		{
			StopScrollCoroutine();
		}
		
		private void OnEndDragCups(PointerEventData data)
		{			
			StartScrollCoroutine();
		}
		
		private void StopScrollCoroutine()
		{
			// Clearing the flag halts a scroll already in progress, not just a pending restart.
			_scrollToCup = false;
			if(_scrollingCoroutine != null)
			{
				StopCoroutine(_scrollingCoroutine);
			}
		}
		
		private void StartScrollCoroutine()
		{
			// A pending restart is cancelled so that only one two-second countdown runs at a time.
			if(_scrollingCoroutine != null)
			{
				StopCoroutine(_scrollingCoroutine);
			}
			_scrollingCoroutine = StartCoroutine(ScrollingToCup());
		}
		
		private IEnumerator ScrollingToCup()
		{
			yield return new WaitForSeconds(2f);
			_scrollToCup = true;
		}
		
		private void UpdateScrollToCurrentCup()
		{
			if (!_scrollToCup || _activeCupRt == null)
			{
				return;
			}
			
			// The target x is the negation of the cup's x, which brings the cup to the content's
			// anchor point. The current y is kept, so only the horizontal position eases.
			Vector2 direction = new Vector2(-_activeCupRt.anchoredPosition.x, _cupScroll.content.anchoredPosition.y);
			// Lerp only approaches the target, so the scroll stops once it is within one unit.
			if ((_cupScroll.content.anchoredPosition - direction).magnitude > 1f)
			{
				_cupScroll.content.anchoredPosition = Vector2.Lerp(_cupScroll.content.anchoredPosition, direction, Time.deltaTime * _scrollCupCoef);
			}
			else
			{
				_scrollToCup = false;
			}
			
			// Zeroing the velocity on each active frame keeps ScrollRect inertia from fighting the
			// eased position.
			_cupScroll.velocity = Vector2.zero;			
		}
		
		private void InitializeCups()
		{
			float halfScreenRectWidth = _cupScroll.viewport.GetScreenRect().width / 2;
			
			// Cups sit 106 units apart, and one extra viewport width lets both ends reach the
			// center. With 5 leagues and a 400-wide viewport, the width is 4*106 + 400 = 824.
			_cupScroll.content.sizeDelta = new Vector2(GameConfig.instance.leaguesConfig.Count * 106 - 106 + halfScreenRectWidth * 2, _cupScroll.content.sizeDelta.y);

			for (int ix = 0; ix < GameConfig.instance.leaguesConfig.Count; ++ix)
			{
				var config = GameConfig.instance.leaguesConfig[ix];

				CupInfo cupInfo = _cupsInfo.Find(x => x.leagueId == config.leagueId);

				if (cupInfo == null)
				{
					GameObject cupGo = new GameObject("LeagueCup", typeof(RectTransform), typeof(RawImage), typeof(RemoteRawImage), typeof(Button));
					
					cupInfo = new CupInfo();
					cupInfo.img = cupGo.GetComponent<RemoteRawImage>();
					cupInfo.rect = cupGo.GetComponent<RectTransform>();
					cupInfo.button = cupGo.GetComponent<Button>();
					cupInfo.button.transition = Selectable.Transition.None;

					cupInfo.rect.transform.SetParent(_cupScroll.content, false);
					cupInfo.img.autoAdjustSize = true;
					cupInfo.img.maxSize = 80;
				}
				
				cupInfo.rect.gameObject.SetActive(true);
				
				// Positions are measured from the content center under default anchors. With the
				// numbers above, ix 0 lands at 200 - 412 = -212 and ix 4 at 212.
				cupInfo.rect.anchoredPosition = new Vector2(halfScreenRectWidth + ix * 106 - _cupScroll.content.sizeDelta.x /2f, cupInfo.rect.anchoredPosition.y);
				cupInfo.button.onClick.RemoveAllListeners();
				// config and cupInfo are declared inside the loop, so each listener captures its
				// own league.
				cupInfo.button.onClick.AddListener(() =>
				{
					if (_onCupPressed != null)
					{
						_onCupPressed.Invoke(config.prizes, cupInfo.rect.GetScreenRect(), () =>
						{
							StartScrollCoroutine();
						});
					}
					
					// This runs after the callback, so the auto-scroll resumes only when the
					// continuation is called after this handler returns.
					StopScrollCoroutine();
				});
				
				cupInfo.img.Load(GameConfig.instance.GetLeagueCupImageUrl(config.leagueId));
				
				_cupsInfo.Add(new CupInfo()
				{
					leagueId = config.leagueId,
					rect = cupInfo.rect
				});
			}

			// Sets the current cup's scale and the scroll target before the flag marks the strip
			// as built.
			UpdateCups();
			_cupInitialized = true;
		}
		
		private void UpdateCups()
		{
			foreach (CupInfo inf in _cupsInfo)
			{
				// The current league's cup is drawn at 1.35 scale and every other cup at 1.
				inf.rect.transform.localScale = inf.leagueId == PlayerStats.readOnly.league.leagueId ? new Vector3(1.35f, 1.35f, 1.35f) : new Vector3(1, 1, 1);
				if (inf.leagueId == PlayerStats.readOnly.league.leagueId)
				{
					_activeCupRt = inf.rect;
				}
			}
		}
		
		private void InitializeStars(int leagueConfigIdx)
		{
			int day = 1;
			foreach(Text text in _daysCaptions)
			{
				text.text = LocalizationData.instance.GetString("league_stars_screen_day", "Day {number}").Replace("{number}", day.ToString());
				++day;
			}
		    int currDay = 1;
		    if(PlayerStats.readOnly.leagueStars != null)
		    {
		        // Day minus one counts the finished days; without star data it stays 1. The slider
		        // spans three days, so day 3 gives 2/3.
		        currDay = PlayerStats.readOnly.leagueStars.day - 1;
		    }
		    _starsProgress.value = currDay/3f;
		    
		    // The first day's row appears once a day has finished and lights as many icons as
		    // stars.first; for example, 2 lights icons 0 and 1.
		    if(currDay > 0)
		    {
		        int starsAmount = 0;
		        if(PlayerStats.readOnly.leagueStars != null && PlayerStats.readOnly.leagueStars.stars != null)
		        {
		            starsAmount = PlayerStats.readOnly.leagueStars.stars.first;
		        }
		        
		        for(int i = 0; i < _firstDayStars.Count; ++i)
		        {
		            _firstDayStars[i].gameObject.SetActive(i < starsAmount);
		        }
		        _firstDayStarsContainer.SetActive(true);
		    }
		    else
		    {
		    	_firstDayStarsContainer.SetActive(false);
		    }
		    
		    // The second day's row needs two finished days.
		    if(currDay > 1)
		    {
		        int starsAmount = 0;
		        if(PlayerStats.readOnly.leagueStars != null && PlayerStats.readOnly.leagueStars.stars != null)
		        {
		            starsAmount = PlayerStats.readOnly.leagueStars.stars.second;
		        }
		        for(int i = 0; i < _secondDayStars.Count; ++i)
		        {
		            _secondDayStars[i].gameObject.SetActive(i < starsAmount);
		        }
		        _secondDayStarsContainer.SetActive(true);
		    }
		    else
		    {
		    	_secondDayStarsContainer.SetActive(false);
		    }
		    
		    // The day timer is shown only when star data exists.
		    _starsDayTimer.gameObject.SetActive(PlayerStats.readOnly.leagueStars != null);
		    if(PlayerStats.readOnly.leagueStars != null)
		    {
		        _starsDayTimer.endTime = PlayerStats.readOnly.leagueStars.endTime;
		    }
		}
		
		private void InitializeStarsCosts(List<LeagueSubgroup> groups)
		{
			if(groups == null)
			{
				return;
			}
			
			// At most three groups are read, matching the array size.
			for(int i = 0; i < groups.Count && i < 3; ++i)
			{
				if(groups[i] != null && groups[i].prizes != null && groups[i].prizes.stars != null)
				{
					_starCosts[i] = groups[i].prizes.stars.cost;
				}
			}
		}
	}
}
