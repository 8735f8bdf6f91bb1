/*
 * Extends AsyncTask with a typed result held in a ProgressWithResultState<T>, which replaces the
 * plain state the base constructor created. The untyped Process forwards to the typed overload.
 * After the base completion callbacks, onCompletedResult receives the result if no error was
 * recorded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Mellemex.Utils
{
	public abstract class AsyncTaskWithResult<T> : AsyncTask
	{
		public T result
		{
			get { return (_progressState as ProgressWithResultState<T>).result; }
		}
		public event Action<T> onCompletedResult;
		
		protected abstract IEnumerator Process(ProgressWithResultState<T> state);

		public AsyncTaskWithResult() : base()
		{
			_progressState = new ProgressWithResultState<T>();
		}

		public Coroutine Start(Action<T> onCompleted, Action<string> onFailed = null)
		{
			this.onCompletedResult = onCompleted;
			// Passing null clears onCompleted, so only the typed callback and onFailed remain
			// attached.
			return base.Start((Action)null, onFailed);
		}

		protected override void OnProcessed()
		{
			base.OnProcessed();
			if (!_progressState.isFailed)
			{
				if (onCompletedResult != null)
				{
					onCompletedResult(result);
				}
			}
		}

		protected override IEnumerator Process(ProgressState state)
		{
			return Process(state as ProgressWithResultState<T>);
		}
	}
}
