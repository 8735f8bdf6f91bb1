using Kiss;
using UnityEngine;

public class UnityDeeplinks : MonoBehaviour
{
	private Game _game;

	public void SetupDependencies(Game game)
	{
		_game = game;
	}

	public bool CheckLinkingToScreen()
	{
		return false;
	}
}
