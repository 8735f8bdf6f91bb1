/*
 * Gathers references to the game's controllers, services, UI, room state and configuration in one
 * plain class, so other code can reach them through a single object. It has no constructor or
 * methods and sets none of its fields. Each reference stays null until something outside this
 * class assigns it, and this class enforces no order of assignment.
 */
using Kiss.ActionItems;
using Kiss.ActionLeague;
using Kiss.Advertisement;
using Kiss.Basic;
using Kiss.Config;
using Kiss.IAP;
using Kiss.InGameNotification;
using Kiss.Network;
using Kiss.Player;
using Kiss.Room;
using Kiss.Sales;
using Kiss.Stats;
using Kiss.UI;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss
{
	public class Game
	{
		public GameInitializer gameInitializer;
		public BackendConnection backendConnection;
		public PlayerStats playerStats;
		public GameConfig gameConfig;
		
		public GiftsController giftsController;
		public ClansController clans;
		public MagicBoxesController magicBoxesController;
		public SalesSliderController salesSliderController;
		public SalesController salesController;
		public NiceOffersController niceOffersController;
		public OffersController offersController;
		public OfflineRoomController offlineRoomController;
		public KissUI kissDialogs;
		public LoadingScreen loadingScreen;
		public ActionLeagueController actionLeagueController;
		public InGameNotificationController inGameNotificationController;
		public ActionItemsController actionItemsController;
		public KingOfTheRoomController kingOfTheRoomController;
		public DailyTaskController dailyTaskController;
		
		public UIManager uiManager;
		public RoomState roomState;
		/// <summary>
		/// Typed by an interface, so any implementation of IRoomController can be stored here.
		/// </summary>
		public IRoomController roomController;
		public TutorialRoomController tutorialRoomController;
		
		public AlbumsController albumsController;
		public TranslatorController translatorController;
		public MessagesController messagesController;
		
		public MobilePayments mobilePayments;
		public PushNotifications pushNotifications;
		public UnityDeeplinks unityDeeplinks;
		public Advertising advertising;
	}
}
