/*
 * Runs added tasks one after another inside its own coroutine. Each task gets a share of progress
 * equal to its weight divided by the sum of all weights; for example, weights 1 and 3 give shares
 * 0.25 and 0.75.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Mellemex.Utils
{
	public class TasksList : AsyncTask
	{
		private class TaskWithWeight
		{
			public float weight;
			public AsyncTask task;
		}

		private List<TaskWithWeight> _tasks = new List<TaskWithWeight>();

		public TasksList() : base()
		{

		}

		public void AddTask(AsyncTask task, float weight = 1f)
		{
			TaskWithWeight taskDef = new TaskWithWeight()
			{
				weight = weight,
				task = task
			};

			_tasks.Add(taskDef);
		}
		
		protected override IEnumerator Process(ProgressState state)
		{
			float allWeights = _tasks.Sum(x => x.weight);
			foreach(TaskWithWeight taskDef in _tasks)
			{
				// A failing task does not stop the loop. Its error flows up through the
				// sub-progress into this list's state, and later tasks still run.
				yield return taskDef.task.ProcessTask(state.SubProgress(taskDef.weight / allWeights));
			}

		}
	}
}
