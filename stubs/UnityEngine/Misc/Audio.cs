// Stands in for Unity's audio: AudioSource and AudioClip; nothing is heard, a clip that an unmuted source plays is logged.
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public bool mute { get; set; }

		public void PlayOneShot(AudioClip clip)
		{
			if (!mute)
				Debug.Log("AudioSource: play " + clip.name);
		}
	}
}
