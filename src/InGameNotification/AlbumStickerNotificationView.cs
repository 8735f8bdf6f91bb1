/*
 * Shows a slide-in notice that the player got a sticker, driven by a shared command invoker. Init
 * prepares the base panel, subscribes OnUpdated to the invoker's onUpdated event and makes the
 * album button execute a sticker command through that invoker. When onUpdated reports a show
 * command, the sticker image and text are filled and the panel slides in; a hide command or the
 * album command slides it out. The close button sends a close command through the same invoker, so
 * Init must run before any click or OnDestroy.
 */
using Kiss.UI;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.InGameNotification
{
	public class AlbumStickerNotificationView : BaseNotificationView, IAlbumStickerNotificationView
	{
		[SerializeField] RemoteRawImage _stickerImage;
		[SerializeField] Text _description;
		[SerializeField] Button _albumsButton;

		GameObject IAlbumStickerNotificationView.gameObject { get { return gameObject; } }

		INotificationCommandsInvoker<INotificationModelAlbumSticker, INotificationCommand<INotificationModelAlbumSticker>> _comandsInvoker;

		/// <summary>
		/// Both commands are built once per view and the same instances go to the invoker on every
		/// click.
		/// </summary>
		readonly INotificationCommandAlbumSticker<INotificationModelAlbumSticker> _albumStickerCommand = new NotificationCommandAlbumSticker();
		readonly INotificationCommandClose<INotificationModelAlbumSticker> _closedCommand = new NotificationCommandClose<INotificationModelAlbumSticker>();

		public void Init(INotificationCommandsInvoker<INotificationModelAlbumSticker, INotificationCommand<INotificationModelAlbumSticker>> comandsInvoker, ISharedNotificationSettings sharedSettings)
		{
			base.Init(sharedSettings);

			_comandsInvoker = comandsInvoker;
			_comandsInvoker.onUpdated += OnUpdated;

			// Clearing first keeps a repeated Init from stacking handlers; base.Init clears only
			// the close button and drag events.
			_albumsButton.onClick.RemoveAllListeners();
			_albumsButton.onClick.AddListener(() => _comandsInvoker.Execute(_albumStickerCommand));
		}

		void OnUpdated(INotificationCommand<INotificationModelAlbumSticker> command, INotificationModelAlbumSticker model)
		{
			// The album-button command is also treated as a hide, so after onUpdated reports it
			// the panel slides away; other command types are ignored.
			if (command is INotificationCommandAlbumStickerShow<INotificationModelAlbumSticker>) Show(model);
			else if (command is INotificationCommandAlbumStickerHide<INotificationModelAlbumSticker> ||
				command is INotificationCommandAlbumSticker<INotificationModelAlbumSticker>) Hide();
		}

		void OnDestroy()
		{
			// The invoker keeps a delegate to this view, so it is removed here to stop calls into
			// a destroyed object.
			_comandsInvoker.onUpdated -= OnUpdated;
		}

		void Show(INotificationModelAlbumSticker model)
		{
			_stickerImage.Load(model.stickerIconUrl);
			// The template's {name} is replaced by the sticker name; for a name of "Star" the
			// default text becomes "You got a sticker Star".
			_description.text = LocalizationData.instance.GetString("you_got_sticker_first_time", "You got a sticker {name}")
				.Replace("{name}", model.stickerName);

			base.Show();
			// A statistics event is sent on every show, not only the first one.
			Statistic.Send(Kiss.Statistics.LogKeys.albumsFirstStickerPopupShown);
		}

		protected override void OnClickCloseButton()
		{
			base.OnClickCloseButton();

			// Runs after the base call has disabled input on the panel.
			_comandsInvoker.Execute(_closedCommand);
		}
	}
}
