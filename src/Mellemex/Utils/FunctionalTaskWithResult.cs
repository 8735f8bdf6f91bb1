/*
 * Result-producing counterparts of FunctionalTask. The stored function receives the task's
 * ProgressWithResultState, plus optionally one argument captured at construction. It sets result
 * on that state, so the task's result property and onCompletedResult can read it after completion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Mellemex.Utils
{
	public class FunctionalTaskWithResult<ResultType> : AsyncTaskWithResult<ResultType>
	{
		private Func<ProgressWithResultState<ResultType>, IEnumerator> _function;

		public FunctionalTaskWithResult(Func<ProgressWithResultState<ResultType>, IEnumerator> function) : base()
		{
			_function = function;
		}

		protected override IEnumerator Process(ProgressWithResultState<ResultType> state)
		{
			// The function must assign state.result itself; otherwise result stays at
			// default(ResultType).
			return _function(state);
		}
	}

	public class FunctionalTaskWithResultAndParameter<ResultType, ParameterType> : AsyncTaskWithResult<ResultType>
	{
		private Func<ProgressWithResultState<ResultType>, ParameterType, IEnumerator> _function;
		private ParameterType _arg;

		public FunctionalTaskWithResultAndParameter(Func<ProgressWithResultState<ResultType>, ParameterType, IEnumerator> function, ParameterType arg) : base()
		{
			_function = function;
			_arg = arg;
		}

		protected override IEnumerator Process(ProgressWithResultState<ResultType> state)
		{
			return _function(state, _arg);
		}
	}
}
