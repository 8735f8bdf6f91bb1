/*
 * Once a second while the view's coroutine runs, shows the no-internet marker exactly when the
 * device reports no network reachability.
 */
using Mellemex.Utils;
using System.Collections;
using UnityEngine;

namespace Kiss.UI
{
  public class WaitingConnectionScreenView : AScreenView<WaitingConnectionScreen>
  {
    [SerializeField]
    private GameObject _noInternet;

    protected override void OnShow() => this.StartCoroutine(this.CheckInternetCycle());

    private IEnumerator CheckInternetCycle()
    {
      while (true)
      {
        yield return (object) new WaitForSeconds(1f);
        this._noInternet.SetActive(Application.internetReachability == NetworkReachability.NotReachable);
      }
    }
  }
}
