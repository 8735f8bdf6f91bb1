/*
 * Adds a typed result to ProgressState. Setting it also sets the parent's result when the parent
 * is a ProgressWithResultState of the same type, so values flow up a typed chain but stop at a
 * plain ProgressState.
 */
using UnityEngine;

namespace Mellemex.Utils
{
	public class ProgressWithResultState<T> : ProgressState
	{
		public T result
		{
			get { return _result; }
			set
			{
				ProgressWithResultState<T> parentWithResult = parentProgressState as ProgressWithResultState<T>;
				if (parentWithResult != null)
				{
					parentWithResult.result = value;
				}
				_result = value;
			}
		}

		private T _result;

		public ProgressWithResultState() : base()
		{

		}

		public ProgressWithResultState(ProgressState parentState, bool separateError = false, float subProgressValue = 1) : base(parentState, separateError, subProgressValue)
		{

		}
	}
}
