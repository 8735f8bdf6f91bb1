/*
 * Hides the clan search button for players already in a clan, and forwards info and search presses
 * to the dialog model.
 */
using UnityEngine;
using UnityEngine.UI;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
	public class ClanLeaguePromoDialogView : AnimatedAppearDialogView<ClanLeaguePromoDialog>
	{
		[SerializeField] 
		private Button _clanSearchBtn;
		
		[SerializeField]
		private Button _leagueHelpBtn;
		
		public void Initialize(bool haveClan)
		{
			_clanSearchBtn.gameObject.SetActive(!haveClan);
		}
		
		public void OnInfoPressed()
		{
			_model.OnInfoPressed();
		}

		public void OnSearchPressed()
		{
			_model.OnSearchPressed();
		}
	}
}
