/*
 * Tracks time-limited "nice offers" of several types, each with a Unix finish time, and runs one
 * completion coroutine per type. The list starts from Initialize and grows from socket pushes.
 * Each push may open the offer dialog for a type seen for the first time, and then restarts the
 * timers. Timers raise onStarted when started and onCompleted when they run out or an offer is
 * removed, and OffersController listens to both. SetupDependencies is only needed for
 * TriggerOffer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Kiss.Config;
using Kiss.Network;
using Kiss.Network.Events;
using Kiss.UI;
using Kiss.UI.Dialogs;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class NiceOffersController : SingletonMonoBehaviour<NiceOffersController>
{
    public event Action<NiceOfferType> onStarted;
    public event Action<NiceOfferType> onCompleted;

    private BackendConnection _backendConnection;
    /// <summary>
    /// Active offers. Entries are added on socket pushes and removed only by RemoveOffer.
    /// </summary>
    private List<NiceOffersActive> _niceOffers = new List<NiceOffersActive>();
    private NiceOfferType _currentNiceOfferType;
    /// <summary>
    /// One entry per type that has ever had a timer. A null value means the timer finished or was
    /// stopped. The key stays, which keeps OnNiceOffersReceived from showing the dialog again for
    /// that type.
    /// </summary>
    private Dictionary<NiceOfferType, Coroutine> _timers = new Dictionary<NiceOfferType, Coroutine>();

    public void SetupDependencies(BackendConnection backendConnection)
    {
        _backendConnection = backendConnection;
    }

    /// <summary>
    /// Replaces the whole list, starts a timer for each offer, and then subscribes to later pushes
    /// through the static listener registry.
    /// </summary>
    public void Initialize(List<NiceOffersActive> data)
    {
        _niceOffers = data;
        CheckTimers();

        BackendConnection.AddEventsListener<NiceOffersAdded>(OnNiceOffersReceived);
    }

    public bool CheckActive(NiceOfferType type)
    {
        // none means "any of goldRush, roomMaster or superStyle has time left".
        if (type == NiceOfferType.none)
        {
            var isActive =
                GetLeftTimer(NiceOfferType.goldRush) > 0 ||
                GetLeftTimer(NiceOfferType.roomMaster) > 0 ||
                GetLeftTimer(NiceOfferType.superStyle) > 0;
            
            return isActive;
        }

        return GetLeftTimer(type) > 0;
    }

    /// <summary>
    /// Gives the seconds left, clamped at zero. For example, with finishTime 1000 and now 940 the
    /// result is 60. With now 1010 the raw value is -10, so it returns 0. A missing offer also
    /// returns 0.
    /// </summary>
    public int GetLeftTimer(NiceOfferType type)
    {
        var offer = _niceOffers.Find(x => x.type == type);
        var result = 0;

        if (offer != null)
        {
            result = (int) offer.finishTime - (int) DateUtils.TimeNowUnixTimestamp();
        }

        return result > 0 ? result : 0;
    }

    public void RemoveOffer(NiceOfferType type)
    {
        var offer = _niceOffers.Find(x => x.type == type);
        if (offer != null)
        {
            _niceOffers.Remove(offer);
        }

        // onCompleted fires here only if that type's timer was still running. A timer that already
        // finished has raised it before.
        var coroutine =_timers[type];
        if (coroutine != null)
        {
            CoroutinesHost.StopCoroutine(coroutine);
            if (onCompleted != null) onCompleted(type);
            _timers[type] = null;
        }
    }

    public void TriggerOffer()
    {
        // Sent without a progress state, and the response is not read.
        _backendConnection.SendServerRequestAsync<NiceOfferTriggerRequest, Newtonsoft.Json.Linq.JObject>(new NiceOfferTriggerRequest());
    }

    public void SetNiceOfferType(NiceOfferType value)
    {
        _currentNiceOfferType = value;
    }

    public NiceOfferType GetNiceOfferType()
    {
        return _currentNiceOfferType;
    }

    /// <summary>
    /// For each offer, in list order, this raises onStarted and stops any timer already running for
    /// that type, so there is at most one per type. It then starts a new timer that waits the
    /// current time left.
    /// </summary>
    private void CheckTimers()
    {
        var types = _niceOffers.Select(x => x.type);
        foreach (var type in types)
        {
            if (onStarted != null) onStarted(type);
            if (_timers.ContainsKey(type) && _timers[type] != null)
            {
                CoroutinesHost.StopCoroutine(_timers[type]);
            }
            _timers[type] = CoroutinesHost.StartCoroutine(CompleteTimer(type));
        }
    }

    private void OnNiceOffersReceived(NiceOffersAdded data)
    {
        foreach (var item in data.offers)
        {
            if (!_niceOffers.Contains(item))
            {
                _niceOffers.Add(item);
            }
        }
        
        // This has to run before CheckTimers, which gives every type a _timers key. Only the first
        // offer whose type has never had a timer opens the dialog, and its type is stored first.
        foreach (var item in _niceOffers)
        {
            if (!_timers.ContainsKey(item.type))
            {
                SetNiceOfferType(item.type);
                KissUI.instance.ShowDialogImmediately<NiceOffersDialog>("fromSocket");
                break;
            }
        }

        CheckTimers();
    }

    /// <summary>
    /// The wait is read once, at start. A finish time that changes later does not stretch or
    /// shorten the wait.
    /// </summary>
    private IEnumerator CompleteTimer(NiceOfferType type)
    {
        yield return new WaitForSeconds(GetLeftTimer(type));
        if (onCompleted != null) onCompleted(type);
        _timers[type] = null;
    }
}
