/*
 * Shows a round-status banner with a per-second countdown. Awake caches the components and starts
 * the object hidden. Each Show method activates it, positions it, sets a localized caption and
 * restarts the countdown coroutine. Hide fades it out and deactivates it a second later. Because
 * every Show and Hide calls StopAllCoroutines, a newer call cancels both an older countdown and a
 * pending delayed disable, so a Show that follows Hide within a second keeps the banner visible.
 */
using System.Collections;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;
using Kiss.Stats;
using Kiss.Utils;

namespace Kiss.UI.Room
{
	[RequireComponent(typeof(CanvasGroup))]
	[RequireComponent(typeof(Animator))]
	[RequireComponent(typeof(RectTransform))]
	public class RoundTimer : MonoBehaviour
	{
		[SerializeField] private Text _timeoutCaption;
		[SerializeField] private TextWithImages _caption;

		private Animator _animator;
		private RectTransform _rect;
		/// <summary>
		/// Used while waiting on answers, while _centerPosition is used for next-spinner
		/// announcements.
		/// </summary>
		private Vector2 _positionAbovePhoto = new Vector2(0, 84);
		private Vector2 _centerPosition = new Vector2(0, 20);
		/// <summary>
		/// Kept so HideTimeout can stop only the countdown without cancelling a pending
		/// DelayedDisable.
		/// </summary>
		private Coroutine _timeoutCoroutine;

		public void ShowOtherUserNextMove(string playerName, Gender gender, float timeout)
		{
			gameObject.SetActive(true);
			_animator.SetBool("visible", true);
			_rect.anchoredPosition = _centerPosition;

			var caption = "Next spinning: \n{name}";
			if (gender == Gender.Male)
			{
				caption = LocalizationData.instance.GetString("next_spinning_male", "Next spinning: \n{name}");
			}
			else
			{
				caption = LocalizationData.instance.GetString("next_spinning_female", "Next spinning: \n{name}");
			}

			_caption.textWithImages = caption.Replace("{name}", playerName);
			StopAllCoroutines();
			_timeoutCoroutine = StartCoroutine(TimeoutUpdate(timeout));
		}

		public void ShowMeUserNextMove(float timeout)
		{
			gameObject.SetActive(true);
			_animator.SetBool("visible", true);
			_rect.anchoredPosition = _centerPosition;

			// Falls back to the male caption when no profile is loaded.
			Gender gender = PlayerStats.readOnly.profile != null ? PlayerStats.readOnly.profile.gender : Gender.Male;
			_caption.textWithImages = gender == Gender.Male ? LocalizationData.instance.GetString("you_next_spinning_male", "You next spinning") :
										  LocalizationData.instance.GetString("you_next_spinning_female", "You next spinning");

			StopAllCoroutines();
			_timeoutCoroutine = StartCoroutine(TimeoutUpdate(timeout));
		}

		/// <summary>
		/// This is only an iterator, so the caller has to run it with StartCoroutine for the delay
		/// to happen.
		/// </summary>
		public IEnumerator ShowUsersWaitingAnswersWithDelay(float timeout, float delay)
		{
			yield return new WaitForSeconds(delay);
			ShowUsersWaitingAnswers(timeout);
		}

		public void ShowUsersWaitingAnswers(float timeout)
		{
			gameObject.SetActive(true);
			_animator.SetBool("visible", true);
			_rect.anchoredPosition = _positionAbovePhoto;

			_caption.textWithImages = LocalizationData.instance.GetString("waiting_players_answers", "Waiting players answers...");
			StopAllCoroutines();
			_timeoutCoroutine = StartCoroutine(TimeoutUpdate(timeout));
		}

		public void ShowMeUserWaitingAnswer(float timeout)
		{
			gameObject.SetActive(true);
			_animator.SetBool("visible", true);
			_rect.anchoredPosition = _positionAbovePhoto;

			_caption.textWithImages = LocalizationData.instance.GetString("wanna_kiss", "Wanna kiss?");
			StopAllCoroutines();
			_timeoutCoroutine = StartCoroutine(TimeoutUpdate(timeout));
		}

		public void HideTimeout()
		{
			_animator.SetBool("counterVisible", false);

			if (_timeoutCoroutine != null)
			{
				StopCoroutine(_timeoutCoroutine);
			}
		}

		public void Hide()
		{
			// StartCoroutine cannot run on an inactive object, so an already hidden timer is left
			// as it is.
			if (!gameObject.activeInHierarchy)
			{
				return;
			}

			_animator.SetBool("visible", false);
			StopAllCoroutines();
			StartCoroutine(DelayedDisable());
		}

		/// <summary>
		/// The display rounds up: for time 2.5 it shows 3, and once time drops to 0.3 it shows 1,
		/// so zero is never shown. The label is rewritten only when that integer changes. When time
		/// runs out, the counter is hidden, while the banner stays visible.
		/// </summary>
		private IEnumerator TimeoutUpdate(float time)
		{
			_animator.SetBool("counterVisible", true);

			var lastTime = -1;
			while (time > 0)
			{
				var floorTime = Mathf.FloorToInt(time) + 1;
				if (floorTime != lastTime)
				{
					_timeoutCaption.text = floorTime.ToString();
					lastTime = floorTime;
				}
				time -= Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}

			HideTimeout();
		}

		private IEnumerator DelayedDisable()
		{
			// Waits one second, which presumably lets the fade-out animation finish before the
			// object is switched off.
			yield return new WaitForSeconds(1f);
			gameObject.SetActive(false);
		}

		private void Awake()
		{
			_animator = GetComponent<Animator>();
			_rect = GetComponent<RectTransform>();
			gameObject.SetActive(false);
		}
	}
}
