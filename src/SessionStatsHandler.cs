/*
 * Measures session length and a per-day session count in PlayerPrefs and reports them as a
 * statistic. NewSessionBegin flushes a finished earlier session, stamps the start and increments
 * the count. A pause stamps the finish, and a resume adds the time before the pause to an
 * accumulator and restamps the start. OnDestroy stamps the finish and sends. For example, start
 * 100, pause 160, resume 500 and destroy 530 give 60 + 30 = 90 seconds, leaving out the paused
 * time.
 */
using Kiss.Statistics;
using Kiss.Utils;

using Mellemex.Utils;

using UnityEngine;

public class SessionStatsHandler : MonoBehaviour
{
	private bool _isLogging;
	private bool _isNewPlayer;

	public void NewSessionBegin()
	{
		// The earlier session must be sent before StartLog overwrites its start stamp.
		CheckLastLog();
		StartLog();
		IncreaseSessionCount();
		_isLogging = true;
		// Read after CheckLastLog, so a flushed earlier session uses the previous value: false on
		// the first call, giving "auth".
		_isNewPlayer = ReadOnlySingletonMonoBehaviour<Kiss.Stats.PlayerStats, Kiss.Stats.PlayerStatsReadOnly>.readOnly.isNewPlayer;
	}

	private void OnDestroy()
	{
		FinishLog();
		SendStats();
	}

	private void OnApplicationPause(bool pause)
	{
		// Pause events before a session begins are ignored.
		if (!_isLogging)
		{
			return;
		}
		if (pause)
		{
			FinishLog();
		}
		else
		{
			CheckPrePauseLength();
		}
	}

	private void StartLog()
	{
		PlayerPrefs.SetString(Kiss.PlayerPrefsKeys.sessionLogStart, DateUtils.TimeNowUnixTimestamp().ToString());
	}

	private void FinishLog()
	{
		PlayerPrefs.SetString(Kiss.PlayerPrefsKeys.sessionLogFinish, DateUtils.TimeNowUnixTimestamp().ToString());
	}

	private void CheckPrePauseLength()
	{
		PlayerPrefs.SetInt(Kiss.PlayerPrefsKeys.sessionLogPause, (int)GetLength() + PlayerPrefs.GetInt(Kiss.PlayerPrefsKeys.sessionLogPause, 0));
		StartLog();
	}

	private void IncreaseSessionCount()
	{
		System.DateTime dt = Kiss.Utils.DateUtils.ConvertToDateTime(Kiss.ServerTime.time);
		// The count restarts when the day of year of server time changes. Only the day of year is
		// compared, so the same day in another year keeps the count.
		if (dt.DayOfYear != PlayerPrefs.GetInt(Kiss.PlayerPrefsKeys.sessionLogDay, 0))
		{
			PlayerPrefs.DeleteKey(Kiss.PlayerPrefsKeys.sessionLogCount);
			PlayerPrefs.SetInt(Kiss.PlayerPrefsKeys.sessionLogDay, dt.DayOfYear);
		}
		int count = PlayerPrefs.GetInt(Kiss.PlayerPrefsKeys.sessionLogCount, 0);
		count++;
		PlayerPrefs.SetInt(Kiss.PlayerPrefsKeys.sessionLogCount, count);
	}

	private void CheckLastLog()
	{
		if (PlayerPrefs.HasKey(Kiss.PlayerPrefsKeys.sessionLogStart) && PlayerPrefs.HasKey(Kiss.PlayerPrefsKeys.sessionLogFinish))
		{
			SendStats();
		}
	}

	private long GetLength()
	{
		long start = PlayerPrefs.HasKey(Kiss.PlayerPrefsKeys.sessionLogStart) ? long.Parse(PlayerPrefs.GetString(Kiss.PlayerPrefsKeys.sessionLogStart)) : 0L;
		long finish = PlayerPrefs.HasKey(Kiss.PlayerPrefsKeys.sessionLogFinish) ? long.Parse(PlayerPrefs.GetString(Kiss.PlayerPrefsKeys.sessionLogFinish)) : 0L;
		// A missing stamp counts as 0.
		return finish - start;
	}

	private void SendStats()
	{
		long length = GetLength() + PlayerPrefs.GetInt(Kiss.PlayerPrefsKeys.sessionLogPause, 0);
		int count = PlayerPrefs.GetInt(Kiss.PlayerPrefsKeys.sessionLogCount, 0);
		string type = _isNewPlayer ? "install" : "auth";
		Kiss.Statistic.Send(LogKeys.sessionLog, length.ToString(), count.ToString(), type);
		// Clearing the stamps stops CheckLastLog from sending the same session again. The daily
		// count is kept.
		PlayerPrefs.DeleteKey(Kiss.PlayerPrefsKeys.sessionLogStart);
		PlayerPrefs.DeleteKey(Kiss.PlayerPrefsKeys.sessionLogFinish);
		PlayerPrefs.DeleteKey(Kiss.PlayerPrefsKeys.sessionLogPause);
	}
}
