/*
 * Tracks a task's progress in the range 0 to 1 and its error text, optionally chained to a parent
 * state. Setting progress adds the change, scaled by the sub-progress share, to the parent, so
 * children whose shares sum to 1 drive the parent from 0 to 1. Errors are appended to the parent
 * unless the child was created as separate. A state counts as failed whenever its error is
 * non-empty, and as canceled when the error is exactly canceled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Mellemex.Utils
{
	public class ProgressState
	{
		public ProgressState parentProgressState { get; private set; }
		public float progress
		{
			get
			{
				return Mathf.Clamp01(_progress);
			}
			private set
			{
				// Delta is taken before clamping. Example: with share 0.25, moving this state from
				// 0.4 to 1 adds 0.15 to the parent, and that addition can propagate further up the
				// chain.
				float delta = value - _progress;
				_progress = Mathf.Clamp01(value);
				if (parentProgressState != null)
				{
					parentProgressState.progress += delta * _subProgressValue;
				}
			}
		}
		public string error
		{
			get { return _error; }
			set
			{
				if (parentProgressState != null && !_separateError)
				{
					// Appended, not replaced: two failing children with errors a and b leave the
					// parent with ab.
					parentProgressState.error += value;
				}
				_error = value;
			}
		}
		public bool isFailed
		{
			get { return !string.IsNullOrEmpty(_error); }
		}
		public bool isSuccess
		{
			get { return string.IsNullOrEmpty(_error); }
		}
		public bool isCanceled
		{
			get
			{
				return error == "canceled";
			}
		}

		protected float _progress;
		protected float _subProgressValue = 1f;
		protected bool _separateError = true;
		/// <summary>
		/// Starting empty means a new state counts as successful.
		/// </summary>
		protected string _error = string.Empty;

		public ProgressState()
		{

		}

		public ProgressState(ProgressState parentState, bool separateError = false, float subProgressValue = 1f)
		{
			SetParent(parentState, separateError, subProgressValue);
		}

		public void SetParent(ProgressState parentState, bool separateError = false, float subProgressValue = 1f)
		{
			parentProgressState = parentState;
			_subProgressValue = subProgressValue;
			_separateError = separateError;
		}

		public ProgressState SubProgress(float subProgressValue)
		{
			return new ProgressState(this, false, subProgressValue);
		}

		public ProgressState SeparateSubProgress(float subProgressValue)
		{
			return new ProgressState(this, true, subProgressValue);
		}

		public ProgressWithResultState<T> SubProgressWithResult<T>(float subProgressValue = 1f)
		{
			return new ProgressWithResultState<T>(this, false, subProgressValue);
		}

		public ProgressWithResultState<T> SeparateSubProgressWithResult<T>(float subProgressValue = 1f)
		{
			return new ProgressWithResultState<T>(this, true, subProgressValue);
		}

		public void IncreaseProgress(float value)
		{
			if (value < 0f)
			{
				return;
			}
			// The increase is capped at what remains below 1, and negative values are ignored, so
			// progress can only grow this way.
			progress = progress + Mathf.Min(value, 1f - _progress);
		}

		public void Complete()
		{
			// Calling this again on a completed state adds nothing to the parent because the delta
			// is 0.
			progress = 1f;
		}

		public void OnFailed(string error)
		{
			this.error = error;
		}

		public void OnCancelled()
		{
			error = "canceled";
		}

		public IEnumerator SafeContinue(IEnumerator enumerator)
		{
			// CoroutinesHost.SafeYield receives OnExceptionCatched as its handler. An exception
			// passed to that handler becomes an error starting with Exception:, which marks this
			// state failed.
			yield return CoroutinesHost.SafeYield(enumerator, OnExceptionCatched);
		}

		protected virtual void OnExceptionCatched(Exception exc)
		{
			OnFailed("Exception: " + exc);
		}
	}
}
