/*
 * Keeps an undo callback. The + operators build a new instance whose delegate runs the left side's
 * callback, then the right side's; a null operand adds nothing.
 */
using System;

namespace Kiss.Utils
{
	public class RevertAction
	{
		public Action revert;

		public RevertAction()
		{
		}

		public RevertAction(Action revert)
		{
			this.revert = revert;
		}

		public void ApplyRevert()
		{
			// The field is cleared before the call, so a second ApplyRevert does nothing, even one
			// made from inside the callback.
			Action action = revert;
			revert = null;
			if (action != null)
			{
				action();
			}
		}

		public static RevertAction operator +(RevertAction first, RevertAction second)
		{
			return new RevertAction((first != null ? first.revert : null) + (second != null ? second.revert : null));
		}

		public static RevertAction operator +(RevertAction first, Action second)
		{
			return new RevertAction((first != null ? first.revert : null) + second);
		}
	}
}
