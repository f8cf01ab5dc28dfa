/*
 * Two helpers: a one-shot timer whose state is kept under one lock, and a preference store that
 * keeps strings and string lists as JSON in the foundation store under "Preference." plus the
 * caller's key.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Foundation.Core.BusinessLayer.DBManager;

namespace Foundation.Core.BusinessLayer.Utilities
{
    public interface ITimer : TeleCare.Hi.Services.ITimer
    {
    }

    /// <summary>
    /// A one-shot timer; intervals are in milliseconds.
    /// </summary>
    public class Timer : ITimer
    {
        /// <summary>
        /// Guards _timer and _callback. The tick handler takes it too, so starting, stopping and
        /// firing do not interleave.
        /// </summary>
        private readonly object _lock = new object();
        private System.Threading.Timer _timer;
        private Action _callback;

        public void StartTimer(long interval, Action callback)
        {
            lock (_lock)
            {
                _callback = callback;
                RestartTimer(interval);
            }
        }

        public void RestartTimer(long interval)
        {
            lock (_lock)
            {
                // Drops any running timer first, so at most one tick is pending.
                StopTimer();
                System.Threading.Timer timer = null;
                timer = new System.Threading.Timer(_ =>
                {
                    lock (_lock)
                    {
                        // A tick from a timer that was already stopped or replaced finds _timer
                        // changed and does nothing.
                        if (_timer != timer) return;
                        _timer.Dispose();
                        _timer = null;
                    }
                    // Runs outside the lock, so a long callback does not block StartTimer or
                    // StopTimer on other threads. _timer is already null here, so the callback may
                    // start a new timer.
                    _callback?.Invoke();
                });
                _timer = timer;
                // The infinite period makes it fire once; for example, 5000 fires once after five
                // seconds.
                timer.Change(interval, Timeout.Infinite);
            }
        }

        public void StopTimer()
        {
            lock (_lock)
            {
                _timer?.Dispose();
                _timer = null;
            }
        }

        public bool IsTimerRunning()
        {
            lock (_lock)
            {
                // Turns false once the tick begins, even while the callback is still running.
                return _timer != null;
            }
        }
    }

    public interface ISharedPreference
    {
        string GetValue(string key);
        void SetValue(string key, string value);
        List<string> GetValueAsList(string key);
        void SetValueAsList(string key, List<string> values);
        void ClearValue(string key);
    }

    /// <summary>
    /// Named values kept in the foundation store.
    /// </summary>
    public class SharedPreference : ISharedPreference
    {
        private readonly FoundationDataBase _dataBase;

        public SharedPreference(FoundationDataBase dataBase)
        {
            _dataBase = dataBase;
        }

        public string GetValue(string key)
        {
            return _dataBase.Get<string>("Preference." + key);
        }

        public void SetValue(string key, string value)
        {
            _dataBase.Set("Preference." + key, value);
        }

        public List<string> GetValueAsList(string key)
        {
            // A missing key gives a new empty list, never null.
            return _dataBase.Get("Preference." + key, new List<string>());
        }

        public void SetValueAsList(string key, List<string> values)
        {
            _dataBase.Set("Preference." + key, values);
        }

        public void ClearValue(string key)
        {
            _dataBase.Remove("Preference." + key);
        }
    }
}
