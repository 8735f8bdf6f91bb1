/*
 * Base class for coroutine-driven tasks. A subclass supplies Process, and Start runs it on
 * CoroutinesHost through ProcessTask. OnProcessed then marks the shared ProgressState complete and
 * fires onFailed or onCompleted, depending on whether an error was recorded. State moves from
 * Waiting to Processing, then to Processed or Failed, and failure means only that the progress
 * state holds a non-empty error. Tasks nest by linking their progress states, either with
 * SetParentTask before starting or by yielding ProcessTask(parent) inside another coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Mellemex.Utils
{
	public abstract class AsyncTask
	{
		public enum State
		{
			Waiting,
			Processing,
			Processed,
			Failed
		}

		public event Action onCompleted;
		public event Action<string> onFailed;

		public State state { get; protected set; }
		public string error
		{
			get { return _progressState.error; }
		}

		public float progress
		{
			get { return _progressState.progress; }
		}

		protected ProgressState _progressState;
		protected Coroutine _coroutine;

		protected abstract IEnumerator Process(ProgressState state);

		public AsyncTask()
		{
			_progressState = new ProgressState();
		}

		public Coroutine Start()
		{
			_coroutine = CoroutinesHost.StartCoroutine(ProcessTask());
			return _coroutine;
		}

		public Coroutine Start(Action onCompleted, Action<string> onFailed = null)
		{
			// Assigning replaces every handler already subscribed, including ones a container such
			// as ParallelTasks added with +=.
			this.onCompleted = onCompleted;
			this.onFailed = onFailed;
			return Start();
		}

		public void Break()
		{
			if (_coroutine != null)
			{
				CoroutinesHost.StopCoroutine(_coroutine);
			}
			_coroutine = null;
			// Break records the error Broken and runs the normal completion path, so state becomes
			// Failed and onFailed fires.
			_progressState.OnFailed("Broken");
			OnProcessed();
		}

		public void SetParentTask(AsyncTask parent, float subProgress = 1f)
		{
			_progressState.SetParent(parent._progressState, false, subProgress);
		}

		public IEnumerator ProcessTask()
		{
			state = State.Processing;
			// Yielding the nested enumerator makes Unity run Process to its end before OnProcessed
			// is reached.
			yield return Process(_progressState);
			OnProcessed();
		}

		public IEnumerator ProcessTask(ProgressState parentProgress)
		{
			_progressState.SetParent(parentProgress, false, 1f);
			state = State.Processing;
			yield return Process(_progressState);
			OnProcessed();
		}

		protected virtual void OnProcessed()
		{
			// Complete runs first, so progress reaches 1 and pushes its remaining share to any
			// parent even when the task failed.
			_progressState.Complete();
			if (_progressState.isFailed)
			{
				state = State.Failed;
				if (onFailed != null)
				{
					onFailed(_progressState.error);
				}
			}
			else
			{
				state = State.Processed;
				if (onCompleted != null)
				{
					onCompleted();
				}
			}
		}
}
}
