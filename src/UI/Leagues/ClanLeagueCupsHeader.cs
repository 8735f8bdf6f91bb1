/*
 * Fills a header that shows the player's current clan league cup, up to two cups on each side from
 * neighbouring leagues, a countdown, and the league's caption. Initialize reads the league from
 * player stats and the league list from game config. If either is missing, it logs and hides the
 * whole header. Neighbours are chosen by position in the configured list, not by id arithmetic. A
 * side slot with no neighbour stays in place but is made fully transparent.
 */
using UnityEngine;
using UnityEngine.UI;
using Kiss.Stats;
using Kiss.Utils;
using Mellemex.Utils;
using Kiss.Config;
using Kiss.Leagues;

namespace Kiss.UI.Leagues 
{
    public class ClanLeagueCupsHeader : ValidateMonoBehaviour 
    {
		[SerializeField] private RemoteRawImage _leftCup1;
		[SerializeField] private RemoteRawImage _leftCup2;
		[SerializeField] private RemoteRawImage _centerCup;
		[SerializeField] private RemoteRawImage _rightCup2;
		[SerializeField] private RemoteRawImage _rightCup1;
		[SerializeField] private Text _currentLeagueCaption;
		[SerializeField] private Timer _timer;

		public void Initialize()
		{
			var league = PlayerStats.readOnly.clanLeague;
			// Activation follows only the stats league; the config check further down may hide the
			// header again.
			gameObject.SetActive(league != null);
			if(league == null)
			{
				Debug.LogError("ClubLeagueCupsHeader: can't initialize cups header - can't find clan league in playerstats");
				return;
			}
			// timeLeft is in seconds, counted from the config's reference time rather than the
			// local clock.
			_timer.endTime = GameConfig.instance.referenceTime + System.TimeSpan.FromSeconds(league.timeLeft);
			var leagueConfig = GameConfig.instance.clanLeagueConfig;
			if (leagueConfig != null && leagueConfig.leagues != null && leagueConfig.leagues.Count > 0)
			{
				var currentLeagueCaptionId = leagueConfig.leagues.Find((x) => x.leagueId == league.leagueId);
				if(currentLeagueCaptionId != null)
				{
					 _currentLeagueCaption.text = currentLeagueCaptionId.name;
				}
				else
				{
					 Debug.LogError("Can't find current league");
				}

				// The caption and the cups use the same league lookup. If the league is absent,
				// FindIndex gives -1, so both left slots go transparent and the right slots show
				// list entries 0 and 1.
				int cupListIndex = leagueConfig.leagues.FindIndex((x) => x.leagueId == league.leagueId);
				// Example: with 6 leagues and index 3, left cups show entries 1 and 2, and right
				// cups show entries 4 and 5. With index 4, entry 6 doesn't exist, so the outer
				// right cup goes transparent.
				if(cupListIndex > 1)
				{
					_leftCup1.Load(GameConfig.instance.GetClanLeagueCupImageUrl(leagueConfig.leagues[cupListIndex - 2].leagueId));
				}
				else
				{
					// Zero alpha hides the image but keeps the object active, so the row's layout
					// keeps its spacing.
					_leftCup1.rawImage.color = new Color(1,1,1,0);
				}

				if(cupListIndex > 0)
				{
					_leftCup2.Load(GameConfig.instance.GetClanLeagueCupImageUrl(leagueConfig.leagues[cupListIndex - 1].leagueId));
				}
				else
				{
					_leftCup2.rawImage.color = new Color(1,1,1,0);
				}
				_centerCup.Load(GameConfig.instance.GetClanLeagueCupImageUrl(league.leagueId));

				if(cupListIndex < leagueConfig.leagues.Count - 1)
				{
					_rightCup2.Load(GameConfig.instance.GetClanLeagueCupImageUrl(leagueConfig.leagues[cupListIndex + 1].leagueId));
				}
				else
				{
					_rightCup2.rawImage.color = new Color(1,1,1,0);
				}
				if(cupListIndex < leagueConfig.leagues.Count - 2)
				{
					_rightCup1.Load(GameConfig.instance.GetClanLeagueCupImageUrl(leagueConfig.leagues[cupListIndex + 2].leagueId));
				}
				else
				{
					_rightCup1.rawImage.color = new Color(1,1,1,0);
				}
			}
			else
			{
				// Undoes the activation above when the league exists but the config has no
				// leagues.
				gameObject.SetActive(false);
				 Debug.LogError("ClubLeagueCupsHeader: can't initialize cups header - leagueConfig is null or leagueConfig.league.count == 0");
				 return;
			}
		}
    }
}
