/*
 * Lootbox visual shown on the league-finish dialog. Initialize picks the body and cap sprites for
 * the Gold, Silver or Bronze tier. For None it shows the placeholder body and makes the cap fully
 * transparent. OpenLootbox fires the Open animator trigger, and OpenLootboxWithDelay does the same
 * after a wait when run as a coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Mellemex.Utils;

namespace Kiss.UI.Leagues
{
	public class LeagueFinishLootbox : MonoBehaviour
	{
		[Header("Components")]
		[SerializeField] Animator _animator;
		[SerializeField] ImageEx _backRays;
		[SerializeField] ImageEx _frontLight;
		[SerializeField] ImageEx _cap;
		[SerializeField] ImageEx _body;
		[SerializeField] ImageEx _shadow;

		[Header("Assets")]
		[SerializeField] SpriteRef _lootboxPlaceholder;
		[SerializeField] SpriteRef _lootboxShadow;
		[SerializeField] SpriteRef _lootboxLight;
		[SerializeField] SpriteRef _lootboxBodyGold;
		[SerializeField] SpriteRef _lootboxCapGold;
		[SerializeField] SpriteRef _lootboxBodySilver;
        [SerializeField] SpriteRef _lootboxCapSilver;
        [SerializeField] SpriteRef _lootboxBodyBronze;
        [SerializeField] SpriteRef _lootboxCapBronze;


		string _openLootboxKey = "Open";

		public void Initialize(LootboxType lootboxType)
		{
			if(lootboxType == LootboxType.Gold)
			{
				_body.sprite = _lootboxBodyGold.sprite;
				_cap.sprite = _lootboxCapGold.sprite;
			}
			else if(lootboxType == LootboxType.Silver)
			{
				_body.sprite = _lootboxBodySilver.sprite;
				_cap.sprite = _lootboxCapSilver.sprite;
			}
			else if(lootboxType == LootboxType.Bronze)
			{
				_body.sprite = _lootboxBodyBronze.sprite;
				_cap.sprite = _lootboxCapBronze.sprite;
			}
			else
			{
				_body.sprite = _lootboxPlaceholder.sprite;
				// Only the cap's colour changes here; the tier branches set sprites and leave the
				// colour as it is.
				_cap.color = new Color32(255, 255, 255, 0);
			}
		}

		public void OpenLootbox()
		{
			_animator.SetTrigger(_openLootboxKey);
		}

		public IEnumerator OpenLootboxWithDelay(float delay)
		{
			yield return new WaitForSeconds(delay);
			OpenLootbox();
		}

		/// <summary>
		/// The dialog view maps LeagueType values onto these members by name, not by number.
		/// </summary>
		public enum LootboxType
		{
			None,
			Gold,
			Silver,
			Bronze
		}
	}
}
