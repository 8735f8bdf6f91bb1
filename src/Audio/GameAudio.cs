/*
 * Plays one-shot game sounds and keeps the source muted in step with the sound-off setting, which
 * is read at Start and then followed through player stats.
 */
using Kiss.Stats;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.Audio
{
	public class GameAudio : SingletonMonoBehaviour<GameAudio>
	{
		public enum SoundTypes
		{
			beat,
			bottle,
			deadline
		}

		[SerializeField]
		private AudioSource _audioSource;

		[SerializeField]
		private AudioClip[] _clips;

		private void Start()
		{
			_audioSource.mute = PlayerPrefs.GetInt(PlayerPrefsKeys.isSoundOff) == 1;
			PlayerStats.readOnly.changedMuteSettings += OnMuteSettingsChanged;
		}

		private void OnMuteSettingsChanged(bool isSoundOff)
		{
			_audioSource.mute = isSoundOff;
		}

		public void PlaySound(SoundTypes sound)
		{
			// The enum value indexes _clips, so clips are expected in SoundTypes order, with beat
			// at 0.
			_audioSource.PlayOneShot(_clips[(int)sound]);
		}
	}
}
