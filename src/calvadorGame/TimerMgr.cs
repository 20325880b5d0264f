/*
 * Runs one-shot callbacks after a span of game time: Register creates a single TimerMgr GameObject
 * on first use and stores the timer by key, and each Update lowers every timer by Time.deltaTime
 * and fires it once it reaches zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace calvadorGame
{
    /// <summary>
    /// One-shot timers in game time, by key: registering a key that is still pending replaces it.
    /// </summary>
    public class TimerMgr : MonoBehaviour
    {
        class Timer
        {
            public float left;
            public Action callback;
        }

        static TimerMgr instance;
        readonly Dictionary<string, Timer> timers = new Dictionary<string, Timer>();

        public static void Register(string key, float seconds, Action callback)
        {
            if (instance == null)
            {
                instance = new GameObject("TimerMgr").AddComponent<TimerMgr>();
            }
            instance.timers[key] = new Timer { left = seconds, callback = callback };
        }

        void Update()
        {
            // Runs over a snapshot so callbacks may register timers. The identity check skips a
            // timer that an earlier callback in this pass replaced under the same key. With
            // 0.1-second frames, 0.25 seconds fires on the third Update.
            foreach (KeyValuePair<string, Timer> pair in new List<KeyValuePair<string, Timer>>(timers))
            {
                pair.Value.left -= Time.deltaTime;
                if (pair.Value.left <= 0 && timers[pair.Key] == pair.Value)
                {
                    timers.Remove(pair.Key);
                    pair.Value.callback();
                }
            }
        }
    }
}
