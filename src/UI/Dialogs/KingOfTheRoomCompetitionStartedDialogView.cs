/*
 * View that writes the model's profit as a percentage when initialized. For example, a Profit of
 * 15 displays "15%".
 */
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
    public class KingOfTheRoomCompetitionStartedDialogView : AutoHideAnimatedAppearDialogView<KingOfTheRoomCompetitionStartedDialog>
    {
        [SerializeField] Text _profitText = null;

        public override void OnInitialized()
        {
            _profitText.text = _model.Profit + "%";
        }
    }
}
