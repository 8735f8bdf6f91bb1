/*
 * Shows earned clan league rewards and claims them. OnShow stores the reward passed as the
 * parameter and initializes the view with it; GetReward later claims rewards for that reward's
 * league id. The dialog reports a queue weight of 10.
 */
using System.Collections;
using Kiss.Leagues;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
    [DialogResource("ClanLeagueRewardsDlg", typeof(ClanLeagueRewardsDialogView))]
    public class ClanLeagueRewardsDialog : ADialogWithStatistics<ClanLeagueRewardsDialogView>
    {
        public override int queueWeight
        {
            get { return 10; }
        }

        private ClanLeagueRewardsReadOnly _reward;
        
        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            yield return state.SafeContinue(base.OnShow(state, parameter));
            
            // Any other parameter keeps the previously stored reward, possibly null, and the view
            // is still initialized with it.
            if (parameter is ClanLeagueRewardsReadOnly)
            {
                _reward = parameter as ClanLeagueRewardsReadOnly;
            }
            
            _view.Initialize(_reward);
        }
        
        public void GetReward()
        {
            // Both the reward and its level are needed, because the claim uses the level's league
            // id.
            if (_reward == null || _reward.LeagueRewardsLevel == null)
            {
                UnityEngine.Debug.LogError("ClubLeagueRewardsDialog: GetReward: _reward is null");
                return;
            }
            
            _game.playerStats.clanLeague.GetAndAcceptRewards(_reward.LeagueRewardsLevel.leagueId);
        }
    }
}
