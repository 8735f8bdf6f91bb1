/*
 * Handles the offline room mode, where kisses and answers arrive as backend events and are turned
 * into a delayed dialog and callbacks. SetupDependencies must run before Initialize, because
 * Initialize registers the listeners on the stored connection. The enabled flag is set from config
 * at Initialize and cleared when the server sends the exit event. The exit also moves the game
 * room controller to the room id the server sends.
 */
using System;
using System.Collections;
using Kiss.Config;
using Kiss.Network;
using Kiss.Network.Events;
using Kiss.Room;
using Kiss.UI;
using Kiss.UI.Dialogs;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss
{
    public class OfflineRoomController : SingletonMonoBehaviour<OfflineRoomController>
    {
        /// <summary>
        /// Seconds to wait after a kiss event before its dialog opens.
        /// </summary>
        public const float kissDelay = 3.75f;

        public bool offlineRoomEnabled
        {
            get { return _offlineRoomEnabled; }
        }

        public Action<PlayerAnswer> onKissAnswered;
        public Action onOfflineRoomExit;
        public Action<int> onOfflineRoomExitPrepare;

        private bool _offlineRoomEnabled;
        private BackendConnection _backendConnection;
        private IRoomController _gameRoomController;
        private Coroutine _showCoroutine;

        /// <summary>
        /// Sent without a progress state, and the server response is not read.
        /// </summary>
        public void AnswerMePlayer(PlayerAnswer answer, ulong userId)
        {
            _backendConnection.SendServerRequestAsync<OfflineRoomAnswerRequest, Newtonsoft.Json.Linq.JObject>(new OfflineRoomAnswerRequest(answer, userId));
        }

        public void SetupDependencies(BackendConnection backendConnection, IRoomController gameRoomController)
        {
            _backendConnection = backendConnection;
            _gameRoomController = gameRoomController;
        }

        public void Initialize()
        {
            // Without an offline room config the flag keeps its previous value, which is false on
            // a fresh instance.
            if (GameConfig.instance.offlineRoomConfig != null)
            {
                _offlineRoomEnabled = GameConfig.instance.offlineRoomConfig.active;
            }

            _backendConnection.AddListener<OfflineRoomKissReceived>(KissReceived);
            _backendConnection.AddListener<OfflineRoomKissAnswered>(KissAnswered);
            _backendConnection.AddListener<OfflineRoomKissExitPrepare>(OfflineRoomExitPrepare);
            _backendConnection.AddListener<OfflineRoomKissExit>(OfflineRoomExit);
        }

        private void OfflineRoomExitPrepare(OfflineRoomKissExitPrepare data)
        {
            if (onOfflineRoomExitPrepare != null) onOfflineRoomExitPrepare(data.delay);
        }

        /// <summary>
        /// The flag is cleared before the room change and the callback, so handlers called from
        /// them already see the mode as off.
        /// </summary>
        private void OfflineRoomExit(OfflineRoomKissExit data)
        {
            _offlineRoomEnabled = false;
            _gameRoomController.OnRoomChanged(new RoomChanged(data.roomId, false));
            if (onOfflineRoomExit != null) onOfflineRoomExit();
        }

        private void KissAnswered(OfflineRoomKissAnswered data)
        {
            // Only the value 1 maps to Yes. Any other value is treated as No.
            var answer = data.answer == 1 ? PlayerAnswer.Yes : PlayerAnswer.No;
            if (onKissAnswered != null) onKissAnswered(answer);
        }

        /// <summary>
        /// A new kiss cancels a dialog that is still waiting, so a burst of kisses opens only the
        /// last one, kissDelay after it arrived.
        /// </summary>
        private void KissReceived(OfflineRoomKissReceived data)
        {
            if (_showCoroutine != null) StopCoroutine(_showCoroutine);
            _showCoroutine = StartCoroutine(ShowOfflineKissDialog(data));
        }

        IEnumerator ShowOfflineKissDialog(OfflineRoomKissReceived data)
        {
            yield return new WaitForSeconds(kissDelay);
            KissUI.instance.ShowDialogImmediately<OfflineKissDialog>(data);
        }
    }
}
