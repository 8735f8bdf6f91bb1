/*
 * View that fills two help rules with numbers from the model and shifts the inline images of three
 * help texts.
 */
using Kiss.Utils;
using UnityEngine;

namespace Kiss.UI.Dialogs
{
	public class KingOfTheRoomHelpDialogView : AnimatedAppearDialogView<KingOfTheRoomHelpDialog>
	{
	    [SerializeField] private TextWithImages _helpText1 = null;

        [SerializeField] private TextWithImages _helpText4 = null;
        
        [SerializeField] private TextWithImages _helpText5 = null;
        
		public void Initialize()
		{
			// Moves the inline images of all three texts 3 units down.
			Vector2 imagesOffSet = new Vector2(0, -3);

            _helpText1.ImagesOffset = imagesOffSet;
            _helpText4.ImagesOffset = imagesOffSet;
            _helpText5.ImagesOffset = imagesOffSet;
            
            // The profit is appended with a percent sign. For example, a profit of 20 turns
            // "{percent}" into "20%".
            _helpText4.textWithImages = LocalizationData.instance.GetString("unity_kotr_help_rule_4", "4. Get + {percent}:heart: as a gift at the end of the round!")
                .Replace("{percent}", _model.profit.ToString() + "%");
            _helpText5.textWithImages = LocalizationData.instance.GetString("unity_kotr_help_rule_5", "5. The maximum prize per round is {amount}:heart:")
	            .Replace("{amount}", _model.maxPrize.ToString());
            // A max prize of 0, including when no int parameter was given, hides rule 5 entirely.
            if (_model.maxPrize == 0)
	            _helpText5.gameObject.SetActive(false);
		}
	}
}
