/*
 * Which notification processor is current; None is the zero default.
 */
namespace Kiss.InGameNotification
{
	public enum CurrentProcessorType
	{
		None,
		Kiss,
		Message,
		Chat,
		Gift,
		Reward,
		AlbumSticker,
		Text,
		Role,
		Action
	}
}
