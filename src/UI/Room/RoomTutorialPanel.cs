/*
 * Drives the room tutorial overlay on top of the TutorialPanel base: Setup overloads either hide
 * the chat for a text step or raise the chat into the shadowed layer for a highlight-only step,
 * and Hide brings it back. The Setup(RectTransform) overload records the chat's sorting order
 * before overriding it, and Hide writes that stored value back, so the two are meant to be called
 * in that order. Separately, the panel can lift the hint and hand layers above other UI and point
 * a localized gift arrow at one seat.
 */
using Mellemex.Utils;
using Kiss.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Room
{
	public class RoomTutorialPanel : TutorialPanel
	{
		public GameObject hintPanel;
		public GameObject hands;
		public Button exitButton;
		public GameObject linkSocialButton;
		public Canvas chat;
		public int chatOrderShadow;
		public Canvas gameFieldCanvas;
		public System.Collections.Generic.List<Animator> giftArrows;
		public GameObject nextButtonHand;
		public GameObject yesAnswerButtonHand;
		public GameObject increaseChanceButtonHand;
		public GameObject profileButtonHand;
		public GameObject profileSlotHand;
		public GameObject exitButtonHand;
		public Animator completeInfo;
		public Text reward;

		private int _chatOrder;

		/// <summary>
		/// Text steps hide the chat entirely so it does not compete with the hint box.
		/// </summary>
		public void Setup(int number, string name, string description, RectTransform shadowHole, string nextButtonCaption = null, Action nextButtonAction = null)
		{
			base.Setup(number, name, description, shadowHole, nextButtonCaption, nextButtonAction);
			chat.gameObject.SetActive(false);
		}

		public void Setup(int number, string name, string description, string nextButtonCaption = null, Action nextButtonAction = null)
		{
			base.Setup(number, name, description, null, nextButtonCaption, nextButtonAction);
			chat.gameObject.SetActive(false);
		}

		public void Setup(RectTransform shadowHole)
		{
			base.Setup(shadowHole);
			// The previous order is saved here so Hide can restore it.
			_chatOrder = chat.sortingOrder;
			chat.sortingOrder = chatOrderShadow;
			chat.gameObject.SetActive(true);
		}

		public void BringOnTop()
		{
			UIManager.instance.BringUIToTop(hintPanel, true, true);
			UIManager.instance.BringUIToTop(hands, true, true);
		}

		public void PullBack()
		{
			UIManager.instance.PullUIBack(hintPanel);
			UIManager.instance.PullUIBack(hands);
		}

		/// <summary>
		/// Declared with new rather than override, so a call made through a TutorialPanel reference
		/// runs only the base Hide and leaves the chat's order and visibility unrestored.
		/// </summary>
		public new void Hide()
		{
			base.Hide();
			chat.gameObject.SetActive(true);
			chat.sortingOrder = _chatOrder;
		}

		/// <summary>
		/// Exactly one arrow, the one at idx, is shown and captioned, and every other arrow is
		/// deactivated; an idx outside the list hides all of them. The {name} placeholder in the
		/// gendered caption is replaced with the given name.
		/// </summary>
		public void ShowGiftArrow(int idx, string name, Gender gender)
		{
			for (int i = 0; i < giftArrows.Count; i++)
			{
				if (i == idx)
				{
					giftArrows[i].gameObject.SetActive(true);
					giftArrows[i].SetBool("visible", true);
					var text = giftArrows[i].GetComponentInChildren<Text>();
					if (text != null)
					{
						var caption = (gender == Gender.Male) ?
							LocalizationData.instance.GetString("tutorial_step_6_caption_gifted_male", "{name} gifted you!") :
							LocalizationData.instance.GetString("tutorial_step_6_caption_gifted_female", "{name} gifted you!");
						text.text = caption.Replace("{name}", name);
					}
				}
				else
				{
					giftArrows[i].gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// Only arrows that are active get visible=false, and they stay active, so the fade-out is
		/// left to their animators.
		/// </summary>
		public void HideGiftArrow()
		{
			foreach (var arrow in giftArrows)
			{
				if (arrow.gameObject.activeSelf)
				{
					arrow.SetBool("visible", false);
				}
			}
		}
	}
}
