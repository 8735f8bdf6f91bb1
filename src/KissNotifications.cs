/*
 * Schedules the game's local push notifications from the player's current stats and the game
 * config. CheckStartupNotificationsSchedule is the entry point: it always queues the newbie gift,
 * then runs the remaining checks only when offline notifications are enabled. Each check reads
 * PlayerStats.readOnly or GameConfig.instance, works out a delay in seconds until one hour before
 * or after a deadline, and picks gendered localized texts. It then hands the result to
 * PushNotifications.instance with a fixed id and a payload of "type" and "is_offline". In debug
 * builds every delay-based check uses 60 seconds, so the notification appears about a minute
 * later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kiss.Config;
using Kiss.Player;
using Kiss.ActionLeague;
using Kiss.Leagues;
using Kiss.Stats;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss
{
    /// <summary>
    /// Static helper with no instance state besides the offline switch; every check reads the
    /// shared singletons at the moment it is called.
    /// </summary>
    public static class KissNotifications
    {
        /// <summary>
        /// Gates every startup check except the newbie one; while false, only the newbie gift and
        /// checks called directly from elsewhere get scheduled.
        /// </summary>
        public static bool enableOfflineNotifications = false;

        /// <summary>
        /// Serves as the prefix for both scheduling and deleting, so a later call can remove any
        /// pending "almost got role" notification by this prefix alone.
        /// </summary>
        private const string almostReceiveRoleNotificationId = "almost_got_role_notification";

        /// <summary>
        /// Ordering matters only for the newbie check, which runs before the flag is read and so is
        /// scheduled even when offline notifications are off.
        /// </summary>
        public static void CheckStartupNotificationsSchedule()
        {
            CheckNewbieNotification();

            if (!enableOfflineNotifications)
            {
                return;
            }

            // The checks below are independent of one another; each one returns early on its own
            // missing data.
            CheckFreeNoviceCoinsNotification();
            CheckLeagueFinishNotification();
            CheckContestFinishNotification();
            CheckLeaguePrizesNotification();
            CheckContestPrizesNotification();
            CheckActionLeaguePrizesNotification();
            CheckWheelOfFortuneNotification();
            CheckActionLeagueAlmostReceivedRoleNotification();
            CheckActionLeagueMainFinishedNotification();
        }

        /// <summary>
        /// Reminds a player without an action league role how many actions remain to qualify, or
        /// removes that reminder once it no longer applies.
        /// </summary>
        public static void CheckActionLeagueAlmostReceivedRoleNotification()
        {
            var actionState = PlayerStats.readOnly.profile.actionState;

            // Without counters there is nothing to rank, so the method leaves any earlier reminder
            // untouched.
            if (actionState == null || actionState.currentActionCounters == null)
            {
                return;
            }

            // A player who already has a role, or has no counted actions, needs no reminder, so
            // any pending one is deleted by prefix.
            if (actionState.isIHaveRole || actionState.currentActionCounters.Count == 0)
            {
                PushNotifications.instance.UnScheduleAndDeleteNotificationByPrefix(almostReceiveRoleNotificationId);
                return;
            }

            // Keeps only the counters that share the highest count, then orders them by id, so the
            // smallest id wins. For example, counters {id 1: 3, id 2: 5, id 3: 5} keep ids 2 and
            // 3, and id 2 comes first. The role ThenBy keys only break ties between equal ids,
            // where false sorts before true.
            var list = actionState.currentActionCounters
                .GroupBy(x => x.count)
                .OrderByDescending(x => x.Key)
                .First()
                .OrderBy(x => x.id)
                .ThenBy(i => i.id == (int) ActionLeagueRoles.nah)
                .ThenBy(i => i.id == (int) ActionLeagueRoles.woman)
                .ThenBy(i => i.id == (int) ActionLeagueRoles.man)
                .ThenBy(i => i.id == (int) ActionLeagueRoles.both)
                .ToList();

            // The list cannot be empty here because the Count == 0 case returned above.
            var firstCounter = list.First();
            // The index is kept rather than just the action because the same position is used to
            // read the matching league from a parallel list.
            var actionId = GameConfig.instance.contestAction.actions.FindIndex(x => x.id == firstCounter.id);
            var action = actionId >= 0 ? GameConfig.instance.contestAction.actions[actionId] : null;

            // If no configured action matches the counter id, the method returns without deleting
            // an earlier reminder.
            if (action == null)
            {
                return;
            }

            // Actions still missing before the limit; for example, limit 10 and count 7 give 3.
            var amount = action.limit - firstCounter.count;

            // A count at or above the limit leaves nothing to remind about, so the else branch
            // deletes the reminder.
            if (amount > 0)
            {
                // Relies on leagues being indexed in step with actions; a shorter leagues list
                // would throw here.
                var league = GameConfig.instance.contestAction.leagues[actionId];
                var title = LocalizationData.instance.GetString("unity_actionleague_pushnotification_almost_received_role_title", "Kiss Kiss: You can still get into the action league");
                var body = LocalizationData.instance.GetString("unity_actionleague_pushnotification_almost_received_role", "There are only {amount} actions left to enter the league {leaguetitle}")
                    .Replace("{amount}", amount.ToString())
                    .Replace("{leaguetitle}", league.name);

                // Delay in seconds: one hour in release, one minute in debug builds.
                var time = Debug.isDebugBuild ? 60 : 3600;
                PushNotifications.instance.ScheduleNotificationWithPrefix(almostReceiveRoleNotificationId,
                    DateUtils.ToDataLate10IfNeaded(time),
                    title, body,
                    new Dictionary<string, string>()
                    {
                        {"type", almostReceiveRoleNotificationId},
                        {"is_offline", "true"}
                    });
            }
            else
            {
                PushNotifications.instance.UnScheduleAndDeleteNotificationByPrefix(almostReceiveRoleNotificationId);
            }
        }

        /// <summary>
        /// Queues a gift notification 18 hours after startup, but only for a new player.
        /// </summary>
        private static void CheckNewbieNotification()
        {
            if (PlayerStats.readOnly.isNewPlayer)
            {
                // 64800 seconds is 18 hours.
                var time = Debug.isDebugBuild ? 60 : 64800;
                var body = LocalizationData.instance.GetString("you_received_gift", "You received a gift!");
                
                PushNotifications.instance.ScheduleNotification("newbie",
                    DateUtils.ToDataLate10IfNeaded(time),
                    Application.productName, body,
                    new Dictionary<string, string>()
                    {
                        {"type", "newbie_gift"},
                        {"is_offline", "true"}
                    });

                Debug.Log("Newbie notification after " + time);
            }
        }

        /// <summary>
        /// For an active league, schedules a warning one hour before the league ends.
        /// </summary>
        private static void CheckLeagueFinishNotification()
        {
            if (PlayerStats.readOnly.league == null)
            {
                return;
            }

            if (PlayerStats.readOnly.league.status == LeagueStatus.active)
            {
                var prevTime = 3600;
                // expire is used directly as seconds remaining, not as a date; for example, expire
                // 7200 gives a 3600-second delay. In debug builds the delay is 60 seconds.
                var time = Debug.isDebugBuild ? 60 : ((int)PlayerStats.readOnly.league.expire) - prevTime;

                var profile = PlayerStats.readOnly.profile;
                // A missing profile falls back to the male text keys, here and in the other
                // gendered checks.
                var titleId = profile == null || profile.gender == Gender.Male ? "notification_league_tour_finishing_title_male" : "notification_league_tour_finishing_title_female";
                var title = LocalizationData.instance.GetString(titleId, "Kiss kiss league");

                var bodyId = profile == null || profile.gender == Gender.Male ? "notification_league_tour_finishing_male" : "notification_league_tour_finishing_female";
                var body = LocalizationData.instance.GetString(bodyId, "League finishing in one hour!");
                
                PushNotifications.instance.ScheduleNotification("league",
                    DateUtils.ToDataLate10IfNeaded(time),
                    body, title,
                    new Dictionary<string, string>()
                    {
                        {"type", "league_overtaken"},
                        {"is_offline", "true"}
                    });

                Debug.Log("League notification after " + time);
            }
        }

        /// <summary>
        /// For an active contest, schedules a warning one hour before the contest finishes.
        /// </summary>
        private static void CheckContestFinishNotification()
        {
            if (PlayerStats.readOnly.contestStats == null)
            {
                return;
            }

            if (PlayerStats.readOnly.contestStats.isActive)
            {
                var prevTime = 3600;
                var contestDate = DateUtils.ConvertToDateTime(PlayerStats.readOnly.contestStats.contest.finishTime);
                // Unlike the league, finishTime is converted to a date and measured against local
                // now. For example, a finish 5 hours away gives 18000 − 3600 = 14400 seconds.
                var time = Debug.isDebugBuild ? 60 : ((int)(contestDate - DateTime.Now).TotalSeconds) - prevTime;

                var profile = PlayerStats.readOnly.profile;
                var titleId = profile == null || profile.gender == Gender.Male ? "notification_contest_tour_finishing_title_male" : "notification_contest_tour_finishing_title_female";
                var title = LocalizationData.instance.GetString(titleId, "Kiss kiss contest");

                var bodyId = profile == null || profile.gender == Gender.Male ? "notification_contest_tour_finishing_male" : "notification_contest_tour_finishing_female";
                var body = LocalizationData.instance.GetString(bodyId, "Contest finishing in one hour!");
                
                PushNotifications.instance.ScheduleNotification("contest",
                    DateUtils.ToDataLate10IfNeaded(time),
                    body, title,
                    new Dictionary<string, string>()
                    {
                        {"type", "contest"},
                        {"is_offline", "true"}
                    });

                Debug.Log("Contest notification after " + time);
            }
        }

        /// <summary>
        /// Warns a player still in the qualifying stage (no role yet) an hour before
        /// timeoutOfActionLeague; it is not part of the startup sequence.
        /// </summary>
        public static void CheckActionLeaguePrepareFinishedNotification()
        {
            var player = PlayerStats.readOnly.profile;
            var actionState = player != null ? player.actionState : null;

            if (actionState == null)
            {
                return;
            }

            // This check and the main-finished check test isIHaveRole in opposite ways, so for a
            // given state at most one of them schedules.
            if (!PlayerStats.readOnly.profile.actionState.isIHaveRole)
            {
                var prevTime = 3600;
                var timeoutOfActionLeague = actionState.timeoutOfActionLeague;
                var contestDate = DateUtils.ConvertToDateTime(timeoutOfActionLeague);
                // Seconds from local now until the action league timeout; the following line
                // subtracts one hour.
                var seconds = (int)(contestDate - DateTime.Now).TotalSeconds;
                var time = Debug.isDebugBuild ? 60 : (seconds - prevTime);
                
                var title = LocalizationData.instance.GetString("unity_notification_action_league_prepare_finishing_title",
                    "Kiss Kiss: Selection for the Action League ends");
				var body = LocalizationData.instance.GetString("unity_notification_action_league_prepare_finishing",
                    "The qualifying stage of the action league will soon end!");
                PushNotifications.instance.ScheduleNotification("action_league_prepare",
                    DateUtils.ToDataLate10IfNeaded(time),
                    title, body,
                    new Dictionary<string, string>()
                    {
                        {"type", "action_league_prepare"},
                        {"is_offline", "true"}
                    });

                Debug.Log("Action League notification after " + time);
            }
        }

        /// <summary>
        /// For a player who holds a role, schedules a warning one hour before the same
        /// timeoutOfActionLeague the qualifying check uses.
        /// </summary>
        public static void CheckActionLeagueMainFinishedNotification()
        {
            var player = PlayerStats.readOnly.profile;
            var actionState = player != null ? player.actionState : null;

            if (actionState == null)
            {
                return;
            }

            if (PlayerStats.readOnly.profile.actionState.isIHaveRole)
            {
                var prevTime = 3600;
                var timeoutOfActionLeague = actionState.timeoutOfActionLeague;
                var contestDate = DateUtils.ConvertToDateTime(timeoutOfActionLeague);
                var seconds = (int) (contestDate - DateTime.Now).TotalSeconds;
                var time = Debug.isDebugBuild ? 60 : (seconds - prevTime);

                var profile = PlayerStats.readOnly.profile;
                var titleId = profile == null || profile.gender == Gender.Male ? "unity_notification_action_league_tour_finishing_title_male" : "unity_notification_action_league_tour_finishing_title_female";
                var title = LocalizationData.instance.GetString(titleId, "Kiss kiss Action League");

                var bodyId = profile == null || profile.gender == Gender.Male ? "unity_notification_action_league_tour_finishing_male" : "unity_notification_action_league_tour_finishing_female";
                var body = LocalizationData.instance.GetString(bodyId, "Action League finishing in one hour!");

                PushNotifications.instance.ScheduleNotification("action_league",
                    DateUtils.ToDataLate10IfNeaded(time),
                    title, body,
                    new Dictionary<string, string>()
                    {
                        {"type", "action_league"},
                        {"is_offline", "true"}
                    });

                Debug.Log("Action League notification after " + time);
            }
        }

        /// <summary>
        /// For an active league, schedules a prize reminder one hour after the league ends.
        /// </summary>
        private static void CheckLeaguePrizesNotification()
        {
            if (PlayerStats.readOnly.league == null)
            {
                return;
            }

            if (PlayerStats.readOnly.league.status == LeagueStatus.active)
            {
                var plusTime = 3600;
                // Adds an hour to expire, again read as seconds remaining; for example, expire
                // 7200 gives 10800.
                var time = Debug.isDebugBuild ? 60 : ((int) PlayerStats.readOnly.league.expire) + plusTime;

                var profile = PlayerStats.readOnly.profile;
                var titleId = profile == null || profile.gender == Gender.Male ? "notification_league_result_title_male" : "notification_league_result_title_female";
                var title = LocalizationData.instance.GetString(titleId, "Kiss kiss league");

                var bodyId = profile == null || profile.gender == Gender.Male ? "notification_league_result_male" : "notification_league_result_female";
                var body = LocalizationData.instance.GetString(bodyId, "Get your prizes!");
                
                PushNotifications.instance.ScheduleNotification("league_prizes",
                    DateUtils.ToDataLate10IfNeaded(time),
                    body, title,
                    new Dictionary<string, string>()
                    {
                        {"type", "league_prize"},
                        {"is_offline", "true"}
                    });

                Debug.Log("League prizes notification after " + time);
            }
        }

        /// <summary>
        /// For an active contest, schedules a prize reminder one hour after the contest finishes.
        /// </summary>
        private static void CheckContestPrizesNotification()
        {
            if (PlayerStats.readOnly.contestStats == null)
            {
                return;
            }

            if (PlayerStats.readOnly.contestStats.isActive)
            {
                var plusTime = 3600;
                var contestDate = DateUtils.ConvertToDateTime(PlayerStats.readOnly.contestStats.contest.finishTime);
                // Seconds until finishTime plus one hour; a finish 2 hours away gives 7200 + 3600
                // = 10800.
                var time = Debug.isDebugBuild ? 60 : ((int)(contestDate - DateTime.Now).TotalSeconds) + plusTime;

                var profile = PlayerStats.readOnly.profile;
                var titleId = profile == null || profile.gender == Gender.Male ? "notification_contest_result_title_male" : "notification_contest_result_title_female";
                var title = LocalizationData.instance.GetString(titleId, "Kiss kiss contest");

                var bodyId = profile == null || profile.gender == Gender.Male ? "notification_contest_result_male" : "notification_contest_result_female";
                var body = LocalizationData.instance.GetString(bodyId, "Get your prizes!");
                
                PushNotifications.instance.ScheduleNotification("contest_prizes",
                    DateUtils.ToDataLate10IfNeaded(time),
                    body, title,
                    new Dictionary<string, string>()
                    {
                        {"type", "contest_prize"},
                        {"is_offline", "true"}
                    });

                Debug.Log("Contest prizes notification after " + time);
            }
        }

        /// <summary>
        /// For a player who holds an action league role, schedules a prize reminder one hour after
        /// the league timeout.
        /// </summary>
        public static void CheckActionLeaguePrizesNotification()
        {
            var player = PlayerStats.readOnly.profile;
            var actionState = player != null ? player.actionState : null;

            if (actionState == null)
            {
                return;
            }

            if (PlayerStats.readOnly.profile.actionState.isIHaveRole)
            {
                var plusTime = 3600;
                var date = DateUtils.ConvertToDateTime(PlayerStats.readOnly.profile.actionState.timeoutOfActionLeague);
                // Seconds until the timeout plus one hour, using the same date the main-finished
                // warning subtracts an hour from.
                var time = Debug.isDebugBuild ? 60 : ((int)(date - DateTime.Now).TotalSeconds) + plusTime;

                var profile = PlayerStats.readOnly.profile;
                var titleId = profile == null || profile.gender == Gender.Male ? "unity_notification_action_league_result_title_male" : "unity_notification_action_league_result_title_female";
                var title = LocalizationData.instance.GetString(titleId, "Kiss Kiss Action League");

                var bodyId = profile == null || profile.gender == Gender.Male ? "unity_notification_action_league_result_male" : "unity_notification_action_league_result_female";
                var body = LocalizationData.instance.GetString(bodyId, "Get your prizes!");

                PushNotifications.instance.ScheduleNotification("action_league_prizes",
                    DateUtils.ToDataLate10IfNeaded(time),
                    title, body,
                    new Dictionary<string, string>()
                    {
                        {"type", "action_league_prizes"},
                        {"is_offline", "true"}
                    });

                Debug.Log("Action League prizes notification after " + time);
            }
        }

        /// <summary>
        /// Always schedules the free-spin reminder, with no null or activity check, for when the
        /// next free spin becomes available.
        /// </summary>
        private static void CheckWheelOfFortuneNotification()
        {
            // leftTimeForFreeSpin is converted to a date, and the delay is the whole seconds from
            // local now until it.
            var time = Debug.isDebugBuild
                ? 60
                : (int) (DateUtils.ConvertToDateTime(PlayerStats.readOnly.leftTimeForFreeSpin) - DateTime.Now).TotalSeconds;
            var titleId = "notification_free_spin_title";
            var title = LocalizationData.instance.GetString(titleId, "Kiss kiss wheel of fortune");

            var bodyId = "notification_free_spin";
            var body = LocalizationData.instance.GetString(bodyId, "Get free spin!");
            
                PushNotifications.instance.ScheduleNotification("free_wheel_spin",
                    DateUtils.ToDataLate10IfNeaded(time),
                    body, title,
                    new Dictionary<string, string>()
                    {
                        {"type", "wheel_fortune"},
                        {"is_offline", "true"}
                    });

                Debug.Log("Wheel of fortune free spin after " + time);
        }

        /// <summary>
        /// For an active coins sale, schedules a reminder one hour before finishTime; it is not
        /// part of the startup sequence.
        /// </summary>
        public static void CheckCoinsSaleNotification()
        {
            // Both the sales block and the coins sale must exist before isActive can be read.
            if (GameConfig.instance.sales == null || GameConfig.instance.sales.coinsSale == null)
            {
                return;
            }

            if (GameConfig.instance.sales.coinsSale.isActive)
            {
                var prevTime = 3600;
                // finishTime is already a DateTime here, so it is subtracted from local now
                // without conversion.
                var time = Debug.isDebugBuild
                    ? 60
                    : ((int) (GameConfig.instance.sales.coinsSale.finishTime - DateTime.Now).TotalSeconds) - prevTime;
                var titleId = "notification_coins_sale_title";
                var title = LocalizationData.instance.GetString(titleId, "Kiss kiss sale");

                var bodyId = "notification_coins_sale";
                // Fills in the discount; for example, percent 30 gives "Coins sale -30%".
                var body = LocalizationData.instance.GetString(bodyId, "Coins sale -{value}%")
                    .Replace("{value}", GameConfig.instance.sales.coinsSale.percent.ToString());
                
                // The payload carries only "is_offline", with no "type" entry unlike the other
                // checks.
                PushNotifications.instance.ScheduleNotification("coins_sale",
                    DateUtils.ToDataLate10IfNeaded(time),
                    body, title,
                    new Dictionary<string, string>()
                    {
                        {"is_offline", "true"}
                    });

                Debug.Log("Coins sale after " + time);
            }
        }

        /// <summary>
        /// Schedules the daily free-coins reminder at the configured push time, moved into the
        /// 10:00–22:00 window.
        /// </summary>
        private static void CheckFreeNoviceCoinsNotification()
        {
            // Does nothing unless the bonus is enabled and has a config to read pushTime from.
            if (!GameConfig.instance.freeNoviceBonusEnabled || GameConfig.instance.freeNoviceBonusConfig == null)
            {
                return;
            }

            var titleId = "unity_notification_free_novice_coins_title";
            var title = LocalizationData.instance.GetString(titleId, "Kiss kiss: Take free coins!");

            var bodyId = "unity_notification_free_novice_coins";
            var body = LocalizationData.instance.GetString(bodyId, "Go into the game and get a daily gift!");

            // Unlike the other checks, this one schedules at an absolute date rather than a delay,
            // and it does not pass through ToDataLate10IfNeaded.
            var pushTime = DateUtils.ConvertToDateTime(GameConfig.instance.freeNoviceBonusConfig.pushTime);
            var correctTime = pushTime;

            // The three branches cover hours 0 to 23, so every push time is handled; times within
            // 10:00–21:59 stay as they are.
            if (pushTime.Hour >= 10 && pushTime.Hour < 22)
            {
                correctTime = pushTime;
            }
            else if (pushTime.Hour < 10)
            {
                // Moves early times forward to the 10 o'clock hour and keeps the minutes; for
                // example, 03:45 becomes 10:45 and 07:30 becomes 10:30.
                correctTime = pushTime.AddHours(10 - pushTime.Hour);
            }
            else if (pushTime.Hour >= 22)
            {
                // Moves late times to the next morning; for example, 22:00 becomes 10:00 and 23:15
                // becomes 11:15 the following day.
                correctTime = pushTime.AddHours(12);
            }

            PushNotifications.instance.ScheduleNotification("free_novice_coins",
                correctTime,
                body, title,
                new Dictionary<string, string>()
                {
                    {"type", "free_novice_coins"},
                    {"is_offline", "true"}
                });

            Debug.Log("Free novice coins notification in " + correctTime);
        }
    }
}
