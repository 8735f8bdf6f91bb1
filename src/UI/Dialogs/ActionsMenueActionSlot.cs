/*
 * A button slot in the actions menu that shows one action's icons and a caption for a repeat
 * count. Its cost and points captions both show action.cost multiplied by the count, and pressing
 * it invokes the callback given to Initialize.
 */
using UnityEngine;
using UnityEngine.UI;
using Kiss.ActionLeague;
using Kiss.Utils;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
	public class ActionsMenueActionSlot : MonoBehaviour
	{
		[SerializeField] private ImageEx _actionImage;
		[SerializeField] private ImageEx _leagueImage;
		[SerializeField] private Text _buttonCaption;
		[SerializeField] private Text _costCaption;
		[SerializeField] private Text _pointsCaption;

		private System.Action _onPressed;
		private Kiss.Config.Actions _action;

		public void Initialize(Kiss.Config.Actions action, int count, System.Action onPressed)
		{
			_action = action;
			_onPressed = onPressed;
			// Both sprites are looked up by action id from the action league controller.
			_actionImage.sprite = SingletonMonoBehaviour<ActionLeagueController>.instance.GetActionIcon(action.id);
			_leagueImage.sprite = SingletonMonoBehaviour<ActionLeagueController>.instance.GetRoleIconByActionId(action.id);

			_buttonCaption.text = LocalizationData.instance.GetString("unity_action_count", "{action} {count} times").Replace("{action}", action.name).Replace("{count}", count.ToString());
			// For example, a cost of 5 with a count of 3 shows "15" here and "+15" as points.
			_costCaption.text = (action.cost * count).ToString();
			_pointsCaption.text = "+" + action.cost * count;
		}

		public void SetCount(int count)
		{
			// SetCount reruns Initialize with the stored action and callback, so Initialize must
			// have been called first.
			Initialize(_action, count, _onPressed);
		}

		public void OnPressed()
		{
			if(_onPressed != null)
			{
				_onPressed();
			}
		}
	}
}
