/*
 * View model for the screen shown while the game server cannot be reached. Showing it starts a
 * retry loop on CoroutinesHost, so the loop runs apart from the view.
 */
using Kiss.Config;
using Mellemex.Utils;
using System.Collections;
using UnityEngine;

namespace Kiss.UI
{
  [ScreenResource("WaitingConnectionScreen", typeof (WaitingConnectionScreenView))]
  public class WaitingConnectionScreen : AScreenViewModel<WaitingConnectionScreenView>
  {
    public override bool ignoringInScreensStory => true;

    public override IEnumerator OnShowing(ProgressState state, object parameter = null)
    {
      CoroutinesHost.StartCoroutine(this.TryReconnectCycle());
      yield break;
    }

    private IEnumerator TryReconnectCycle()
    {
      while (true)
      {
        // Waits the first configured retry delay before every attempt and stops only once an
        // attempt reports success.
        yield return (object) new WaitForSeconds((float) this._game.gameInitializer.connectRetryDelay[0]);
        ProgressState state = new ProgressState();
        yield return (object) state.SafeContinue(this._game.gameInitializer.TryConnectGameServer(new ProgressState(), false));
        if (state.isSuccess)
          yield break;
      }
    }
  }
}
