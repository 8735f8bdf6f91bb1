/*
 * Owns the per-sale controllers and ties sales to the backend ping cycle. SetupDependencies must
 * run first. It makes each ping carry GetSalesStatus flags, which are 1 for each sale the client
 * lacks, and applies ping responses through PingDataReceived. For each sale present in a response,
 * PingDataReceived updates the config, re-initializes the matching controller and shows its
 * dialog. New magic box packs raise onActivatedNewSales after everything else, and a stickers sale
 * raises onActivatedX2Stickers. Initialize and Reset fan out to all four controllers.
 */
using Kiss.Config;
using Kiss.Config.Sales;
using Kiss.Network.Events;
using Kiss.UI;
using Kiss.UI.Dialogs;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using System;

namespace Kiss.Sales
{
	public class SalesController : SingletonMonoBehaviour<SalesController>
	{
		public SaleLeagueX2Controller x2League;
		public SaleContestX2Controller x2Contest;
		public SaleClanLeagueX2Controller x2ClanLeague;
		public MagicKissSaleController magicKiss;

		public Action onActivatedNewSales;
		public Action onActivatedX2Stickers;

		private Game _game;

		public void SetupDependencies(Game game)
		{
			_game = game;
			// getPingData is a callback the connection reads to fill outgoing pings;
			// onPingDataReceived delivers their responses.
			_game.backendConnection.getPingData += GetSalesStatus;
			_game.backendConnection.onPingDataReceived += PingDataReceived;
		}

		public void Initialize()
		{
			x2League.Initialize();
			x2ClanLeague.Initialize();
			x2Contest.Initialize();
			magicKiss.Initialize();
		}

		public void Reset()
		{
			magicKiss.Reset();
			x2League.Reset();
			x2ClanLeague.Reset();
			x2Contest.Reset();
		}

		private SalesStatus GetSalesStatus()
		{
			SalesStatus salesStatus = new SalesStatus();
			// The ternary binds loosest: (available || diff <= 0) ? 0 : 1. The ulong difference
			// wraps and the long cast makes it negative. For example, time 1000 with stored 1200
			// gives -200, so the flag is 0. Stored 800 gives 200, so the flag is 1 if no boxes are
			// available. With nothing stored, the default "0" is used.
			salesStatus.magicbox = _game.magicBoxesController.isBoxesAvailable ||
			                       (long)(ServerTime.time - ulong.Parse(PlayerPrefs.GetString(PlayerPrefsKeys.magicBoxEnableTime, "0"))) <= 0 ? 0 : 1;
			// 0 while a stickers sale config exists and is active, otherwise 1.
			salesStatus.x2Stickers = _game.gameConfig.sales.stickers != null && _game.gameConfig.sales.stickers.isActive ? 0 : 1;
			// A zero finish time means no league sale is recorded, which reports 1; the clan and
			// contest flags below follow the same rule.
			salesStatus.x2League = _game.gameConfig.sales.leagueX2FinishTime == 0 ? 1 : 0;
			salesStatus.x2ClanLeague = _game.gameConfig.sales.clanLeagueX2FinishTime == 0 ? 1 : 0;
			salesStatus.x2Contest = _game.gameConfig.sales.contestX2FinishTime == 0 ? 1 : 0;

			return salesStatus;
		}

		private void PingDataReceived(Ping pingData)
		{
			bool hasNewSales = false;
			// Missing ping data, response or sales section applies nothing and raises no events.
			if (pingData == null || 
				pingData.response == null ||
				pingData.response.salesInfo == null)
			{
				return;
			}
			
			if (pingData.response.salesInfo.magicBoxPacks != null && pingData.response.salesInfo.magicBoxPacks.Count > 0)
			{
				SingletonMonoBehaviour<GameConfig>.instance.magicBoxesConfig.ResetPacks(pingData.response.salesInfo.magicBoxPacks);
				hasNewSales = true;
			}

			if (pingData.response.salesInfo.enableMagicBox > 0)
			{
				// Stored as a string and parsed back with ulong.Parse in GetSalesStatus.
				PlayerPrefs.SetString(PlayerPrefsKeys.magicBoxEnableTime, pingData.response.salesInfo.enableMagicBox.ToString());
			}
			
			if (pingData.response.salesInfo.stickersSale != null)
			{
				SingletonMonoBehaviour<GameConfig>.instance.sales.UpdateStickersSaleConfig(pingData.response.salesInfo.stickersSale);
				// The stickers dialog opens on every response that carries a stickers sale.
				SingletonMonoBehaviour<UIManager>.instance.ShowDialog<X2StickersDialog>();

				if (onActivatedX2Stickers != null) onActivatedX2Stickers();
			}

			if (pingData.response.salesInfo.x2LeagueRemainTime > 0)
			{
				// Remaining seconds become an absolute unix finish time: a time now of 1,000,000
				// plus 3600 stores 1,003,600. x2League.Initialize then reads it from the config.
				SingletonMonoBehaviour<GameConfig>.instance.sales.UpdateLeagueX2FinishTime(
					(int) DateUtils.TimeNowUnixTimestamp() + pingData.response.salesInfo.x2LeagueRemainTime);

				x2League.Initialize();
				SingletonMonoBehaviour<UIManager>.instance.ShowDialog<SalesX2Dialog>();
			}

			if (pingData.response.salesInfo.x2ClanLeagueRemainTime > 0)
			{
				SingletonMonoBehaviour<GameConfig>.instance.sales.UpdateClanLeagueX2FinishTime(
					(int) DateUtils.TimeNowUnixTimestamp() + pingData.response.salesInfo.x2ClanLeagueRemainTime);

				x2ClanLeague.Initialize();
				SingletonMonoBehaviour<UIManager>.instance.ShowDialog<X2ClanDialog>();
			}

			if (pingData.response.salesInfo.x2ContestRemainTime > 0)
			{
				SingletonMonoBehaviour<GameConfig>.instance.sales.UpdateContestX2FinishTime(
					(int) DateUtils.TimeNowUnixTimestamp() + pingData.response.salesInfo.x2ContestRemainTime);

				x2Contest.Initialize();
				SingletonMonoBehaviour<UIManager>.instance.ShowDialog<X2ContestDialog>();
			}
			
			if(hasNewSales && onActivatedNewSales != null) onActivatedNewSales();
		}
	}
}
