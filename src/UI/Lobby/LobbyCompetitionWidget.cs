/*
 * Base lobby widget for competitions, with two display modes that derived widgets choose between.
 * Initialize sets the normal look: origin background, original colors, outlined title and a
 * countdown end date. InitializeResultsState sets the reward look: reward background, reward
 * colors, no outline, and timer and details hidden. Both load the cup icon from a URL and keep the
 * plain title in _title. The active setter greys the background and icon with the disabled
 * material.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Kiss.UI.Lobby
{
	public class LobbyCompetitionWidget : LobbyWidget
	{
		[SerializeField]
		protected RemoteRawImage _icon;

		[SerializeField]
		protected Text _additionalInfoDetailsText;

		#region Material & Sprite
		[Space]
		[SerializeField]
		protected Material _disabledMaterial;

		[SerializeField]
		protected SpriteRef _originBackSprite;
		[SerializeField]
		protected SpriteRef _rewardBackSprite;
		#endregion

		#region Colors
		[SerializeField]
		protected Color32 _titleOriginalColor;
		[SerializeField]
		protected Color32 _titleRewardColor;

		[SerializeField]
		protected Color32 _infoOriginalColor;
		[SerializeField]
		protected Color32 _infoRewardColor;
		#endregion

		[SerializeField]
		protected GameObject _x2Image;

		protected string _title;
		protected bool _isX2Active;
		protected bool _isTimerActive;

		public virtual bool active
		{
			set
			{
				_back.material = value ? null : _disabledMaterial;
				_icon.rawImage.material = value ? null : _disabledMaterial;
			}
		}

		public virtual bool isX2Active
		{
			get
			{
				return _isX2Active;
			}
			set
			{
				_isX2Active = value;
				_x2Image.SetActive(_isX2Active);
			}
		}

		public virtual bool isTimerActive
		{
			get
			{
				return _isTimerActive;
			}
			set
			{
				_isTimerActive = value;
				_timer.gameObject.SetActive(_isTimerActive);
			}
		}

		public virtual void Initialize(string cupImageUrl, string title, DateTime endDate)
		{
			_back.sprite = _originBackSprite;
			_icon.gameObject.SetActive(cupImageUrl != null);
			_x2Image.SetActive(isX2Active);

			// The icon object is shown for any non-null URL, but an empty one is never loaded.
			if (!string.IsNullOrEmpty(cupImageUrl)) {
				_icon.Load(cupImageUrl, 0.3f, null);
			}

			_titleText.text = title;
			_title = title;
			_timer.endTime = endDate;
			_titleText.color = _titleOriginalColor;
			_additionalInfoDetailsText.color = _infoOriginalColor;
			_titleOutline.enabled = true;
		}

		public virtual void InitializeResultsState(string cupImageUrl, string title)
		{
			_back.sprite = _rewardBackSprite;
			_icon.gameObject.SetActive(cupImageUrl != null);
			_icon.Load(cupImageUrl, 0.3f, null);
			_titleText.text = title;
			_title = title;

			_additionalInfoDetailsText.gameObject.SetActive(false);
			// Set through the property so the timer's game object is hidden as well.
			isTimerActive = false;
			_titleText.color = _titleRewardColor;
			_additionalInfoDetailsText.color = _infoRewardColor;
			_titleOutline.enabled = false;
		}

		public virtual void UpdateAdditionalInfo(string additionalInfoTitle, string additionalInfoDetails)
		{
			// Example: passing null as the title brings back the stored _title and hides the
			// details text, though that text is still assigned.
			var hasAdditionalInfo = !string.IsNullOrEmpty(additionalInfoTitle);

			_titleText.text = hasAdditionalInfo ? additionalInfoTitle : _title;
			_additionalInfoDetailsText.text = additionalInfoDetails;
			_additionalInfoDetailsText.gameObject.SetActive(hasAdditionalInfo);
		}
	}
}
