/*
 * View that, when shown, sets its countdown timer to the time left until the current league
 * expires.
 */
using UnityEngine;
using UnityEngine.UI;

using Mellemex.Utils;
using Kiss.Config;
using Kiss.Utils;
using Kiss.Stats;

namespace Kiss.UI.Dialogs
{
	public class KissesLimitForLeagueDialogView : AnimatedAppearDialogView<KissesLimitForLeagueDialog>
	{
		[SerializeField] Timer _timer;

		public override void OnShow()
		{
			// The league's expire value is read on the same clock as Time.unscaledTime, and the
			// difference in seconds becomes the timer's end time.
			_timer.endTime = DateUtils.ConvertToRemaringTime((ulong)(PlayerStatsReadOnly.readOnly.league.expire - Time.unscaledTime));
			base.OnShow();
		}
	}
}
