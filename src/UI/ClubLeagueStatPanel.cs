/*
 * Shows the club league score in a timer-driven value panel, reading it only while the league is
 * active. It can lift itself into the "Popups" sorting layer and back. A flag separates a manual
 * lift from the temporary lift done before a manual value change, so updates or cancellation pull
 * back only the temporary one.
 */
using Kiss.Stats;
using Kiss.Leagues;
using UnityEngine;
using Mellemex.Utils;

namespace Kiss.UI
{
	public class ClubLeagueStatPanel : ValuePanelWithTimer
	{
		[SerializeField]
		private Animator animator;
		[SerializeField]
		private new ParticleSystem particleSystem;

		private bool _shining;
		/// <summary>
		/// Layer captured in Awake so PullBack can restore it after BringToFront switched to
		/// "Popups".
		/// </summary>
		private string _sortingLayerName;
		private bool _bringtToFrontManually;

		public static ClubLeagueStatPanel currentVisible { get; private set; }

		public bool shining
		{
			get 
			{ 
				return _shining; 
			}
			set
			{
				_shining = value;
				particleSystem.gameObject.SetActive(_shining);
				animator.SetBool("Shining", _shining);
			}
		}

		public void BringToFront()
		{
			UIManager.instance.BringUIToTop(gameObject, blurBackground: false);
			_canvas.sortingLayerName = "Popups";
			_bringtToFrontManually = true;
		}

		public void PullBack()
		{
			UIManager.instance.PullUIBack(gameObject);
			_canvas.sortingLayerName = _sortingLayerName;
			_bringtToFrontManually = false;
			CancelManualChanging();
		}

		protected override void Awake()
		{
			base.Awake();

			_canvas = GetComponent<Canvas>();
			_sortingLayerName = _canvas.sortingLayerName;
		}

		private void OnEnable()
		{
			base.OnEnable();

			currentVisible = this;
		}

		private void OnDisable()
		{
			base.OnDisable();

			// Cleared only when this is the current instance, so disabling an older panel leaves a
			// newer one registered.
			if (currentVisible == this)
			{
				currentVisible = null;
			}
		}

		/// <summary>
		/// Adapts the float-taking score event to the parameterless refresh; the passed value is
		/// ignored and GetValue is read again.
		/// </summary>
		private void UpdateValue(float value)
		{
			UpdateValue();
		}

		protected override long GetValue()
		{
			if (PlayerStats.readOnly.clanLeague != null && PlayerStats.readOnly.clanLeague.status == ClanLeagueStatus.active)
				return (long)PlayerStats.readOnly.clanLeague.score;
				
			return 0L;
		}

		protected override void SubscribeToValueUpdates()
		{
			if (PlayerStats.readOnly.clanLeague != null)
			{
				PlayerStats.readOnly.clanLeague.scoreUpdated += UpdateValue;
			}
		}

		protected override void UnsubscribeFromValueUpdates()
		{
			if (PlayerStats.readOnly.clanLeague != null)
			{
				PlayerStats.readOnly.clanLeague.scoreUpdated -= UpdateValue;
			}
		}

		protected override void OnWillManuallyChanged()
		{
			// BringToFront always sets the flag, so the previous value is restored: a lift made
			// only for a manual change stays unflagged and is undone by the two handlers below.
			bool alreadyManuallyChange = _bringtToFrontManually;
			BringToFront();
			if (!alreadyManuallyChange)
				_bringtToFrontManually = false;
		}

		protected override void OnValueUpdatedFromSource()
		{
			if (!_bringtToFrontManually)
				PullBack();
		}

		protected override void OnCancelledManuallyChange()
		{
			if (!_bringtToFrontManually)
				PullBack();
		}
	}
}
