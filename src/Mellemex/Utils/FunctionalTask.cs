/*
 * Adapters that turn a coroutine function into an AsyncTask. Each class stores the function and up
 * to five arguments at construction. When the task runs, it calls the function with the task's
 * ProgressState followed by those arguments. The function reports progress and errors through that
 * state, and the enumerator it returns is what ProcessTask yields. Arguments are captured once, so
 * every run of the same instance sees the same values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Mellemex.Utils
{
	public class FunctionalTask : AsyncTask
	{
		private Func<ProgressState, IEnumerator> _function;
		 
		public FunctionalTask(Func<ProgressState, IEnumerator> function) : base()
		{
			_function = function;
		}

		protected override IEnumerator Process(ProgressState state)
		{
			// Called each time ProcessTask runs, so running the same instance again calls the
			// function again with the same state object.
			return _function(state);
		}
	}

	public class FunctionalTaskWithParameter<T> : AsyncTask
	{
		private Func<ProgressState, T, IEnumerator> _function;
		private T _arg;

		public FunctionalTaskWithParameter(Func<ProgressState, T, IEnumerator> function, T arg) : base()
		{
			_function = function;
			_arg = arg;
		}

		protected override IEnumerator Process(ProgressState state)
		{
			return _function(state, _arg);
		}
	}

	public class FunctionalTaskWith2Parameters<T, T2> : AsyncTask
	{
		private Func<ProgressState, T, T2, IEnumerator> _function;
		private T _arg;
		private T2 _arg2;

		public FunctionalTaskWith2Parameters(Func<ProgressState, T, T2, IEnumerator> function, T arg, T2 arg2) : base()
		{
			_function = function;
			_arg = arg;
			_arg2 = arg2;
		}

		protected override IEnumerator Process(ProgressState state)
		{
			return _function(state, _arg, _arg2);
		}
	}

	public class FunctionalTaskWith3Parameters<T, T2, T3> : AsyncTask
	{
		private Func<ProgressState, T, T2, T3, IEnumerator> _function;
		private T _arg;
		private T2 _arg2;
		private T3 _arg3;

		public FunctionalTaskWith3Parameters(Func<ProgressState, T, T2, T3, IEnumerator> function, T arg, T2 arg2, T3 arg3) : base()
		{
			_function = function;
			_arg = arg;
			_arg2 = arg2;
			_arg3 = arg3;
		}

		protected override IEnumerator Process(ProgressState state)
		{
			return _function(state, _arg, _arg2, _arg3);
		}
	}

	public class FunctionalTaskWith4Parameters<T, T2, T3, T4> : AsyncTask
	{
		/// <summary>
		/// This nested delegate has six type parameters, so it matches the Func used below. Inside
		/// this class that name resolves to this delegate rather than System.Func, and lambdas or
		/// method groups passed from outside convert to it.
		/// </summary>
		public delegate TResult Func<F1, F2, F3, F4, F5, TResult>(F1 arg1, F2 arg2, F3 arg3, F4 arg4, F5 arg5);

		private Func<ProgressState, T, T2, T3, T4, IEnumerator> _function;
		private T _arg;
		private T2 _arg2;
		private T3 _arg3;
		private T4 _arg4;

		public FunctionalTaskWith4Parameters(Func<ProgressState, T, T2, T3, T4, IEnumerator> function, T arg, T2 arg2, T3 arg3, T4 arg4) : base()
		{
			_function = function;
			_arg = arg;
			_arg2 = arg2;
			_arg3 = arg3;
			_arg4 = arg4;
		}

		protected override IEnumerator Process(ProgressState state)
		{
			return _function(state, _arg, _arg2, _arg3, _arg4);
		}
	}

	public class FunctionalTaskWith5Parameters<T, T2, T3, T4, T5> : AsyncTask
	{
		/// <summary>
		/// Same arrangement as the four-parameter class: this seven-type-parameter delegate is what
		/// the Func field and constructor parameter below resolve to.
		/// </summary>
		public delegate TResult Func<F1, F2, F3, F4, F5, F6, TResult>(F1 arg1, F2 arg2, F3 arg3, F4 arg4, F5 arg5, F6 arg6);

		private Func<ProgressState, T, T2, T3, T4, T5, IEnumerator> _function;
		private T _arg;
		private T2 _arg2;
		private T3 _arg3;
		private T4 _arg4;
		private T5 _arg5;

		public FunctionalTaskWith5Parameters(Func<ProgressState, T, T2, T3, T4, T5, IEnumerator> function, T arg, T2 arg2, T3 arg3, T4 arg4, T5 arg5) : base()
		{
			_function = function;
			_arg = arg;
			_arg2 = arg2;
			_arg3 = arg3;
			_arg4 = arg4;
			_arg5 = arg5;
		}

		protected override IEnumerator Process(ProgressState state)
		{
			return _function(state, _arg, _arg2, _arg3, _arg4, _arg5);
		}
	}
}
