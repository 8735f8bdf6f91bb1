/*
 * Debug tooling for testing. UI buttons and console commands show the debug console, pick a
 * backend server and an extra request header, open test screens, stop animators, clear the HTTP
 * cache and player prefs, and switch failure-simulation flags on backend, socket, social network
 * and gift requests. Awake registers this instance's CommandHandler methods with the console, and
 * OnDestroy unregisters them. The chosen server and the header key and value persist in
 * PlayerPrefs, so they are restored when the dialog opens again. The FPS label updates each frame
 * only while enableFps is set.
 */
using Kiss.Network;
using Opencoding.CommandHandlerSystem;
using Mellemex.Utils;
using System.Collections.Generic;
using Kiss;
using Kiss.Basic;
using Kiss.Config;
using Kiss.Config.Sales;
using Kiss.Sales;
using Kiss.UI;
using Kiss.UI.Dialogs;
using Kiss.UI.Support;
using Kiss.Utils;
using Opencoding.Console;
using Mellemex.Socnet;
using UnityEngine;
using UnityEngine.UI;
using Dropdown = UnityEngine.UI.Dropdown;

public class DebugUtils : SingletonMonoBehaviour<DebugUtils>
{
	/// <summary>
	/// Read in Awake to show or hide the FPS label, so changing it later toggles only the per-frame
	/// text updates.
	/// </summary>
	public bool enableFps;
	public GameObject selectServersDialog;
	[DontValidate]
	public Text fps;
	[DontValidate]
	public Dropdown serversDropdown;
	[DontValidate]
	public InputField requestHeaderKey;
	[DontValidate]
	public InputField requestHeaderValue;
    
	public void ShowConsole()
	{
		DebugConsole.IsVisible = true;
	}

	public void ShowSelectServerDialog()
	{
		selectServersDialog.SetActive(true);
		
		// Options are built in serversSettings order, so a dropdown index is also an index into
		// that list.
		var options = new List<Dropdown.OptionData>();
		foreach (BackendConnectionSettings.ServerSettings settings in SingletonMonoBehaviour<BackendConnectionSettings>.instance.serversSettings)
		{
			options.Add(new Dropdown.OptionData(settings.name));
		}
		serversDropdown.AddOptions(options);
		
		// Restores the saved index (0 if none was stored) and applies it before the listener is
		// attached. Because of that order, setting value here does not write back to PlayerPrefs.
		// A saved index past the end of serversSettings would fail the lookup below.
		serversDropdown.value = PlayerPrefs.GetInt(PlayerPrefsKeys.lastSelectedServer);
		SingletonMonoBehaviour<BackendConnectionSettings>.instance.CurrentServer =
			SingletonMonoBehaviour<BackendConnectionSettings>.instance.serversSettings[serversDropdown.value].name;

		serversDropdown.onValueChanged.AddListener(x =>
		{
			SingletonMonoBehaviour<BackendConnectionSettings>.instance.CurrentServer =
				SingletonMonoBehaviour<BackendConnectionSettings>.instance.serversSettings[x].name;
			PlayerPrefs.SetInt(PlayerPrefsKeys.lastSelectedServer, x);
		});

		requestHeaderKey.text = PlayerPrefs.GetString(PlayerPrefsKeys.serversRequestHeaderKey);
		// onEndEdit applies the header key to backend settings and saves it once editing finishes,
		// not on every keystroke.
		requestHeaderKey.onEndEdit.AddListener(x =>
		{
			SingletonMonoBehaviour<BackendConnectionSettings>.instance.requestsAdditionalHeaderKey = x;
			PlayerPrefs.SetString(PlayerPrefsKeys.serversRequestHeaderKey, x);
		});
	            
		requestHeaderValue.text = PlayerPrefs.GetString(PlayerPrefsKeys.serversRequestHeaderValue);
		requestHeaderValue.onEndEdit.AddListener(x =>
		{
			SingletonMonoBehaviour<BackendConnectionSettings>.instance.requestsAdditionalHeaderValue = x;
			PlayerPrefs.SetString(PlayerPrefsKeys.serversRequestHeaderValue, x);
		});
	}

	public void ShowFeedbackScreen()
	{
		// ShowScreenAsync runs as a FunctionalTask, which this method starts and does not wait
		// for.
		var task = new FunctionalTask(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<FeedbackScreen>);
		task.Start();
	}

	public void ShowVipPromoDialog()
	{
		SingletonMonoBehaviour<UIManager>.instance.ShowDialog<VipPromoDialog>();
	}

    public void ShowTestDialog()
    {
        SingletonMonoBehaviour<UIManager>.instance.ShowDialog<BackendConnectionErrorDialog>();
    }

	public void DisableAllAnimators()
	{
		// FindObjectsOfType returns only active objects, so animators on inactive objects keep
		// their state.
		var animators = FindObjectsOfType<Animator>();

		foreach (var animator in animators)
		{
			animator.enabled = false;
		}
	}
	
	public void HideSelectServerDialog()
	{
		selectServersDialog.SetActive(false);
	}

	private void Awake()
	{
		// Runs the singleton base setup before registering console commands.
		base.Awake();

		CommandHandlers.RegisterCommandHandlers(this);
		// The label's visibility is fixed here from enableFps.
		fps.gameObject.SetActive(enableFps);
	}

	private void OnDestroy()
	{
		CommandHandlers.UnregisterCommandHandlers(this);
	}
	
	private void Update()
	{
		if (enableFps)
		{
			// Instant frame rate from the smoothed frame time, for example 1 / 0.016 = 62.5,
			// floored to 62.
			fps.text = Mathf.FloorToInt(1.0f / Time.smoothDeltaTime).ToString();
		}
	}

	public void ClearCache()
	{
		// Starts clearing BestHTTP's response cache; the call returns without waiting for the
		// clear to finish.
		BestHTTP.Caching.HTTPCacheService.BeginClear();
	}

	/// <summary>
	/// The console calls this private instance wrapper, which forwards to the static
	/// ClearPlayerPrefs.
	/// </summary>
	[CommandHandler(Name = "ClearPlayerPrefs", Description = "Clearing player prefs")]
	private void ClearPlayerPrefsConsole()
	{
		ClearPlayerPrefs();
	}

	[CommandHandler(Name = "EnableSocnetLoginFailTest", Description = "Enable Socnet Login Fail Test")]
	private void EnableSocnetLoginFailTest()
	{
		SingletonMonoBehaviour<SocialNetwork>.instance.testLoginFail = true;
	}

	[CommandHandler(Name = "DisableSocnetLoginFailTest", Description = "Disable Socnet Login Fail Test")]
	private void DisableSocnetLoginFailTest()
	{
		SingletonMonoBehaviour<SocialNetwork>.instance.testLoginFail = false;
	}

	[CommandHandler(Name = "EnableBackentTestConnectionFail", Description = "Enable Backent Test Connection Fail")]
	private void EnableBackentTestConnectionFail()
	{
		SingletonMonoBehaviour<BackendConnectionSettings>.instance.testConnectionFail = true;
	}

	[CommandHandler(Name = "DisableBackentTestConnectionFail", Description = "Enable Backent Test Connection Fail")]
	private void DisableBackentTestConnectionFail()
	{
		SingletonMonoBehaviour<BackendConnectionSettings>.instance.testConnectionFail = false;
	}

	[CommandHandler(Name = "EnableTestSocketMessageFail", Description = "Enable Test Socket Message Fail")]
	private void EnableTestSocketMessageFail()
	{
		SingletonMonoBehaviour<BackendConnectionSettings>.instance.testSocketMessageFail = true;
	}

	[CommandHandler(Name = "DisableTestSocketMessageFail", Description = "Disable Test Socket Message Fail")]
	private void DisableTestSocketMessageFail()
	{
		SingletonMonoBehaviour<BackendConnectionSettings>.instance.testSocketMessageFail = false;
	}
	
	[CommandHandler(Name = "EnableBackendTestCommandsFail", Description = "Enable Backend Test Commands Fail")]
	private void EnableBackendTestCommandsFail()
	{
		SingletonMonoBehaviour<BackendConnectionSettings>.instance.testCommandsFail = true;
	}
	
	[CommandHandler(Name = "DisableBackendTestCommandsFail", Description = "Disable Backend Test Commands Fail")]
	private void DisableBackendTestCommandsFail()
	{
		SingletonMonoBehaviour<BackendConnectionSettings>.instance.testCommandsFail = false;
	}
	
	[CommandHandler(Name = "EnableGiftsFailTest", Description = "Enable gifts sending request failing")]
	private void EnableGiftsFailTest()
	{
		GiftsController.testGiftsFail = true;
	}
	
	/// <summary>
	/// Per its description, giftsPoolDelay is in seconds; these two commands set 1 s and 0.5 s.
	/// </summary>
	[CommandHandler(Name = "GiftsPool1", Description = "Sets gifts pool delay to 1s")]
	private void GiftsPool1()
	{
		SingletonMonoBehaviour<GameConfig>.instance.giftsPoolDelay = 1;
	}
	
	[CommandHandler(Name = "GiftsPool05", Description = "Sets gifts pool delay to 0.5s")]
	private void GiftsPool05()
	{
		SingletonMonoBehaviour<GameConfig>.instance.giftsPoolDelay = 0.5f;
	}
	
	/// <summary>
	/// Wipes every PlayerPrefs key except "auth_url", which is read first and written back. If it
	/// was unset, an empty string is written back.
	/// </summary>
	public static void ClearPlayerPrefs()
	{
		var authUrl = PlayerPrefs.GetString("auth_url");
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetString("auth_url", authUrl);
		Debug.Log("Clear player prefs");
	}
}
