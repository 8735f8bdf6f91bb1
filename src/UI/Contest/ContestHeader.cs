/*
 * Fills a contest header with the contest's image, name and countdown end time. SetData must be
 * given a non-null contest, because Setup reads its fields directly.
 */
using Kiss.Config;
using Kiss.Stats;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Contest
{
    public class ContestHeader : MonoBehaviour
    {
        [SerializeField]
        private RemoteRawImage _contestImage;
        [SerializeField]
        private Text _contestNameText;
        [SerializeField]
        private Timer _contestTimer;

        private Kiss.Stats.Contest _contest = null;
        
        public void SetData(Kiss.Stats.Contest contest)
        {
            _contest = contest;
            Setup();

        }

        private void Setup()
        {
            // The image loads only when contest config is present; the name and timer are set
            // either way.
            if (SingletonMonoBehaviour<GameConfig>.instance.contests != null)
            {
                _contestImage.Load(SingletonMonoBehaviour<GameConfig>.instance.contests.GetContestImageUrl(_contest.id), 0.3f);
            }
            _contestNameText.text = _contest.name;
            _contestTimer.endTime = _contest.finishTime.ConvertToDateTime();
        }
    }
}
