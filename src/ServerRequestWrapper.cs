/*
 * Sends one server request type while refusing overlapping calls. CollectReward stores the
 * callbacks, sets the busy flag and starts RewardCollect as a task. RewardCollect sends a fresh
 * TRequest and calls onComplete or onFailed according to the response's success flag.
 */
using System.Collections;
using Kiss.Network;
using Mellemex.Utils;

namespace Kiss
{
	public class ServerRequestWrapper<TRequest, TResponse>
		where TRequest : ServerRequestBase, new()
		where TResponse : AStatusResponse, new()
	{
		private Game _game;
		private bool _inProgress;
		private System.Action _onComplete;
		private System.Action _onFailed;
		
		public ServerRequestWrapper(Game game)
		{
			_game = game;
		}
		
		public bool CollectReward(System.Action onComplete, System.Action onFailed)
		{
			// While a request is pending this returns false, and the new callbacks are discarded.
			if (_inProgress) return false;

			_onComplete = onComplete;
			_onFailed = onFailed;
			
			_inProgress = true;
			var task = new FunctionalTask(RewardCollect);
			task.Start();

			return true;
		}
		
		public IEnumerator RewardCollect(ProgressState progressState)
		{
			ProgressWithResultState<TResponse> requestState = progressState.SubProgressWithResult<TResponse>(1.0f);
			yield return progressState.SafeContinue(_game.backendConnection.SendServerRequestAsync<TRequest, TResponse>(requestState, new TRequest()));
			
			// A null result counts as failure, the same as success being false.
			if (requestState.result != null && requestState.result.success)
			{
				_onComplete();
			}
			else
			{
				_onFailed();
			}
			
			// Cleared after the callback runs, so a callback that calls CollectReward again is
			// refused.
			_inProgress = false;
		}
	}
}
