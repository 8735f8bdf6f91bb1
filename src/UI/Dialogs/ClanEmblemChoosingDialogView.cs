/*
 * Lists the selectable clan emblems and reports the chosen one. Initialize resets the selection
 * frame and button listeners, then locks the pager to its first page and rebuilds the free emblems
 * list. Clicking an emblem widget moves the shared selection frame onto that widget, stores the
 * emblem and enables the confirm button.
 */
using System.Collections.Generic;
using Kiss.UI.Clans;
using UnityEngine;
using UnityEngine.UI;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
	public class ClanEmblemChoosingDialogView : AnimatedAppearDialogView<ClanEmblemChoosingDialog>
	{

		private EmblemData _selectedEmblem;
		
		[Header("Controls")] 
		[SerializeField] 
		private Button _button;
		[SerializeField] 
		private Button[] _backButtons;
		[SerializeField] 
		private ScrollRect _freeEmblemsList;
		[SerializeField] 
		private ScrollRect _rewardedEmblemsList;
		[SerializeField]
		private RectTransform _selectFrame;
		[SerializeField]
		private HorizontalPager _horizontalPager;
		[SerializeField]
		private AnimatorPageIndexView _animatorPageIndexView;
		
		
		[Header("Prefabs")]
		[SerializeField] 
		private ClanEmblemElementWidget _emblemButtonPrefab;
		
		/// <summary>
		/// Widgets currently shown in the free list, kept so a later Initialize can destroy them
		/// before rebuilding.
		/// </summary>
		private List<ClanEmblemElementWidget> _freeEmblems = new List<ClanEmblemElementWidget>();

		public void Initialize(ClanEmblemChoosingData data)
		{
			_selectFrame.gameObject.SetActive(false);
			// The confirm button stays disabled until an emblem in the list is clicked.
			_button.interactable = false;
			
			// Listeners are cleared first so repeated Initialize calls do not stack handlers on
			// the same buttons.
			_button.onClick.RemoveAllListeners();
			foreach (var backButton in _backButtons)
			{
				backButton.onClick.RemoveAllListeners();
				backButton.onClick.AddListener(Hide);
			}
			
			if (data.onButtonPressed == null)
			{
				_button.onClick.AddListener(Hide);
			}
			else
			{
				_button.onClick.AddListener(() =>
				{
					data.onButtonPressed(_selectedEmblem);
				});
			}

			InitializeTab();
			SetUpEmblemsList(data.FreeEmblemsForChoosing, _freeEmblems, _freeEmblemsList.content);
		}
		
		private void SetUpEmblemsList(List<EmblemData> emblemsForChoosing, List<ClanEmblemElementWidget> emblems, Transform parent)
		{
			foreach (var emblem in emblems)
			{
				Destroy(emblem.gameObject);
			}
			emblems.Clear();

			foreach (var emblem in emblemsForChoosing)
			{
				var newEmblem = Instantiate(_emblemButtonPrefab, parent);
				emblems.Add(newEmblem);
				newEmblem.Initialize(emblem);
				
				newEmblem.onButtonClick = (transformOfNewParent, selectedEmblem) =>
				{
					// Reparents the single frame to the clicked widget and zeroes its anchored
					// position, so it sits at that widget's anchor point.
					_selectFrame.SetParent(transformOfNewParent);
					_selectFrame.anchoredPosition = Vector2.zero;
					_selectedEmblem = selectedEmblem;
					
					_selectFrame.gameObject.SetActive(true);
					_button.interactable = true;
				};
			}
		}
		
		private void InitializeTab()
		{
			// Hides the second tab and disables the page index view and horizontal scrolling, so
			// only the first page can be viewed.
			_animatorPageIndexView.animatorTabs[1].gameObject.SetActive(false);
			_animatorPageIndexView.enabled = false;
			_horizontalPager.currentPage = 0;
			_horizontalPager.scrollRect.horizontal = false;
		}
	}
}
