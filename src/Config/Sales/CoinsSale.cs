/*
 * Holds a timed coin sale read from config and, once started, waits for its end to refresh the
 * payment packs and notify listeners. Initialize must run after deserialization. It converts the
 * raw finish_time integer into finishTime, which isActive compares with the local clock, and
 * starts FinishCoroutine.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using UnityEngine;
using Mellemex.Utils;
using Kiss.IAP;
using Kiss.Utils;

namespace Kiss.Config.Sales
{
    [DataContract]
    [System.Serializable]
    public class CoinsSale
    {
        /// <summary>
        /// Stays default(DateTime) until Initialize runs, so isActive is false before then.
        /// </summary>
        public DateTime finishTime { get; private set; }
        [DataMember]
        public string type;
        [DataMember(Name = "finish_time")]
        public int _finishTime { get; private set; }
        [DataMember]
        public int percent { get; private set; }
        public bool isActive
        {
            get
            {
                return DateTime.Compare(finishTime, DateTime.Now) > 0;
            }
        }

        public Action onFinished;

        public void Initialize()
        {
            finishTime = DateUtils.ConvertToDateTime(_finishTime);
            CoroutinesHost.StartCoroutine(FinishCoroutine());
        }

        IEnumerator FinishCoroutine()
        {
            // Waits the whole seconds left plus one. For example, 10.7 s left gives (int)10.7 + 1
            // = 11 s, so the pack refresh comes after the finish moment.
            yield return new WaitForSeconds((int)(finishTime - DateTime.Now).TotalSeconds + 1);
            yield return SingletonMonoBehaviour<MobilePayments>.instance.UpdatePacks();
            if(onFinished != null)
                onFinished();
        }
    }
}
