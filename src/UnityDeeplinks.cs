/*
 * Opens the screen named by the last path segment of the launch URL. It finds a type with that
 * name that implements IScreenViewModel in the same assembly and shows it through the game's UI
 * manager.
 */
using System;
using System.Linq;
using Kiss;
using Kiss.UI;
using Mellemex.Utils;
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
		// Query, fragment and trailing slash are dropped, so a path ending "/app/Foo/?x=1" yields
		// "Foo".
		string name = (Application.absoluteURL ?? string.Empty).Split('?', '#')[0].TrimEnd('/').Split('/').Last();
		Type screen = typeof(IScreenViewModel).Assembly.GetTypes().FirstOrDefault(t => t.Name == name && typeof(IScreenViewModel).IsAssignableFrom(t));
		if (screen == null)
		{
			// An empty URL or an unknown name returns false.
			return false;
		}
		new FunctionalTaskWithParameter<Type>((state, type) => _game.uiManager.ShowScreenAsync(state, type), screen).Start();
		return true;
	}
}
