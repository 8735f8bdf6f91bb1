/*
 * Gives static code somewhere to run Unity coroutines by lazily creating one hidden GameObject
 * that carries an empty MonoBehaviour and persists across scene loads, then passing start and stop
 * calls to it. It also tracks delayed callbacks in a dictionary keyed by delegate, so each
 * delegate has at most one pending run. A wrapper enumerator ends a coroutine at its first
 * exception and reports that exception.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace Mellemex.Utils
{
    public class CoroutinesHost
    {
        public static Coroutine StartCoroutine(IEnumerator coroutine)
        {
            return instance.StartCoroutine(coroutine);
        }

        public static Coroutine SafeStartCoroutine(IEnumerator enumerator, Action<Exception> onException)
        {
            return instance.StartCoroutine(SafeYield(enumerator, onException));
        }

        public static void StopAllCoroutines()
        {
            instance.StopAllCoroutines();
        }

        public static void StopCoroutine(Coroutine coroutine)
        {
            instance.StopCoroutine(coroutine);
        }

        public static void DelayedInvoke(float delay, Action func)
        {
            // Stopping any pending run of the same delegate first keeps Add from throwing on a
            // duplicate key. For example, calling DelayedInvoke(2, f) and then DelayedInvoke(5, f)
            // runs f once, about 5 seconds later.
            PreventDelayedInvoke(func);
            _delayedInvokes.Add(func, instance.StartCoroutine(DelayedInvokeCoroutine(delay, func)));
        }

        public static void PreventDelayedInvoke(Action func)
        {
            if (_delayedInvokes.ContainsKey(func))
            {
                instance.StopCoroutine(_delayedInvokes[func]);
                _delayedInvokes.Remove(func);
            }
        }

        /// <summary>
        /// Steps the enumerator by hand because a yield return cannot sit inside a try that has a
        /// catch. Only MoveNext and Current are guarded. On failure the exception is logged and
        /// passed to onException, which must not be null, and then the coroutine ends.
        /// </summary>
        public static IEnumerator SafeYield(IEnumerator enumerator, Action<Exception> onException)
        {
            while (true)
            {
                object current;
                try
                {
                    if (!enumerator.MoveNext())
                    {
                        break;
                    }
                    current = enumerator.Current;
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    onException(ex);
                    break;
                }
                yield return current;
            }
        }

        private static CoroutinesHostComponent instance
        {
            get
            {
                // Unity's == also reports a destroyed component as null, so a destroyed host is
                // replaced by a new one.
                if (_instance == null)
                {
                    GameObject go = new GameObject("CoroutinesHost");
                    _instance = go.AddComponent<CoroutinesHostComponent>();
                    GameObject.DontDestroyOnLoad(go);
                }
                return _instance;
            }
        }

        private static IEnumerator DelayedInvokeCoroutine(float delay, Action func)
        {
            yield return new WaitForSeconds(delay);

            func();

            // The entry is removed only after func returns.
            _delayedInvokes.Remove(func);
        }

        private static CoroutinesHostComponent _instance;

        private static Dictionary<Action, Coroutine> _delayedInvokes = new Dictionary<Action, Coroutine>();
    }

    public class CoroutinesHostComponent : MonoBehaviour { };
}
