/*
 * Runs several AsyncTasks at once and finishes when all of them have completed or failed. Each
 * child is linked to this task's progress with an equal share and non-separate errors, so a
 * child's error is appended to this task's error and makes it fail too.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Mellemex.Utils
{
	public class ParallelTasks : AsyncTask
	{
		private List<AsyncTask> _tasks = new List<AsyncTask>();
		private List<WaitCallback> _callbacks = new List<WaitCallback>();

		public ParallelTasks(List<AsyncTask> tasks) : base()
		{
			_tasks = tasks;
			for(int i = 0; i < tasks.Count; ++i)
			{
				_tasks[i].SetParentTask(this, 1f / (float)tasks.Count);
				WaitCallback waitCallback = new WaitCallback();
				_callbacks.Add(waitCallback);
				// Each child's WaitCallback is released on success or failure. Process waits on
				// them in list order, which ends only once all are released. Example: with four
				// children, each completion adds 0.25 to progress.
				_tasks[i].onCompleted += () => { waitCallback.Continue(); };
				_tasks[i].onFailed += (string err) => { waitCallback.Continue(); };
			}
		}

		protected override IEnumerator Process(ProgressState state)
		{
			foreach(AsyncTask task in _tasks)
			{
				task.Start();
			}
			foreach(WaitCallback callback in _callbacks)
			{
				yield return callback;
			}
		}
	}
}
