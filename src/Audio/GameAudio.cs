using Mellemex.Utils;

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

		public void PlaySound(SoundTypes sound)
		{
		}
	}
}
