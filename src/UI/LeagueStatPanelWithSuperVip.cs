/*
 * Adds a super VIP state to the league panel: an icon fades over 25 frames, after which the left
 * image and the shine are switched to match. While the state is on, a press hides it, opens the
 * VIP promo dialog and logs the click instead of doing the normal press. Showing the icon logs a
 * widget-change event.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Kiss.Statistics;
using Kiss.UI.Dialogs;

namespace Kiss.UI
{
    public class LeagueStatPanelWithSuperVip : LeagueStatPanel
    {
        [SerializeField]
        private ImageEx superVipIcon;

        private bool superVip;

        public void ShowSuperVip()
        {
            superVip = true;
            superVipIcon.gameObject.SetActive(true);
            StartCoroutine(ShowSuperVipRoutine(true));
            Statistic.Send(LogKeys.sVipWidgetChange, "top", string.Empty);
        }

        public void HideSuperVip()
        {
            HideLeftImage(false);
            superVip = false;
            StartCoroutine(ShowSuperVipRoutine(false));
        }

        private IEnumerator ShowSuperVipRoutine(bool show)
        {
            Color superVipColor = superVipIcon.color;
            // Alpha changes by 1/25 per frame; when hiding it goes 0.96, 0.92 and so on, down to 0
            // at the 25th frame.
            for (int i = 1; i <= 25; i++)
            {
                superVipColor.a = 1 + (i / 25f) * (show ? 1 : -1);
                superVipIcon.color = superVipColor;
                yield return null;
            }

            // Runs only after the fade: the left image returns when hidden, and the shine follows
            // the new state.
            _leftImage.gameObject.SetActive(!show);
            shining = show;
            if (!show)
            {
                superVipIcon.gameObject.SetActive(false);
            }
        }

        public override void OnPressed()
        {
            if (superVip)
            {
                HideSuperVip();
                KissUI.instance.ShowDialogImmediately<VipPromoDialog>("fromTopWidget");
                Statistic.Send(LogKeys.sVipWidgetClick, "top", string.Empty);
            }
            else
            {
                base.OnPressed();
            }
        }
    }
}
