/*
 * Marker interfaces, one for each of the nine notification kinds, each exposing only the
 * GameObject of its view. Any Unity component already has a public gameObject property, so a
 * component implements one without extra code.
 */
using UnityEngine;

namespace Kiss.InGameNotification
{
	public interface IKissNotificationView { GameObject gameObject { get; } }
	public interface IMessageNotificationView { GameObject gameObject { get; } }
	public interface IChatNotificationView { GameObject gameObject { get; } }
	public interface IGiftNotificationView { GameObject gameObject { get; } }
	public interface IRewardNotificationView { GameObject gameObject { get; } }
	public interface IAlbumStickerNotificationView { GameObject gameObject { get; } }
	public interface ITextNotificationView { GameObject gameObject { get; } }
	public interface IRoleNotificationView { GameObject gameObject { get; } }
	public interface IMentorNotificationView { GameObject gameObject { get; } }
}
