/*
 * Holds the nine in-game notification views and connects each to its own command invoker. Awake
 * switches every view on, and Init then calls each view's Init with its invoker and one shared
 * settings object. Each view's Init goes through BaseNotificationView.Init, which switches the
 * view off again and parks it above its anchor. When Init runs after Awake, every panel ends up
 * inactive and hidden until its invoker reports a show command. The sticker place and verbose flag
 * are only exposed through properties; this class does not read them itself.
 */
using Kiss.Utils;
using UnityEngine;

namespace Kiss.InGameNotification
{
	public class InGameNotificationControllerView : ValidateMonoBehaviour, IInGameNotificationControllerView
	{
		[Header("Options")]
		[SerializeField] bool _VerboseLogging;

		[Header("Controls")]
		[SerializeField] RectTransform _stickerPlace;

		[Header("Prefabs")]
		[SerializeField] KissNotificationView _kissNotificationView;
		[SerializeField] MessageNotificationView _messageNotificationView;
		[SerializeField] ChatNotificationView _chatNotificationView;
		[SerializeField] GiftNotificationView _giftNotificationView;
		[SerializeField] RewardNotificationView _rewardNotificationView;
		[SerializeField] AlbumStickerNotificationView _albumStickerNotificationView;
		[SerializeField] TextNotificationView _textNotificationView;
		[SerializeField] RoleNotificationView _roleNotificationView;
		[SerializeField] MentorNotificationView _mentorNotificationView;

		public RectTransform stickerPlace { get { return _stickerPlace; } }
		public bool isVerboseLoggingEnabled { get { return _VerboseLogging; } }

		void Awake()
		{
			// Activation here is undone per view by BaseNotificationView.Init, which deactivates
			// the object.
			_kissNotificationView.gameObject.SetActive(true);
			_messageNotificationView.gameObject.SetActive(true);
			_chatNotificationView.gameObject.SetActive(true);
			_giftNotificationView.gameObject.SetActive(true);
			_rewardNotificationView.gameObject.SetActive(true);
			_albumStickerNotificationView.gameObject.SetActive(true);
			_textNotificationView.gameObject.SetActive(true);
			_roleNotificationView.gameObject.SetActive(true);
			_mentorNotificationView.gameObject.SetActive(true);
		}

		/// <summary>
		/// Each invoker is typed by its model, so the compiler keeps every view paired with the
		/// matching invoker.
		/// </summary>
		public void Init(
			  ISharedNotificationSettings sharedNotificationSettings
			, INotificationCommandsInvoker<INotificationModelKiss, INotificationCommand<INotificationModelKiss>> kissNotificationComandsInvoker
			, INotificationCommandsInvoker<INotificationModelMessage, INotificationCommand<INotificationModelMessage>> messageNotificationComandsInvoker
			, INotificationCommandsInvoker<INotificationModelChat, INotificationCommand<INotificationModelChat>> chatNotificationComandsInvoker
			, INotificationCommandsInvoker<INotificationModelGift, INotificationCommand<INotificationModelGift>> giftNotificationComandsInvoker
			, INotificationCommandsInvoker<INotificationModelReward, INotificationCommand<INotificationModelReward>> rewardNotificationComandsInvoker
			, INotificationCommandsInvoker<INotificationModelAlbumSticker, INotificationCommand<INotificationModelAlbumSticker>> albumStickerNotificationComandsInvoker
			, INotificationCommandsInvoker<INotificationModelText, INotificationCommand<INotificationModelText>> textNotificationComandsInvoker
			, INotificationCommandsInvoker<INotificationModelRole, INotificationCommand<INotificationModelRole>> roleNotificationComandsInvoker
			, INotificationCommandsInvoker<INotificationModelMentor, INotificationCommand<INotificationModelMentor>> mentorNotificationComandsInvoker
		)
		{
			// All views get the same settings object, so move time and swipe limits are shared.
			// Each view also subscribes to its invoker here.
			_kissNotificationView.Init(kissNotificationComandsInvoker, sharedNotificationSettings);
			_messageNotificationView.Init(messageNotificationComandsInvoker, sharedNotificationSettings);
			_chatNotificationView.Init(chatNotificationComandsInvoker, sharedNotificationSettings);
			_giftNotificationView.Init(giftNotificationComandsInvoker, sharedNotificationSettings);
			_rewardNotificationView.Init(rewardNotificationComandsInvoker, sharedNotificationSettings);
			_albumStickerNotificationView.Init(albumStickerNotificationComandsInvoker, sharedNotificationSettings);
			_textNotificationView.Init(textNotificationComandsInvoker, sharedNotificationSettings);
			_roleNotificationView.Init(roleNotificationComandsInvoker, sharedNotificationSettings);
			_mentorNotificationView.Init(mentorNotificationComandsInvoker, sharedNotificationSettings);
		}
	}
}
