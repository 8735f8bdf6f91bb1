/*
 * Translator states of a chat message, numbered 0 to 2: unselected, selected, translated.
 */
namespace Kiss.UI
{
	public enum ChatTranslatorMessageState
	{
		unselected,
		selected,
		translated
	}
}
