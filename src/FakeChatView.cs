/*
 * Simulates a chat panel for the offline room: a coroutine raises a fake message counter at random
 * intervals, while the panel shows the player's current kiss count and how many kisses open the
 * chat. Initialized stops old coroutines, subscribes to the offline room controller and profile
 * events, loads localized templates, fills the texts and starts the fake chat if the object is
 * active. OnEnable resubscribes and restarts the chat, and OnDisable stops it. When the controller
 * prepares an exit, a per-second countdown replaces the kiss goal text, and the exit event itself
 * hides the panel.
 */
using System.Collections;
using Kiss;
using Kiss.Stats;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class FakeChatView : MonoBehaviour
{
    [SerializeField] private Text _messageCounter;
    [SerializeField] private TextWithImages _kissMaxAmountText;
    [SerializeField] private TextWithImages _kissCurrentAmountText;

    /// <summary>
    /// Handles kept so Clear can stop the fake chat loop and the exit countdown.
    /// </summary>
    private Coroutine _chatCoroutine;
    private Coroutine _exitDelayCoroutine;
    /// <summary>
    /// Localized templates; in the two kiss texts the {amount} placeholder is replaced with a
    /// number when shown.
    /// </summary>
    private string _kissesCountText;
    private string _kissesMaxCountText;
    private string _totalChatMessageTitle;
    private string _exitRoomDelayText;

    /// <summary>
    /// Fake messages shown so far; Clear resets it to zero, so each Initialized or disable/enable
    /// cycle starts counting anew.
    /// </summary>
    private int _messageCount;
    /// <summary>
    /// Kisses needed to open the chat, read from the offline room config; if that config is null it
    /// keeps its previous value (0 at first).
    /// </summary>
    private int _kissMaxAmount;

    public void Initialized()
    {
        // Stops coroutines left from a previous run and zeroes the counter before anything is
        // restarted.
        Clear();

        SubscribeEvents();

        if(SingletonMonoBehaviour<Kiss.Config.GameConfig>.instance.offlineRoomConfig != null)
        {
            _kissMaxAmount = SingletonMonoBehaviour<Kiss.Config.GameConfig>.instance.offlineRoomConfig.minkiss;
        }

        Kiss.Utils.LocalizationData data = Kiss.Utils.LocalizationData.instance;
        _kissesCountText = data.GetString("unity_offline_room_chat_amount", "You now have {amount}:kisses:");
        _totalChatMessageTitle = data.GetString("unity_offline_room_chat_title", "Total Chat Messages");
        _kissesMaxCountText = data.GetString("unity_offline_room_chat_desc", "Get {amount}:kisses: kisses to open chat!");
        _exitRoomDelayText = data.GetString("unity_offline_room_change", "Room change after:");

        // Example: with minkiss 50 the goal text becomes the template with {amount} replaced by
        // "50".
        _kissMaxAmountText.textWithImages = _kissesMaxCountText.Replace("{amount}", _kissMaxAmount.ToString());

        SetCountMessagesText();
        UpdateKissesAmount();

        // Unity cannot start a coroutine on an inactive object; in that case OnEnable starts the
        // chat when the panel is shown.
        if(this.gameObject.activeInHierarchy)
        {
            StartFakeChat();
        }      
    }

    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
    }

    private void OnOfflineRoomExit()
    {
        SetActive(false);
    }

    /// <summary>
    /// Called by the controller with the number of seconds left before the room changes.
    /// </summary>
    private void OnOfflineRoomExitPrepare(int delay)
    {
        _exitDelayCoroutine = StartCoroutine(OnOfflineRoomExitRoutine(delay));
    }

    private IEnumerator OnOfflineRoomExitRoutine(int delay)
    {
        // Unsubscribes from kiss changes so the current-amount line, cleared below, stays empty
        // during the countdown.
        if(ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile != null)
        {
            var profile = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile;
            profile.onKissesCountChanged -= OnKissesCountChanged;
        }

        _kissCurrentAmountText.textWithImages = string.Empty;

        // Counts down inclusively: delay 3 shows 3, 2, 1, 0, one per second, so the loop lasts
        // delay + 1 seconds.
        for (int i = delay; i >= 0; i--)
        {
           _kissMaxAmountText.textWithImages = string.Format("{0} <b>{1}</b>", _exitRoomDelayText.ToUpper(), i);
            yield return new WaitForSeconds(1f);
        }
    }

    private void SubscribeEvents()
    {
        // Removing each handler before adding it keeps it from being registered twice when
        // Initialized and OnEnable both subscribe.
        SingletonMonoBehaviour<OfflineRoomController>.instance.onOfflineRoomExit -= OnOfflineRoomExit;
        SingletonMonoBehaviour<OfflineRoomController>.instance.onOfflineRoomExit += OnOfflineRoomExit;

        SingletonMonoBehaviour<OfflineRoomController>.instance.onOfflineRoomExitPrepare -= OnOfflineRoomExitPrepare;
        SingletonMonoBehaviour<OfflineRoomController>.instance.onOfflineRoomExitPrepare += OnOfflineRoomExitPrepare;

        if (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile != null)
        {
            var profile = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile;
            profile.onKissesCountChanged -= OnKissesCountChanged;
            profile.onKissesCountChanged += OnKissesCountChanged;
        }
    }

    /// <summary>
    /// Runs on every activation, including the first one.
    /// </summary>
    private void OnEnable()
    {
        SubscribeEvents();
        StartFakeChat();
    }

    /// <summary>
    /// Stops both coroutines and resets the counter; only the exit handler is unsubscribed here,
    /// while the prepare and kiss handlers stay registered.
    /// </summary>
    private void Clear()
    {
        _messageCount = 0;
        SingletonMonoBehaviour<OfflineRoomController>.instance.onOfflineRoomExit -= OnOfflineRoomExit;

        if (_chatCoroutine != null)
            StopCoroutine(_chatCoroutine);

        if (_exitDelayCoroutine != null)
            StopCoroutine(_exitDelayCoroutine);
    }

    private void OnDisable()
    {
        Clear();
    }

    private void StartFakeChat()
    {
        _chatCoroutine = StartCoroutine(FakeChatCoroutine());
    }    

    /// <summary>
    /// The first fake message arrives after 10 seconds and each later one after 3 to 13 seconds,
    /// since Random.value lies in [0, 1].
    /// </summary>
    private IEnumerator FakeChatCoroutine()
    {
        var time = 10f;
        while (true)
        {
            yield return new WaitForSeconds(time);
            time = Random.value * 10 + 3;
            _messageCount += 1;

            SetCountMessagesText();
        }
    }

    /// <summary>
    /// Example: title "Total Chat Messages" and count 4 give "Total Chat Messages 4".
    /// </summary>
    private void SetCountMessagesText()
    {
        _messageCounter.text = _totalChatMessageTitle + " " + _messageCount;
    }

    void OnKissesCountChanged()
    {
        UpdateKissesAmount();
    }

    /// <summary>
    /// Does nothing when no profile is loaded, leaving the previous text in place.
    /// </summary>
    void UpdateKissesAmount()
    {
        if (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile != null)
        {
            _kissCurrentAmountText.textWithImages = _kissesCountText.Replace("{amount}", ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.kissesCount.ToString());
        }
    }
}
