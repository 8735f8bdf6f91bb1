/*
 * Checks the async task combinators on the engine's coroutine loop. TasksList runs its tasks one
 * after another. ParallelTasks fails as a whole when one child fails. Wait and Fail are coroutines
 * that complete or fail the ProgressState they are given.
 */
using System.Collections;
using System.Collections.Generic;
using Mellemex.Utils;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Kiss.Tests
{
	public class TasksTests
	{
		/// <summary>
		/// Logs start and end around a delay, then completes the state.
		/// </summary>
		private static IEnumerator Wait(ProgressState state, List<string> log, string name, float seconds)
		{
			log.Add(name + " started");
			yield return new WaitForSeconds(seconds);
			state.Complete();
			log.Add(name + " done");
		}

		/// <summary>
		/// Fails one frame after starting, not at once.
		/// </summary>
		private static IEnumerator Fail(ProgressState state, string error)
		{
			yield return null;
			state.OnFailed(error);
		}

		[Fact]
		public void TasksListRunsItsTasksInOrderToTheEnd()
		{
			World.Fresh();
			var log = new List<string>();
			var list = new TasksList();
			list.AddTask(new FunctionalTask(s => Wait(s, log, "a", 0.05f)));
			list.AddTask(new FunctionalTask(s => Wait(s, log, "b", 0.01f)), 3f);
			bool completed = false;
			list.Start(() => completed = true);

			Assert.True(Engine.RunUntil(() => completed, 5f));
			// b is quicker than a yet starts only after a is done, so the list runs its tasks
			// strictly in order.
			Assert.Equal(new[] { "a started", "a done", "b started", "b done" }, log);
			Assert.Equal(AsyncTask.State.Processed, list.state);
			Assert.Equal(1f, list.progress);
		}

		[Fact]
		public void FailingTaskOfParallelTasksFailsTheParent()
		{
			World.Fresh();
			var log = new List<string>();
			var parallel = new ParallelTasks(new List<AsyncTask>
			{
				new FunctionalTask(s => Wait(s, log, "slow", 0.05f)),
				new FunctionalTask(s => Fail(s, "no answer")),
			});
			string error = null;
			parallel.Start(null, e => error = e);

			Assert.True(Engine.RunUntil(() => error != null, 5f));
			// The failure is seen only after the slow task has also finished.
			Assert.Contains("slow done", log);
			Assert.Equal(AsyncTask.State.Failed, parallel.state);
			Assert.Contains("no answer", error);
		}
	}
}
