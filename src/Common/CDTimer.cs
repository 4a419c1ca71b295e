/*
 * Runs countdown timers keyed by integer id on one component that is created at startup and
 * survives scene loads, and exposes them through static wrappers. Setting a timer stores a Timer
 * that holds a Clock, and it starts the tick coroutine if that coroutine is idle. Each tick
 * reduces every timer by the game time that actually passed and fires the clock's listeners at
 * intervals and at zero. It then removes finished ids and the ids queued in m_dlList. The
 * coroutine stops when the table is empty, so the next set restarts it.
 */
#region Using Directives

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CommonScripts.Common.Delegate;

#endregion

namespace CommonScripts.Common
{
    public class CDTimer : MonoBehaviour
    {
        #region Attributes

        /// <summary>
        /// Set by the first instance to wake; the static methods return early or warn while it is
        /// null.
        /// </summary>
        private static CDTimer _inst;

        /// <summary>
        /// Live timers by id, with one Timer per id that is reused when the id is set again.
        /// </summary>
        private Dictionary<int, Timer> m_diTimer = new Dictionary<int, Timer>();

        /// <summary>
        /// Ids waiting for removal, filled by the delete methods and by finished timers, and
        /// emptied after each tick's removals.
        /// </summary>
        private List<int> m_dlList = new List<int>();

        /// <summary>
        /// True while RunCDCount is running, so a second coroutine is never started.
        /// </summary>
        private bool m_bCDCounting;

        #endregion

        #region Methods

        /// <summary> Runs after the first scene has loaded </summary>
        [RuntimeInitializeOnLoadMethod]
        private static void Initialize()
        {
            // The component is added with the object, so its Awake sets the static instance during
            // this call.
            DontDestroyOnLoad(new GameObject("CDTimer", typeof(CDTimer)));
        }


        //------------------------------------------------------------------------

        #region MonoBehaviour Methods

        //------------------------------------------------------------------------

        /// <summary>
        /// Awake is called when the script instance is being loaded.
        /// </summary>
        private void Awake()
        {
            // A later instance leaves the first one in place.
            if (_inst != null)
            {
                return;
            }
            _inst = this;
        }

        /// <summary>
        /// OnDestroy
        /// </summary>
        private void OnDestroy()
        {
            m_bCDCounting = false;
            m_diTimer.Clear();
        }

        #endregion

        /// <summary>
        /// Deletion is deferred: the id is only removed at the end of the next tick, so a timer set
        /// again with this id before then is still dropped.
        /// </summary>
        public void DelCDTimer(int cdid)
        {
            lock (m_dlList)
            {
                m_dlList.Add(cdid);
            }
        }


        /// <summary>
        /// Same deferred deletion as DelCDTimer, skipped when no instance exists.
        /// </summary>
        public static void DelCdTimer(int cdId)
        {
            if (_inst == null)
            {
                return;
            }

            _inst.m_dlList.Add(cdId);
        }

        private void StartCDCount()
        {
            if (m_bCDCounting)
            {
                return;
            }
            m_bCDCounting = true;
            StartCoroutine(RunCDCount());
        }



        /// <summary>
        /// Each pass measures the game time spent waiting rather than assuming 0.01 s, so a wait
        /// that lasts a 16 ms frame subtracts 0.016 from every timer.
        /// </summary>
        private IEnumerator RunCDCount()
        {
            // Checked after removals, so the pass that empties the table ends the coroutine.
            while (m_diTimer.Count > 0)
            {
                float nowtime = Time.time;

                yield return new WaitForSeconds(0.01f);

                // A copy is walked, so a callback may set a new id. Finished timers are collected
                // and removed after the loop, because removing while enumerating throws.
                foreach (Timer timer in new List<Timer>(m_diTimer.Values))
                {
                    if (timer.DecreaseTime(Time.time - nowtime) <= 0)
                        m_dlList.Add(timer.m_CDID);
                }

                foreach (var cdId in m_dlList)
                {
                    m_diTimer.Remove(cdId);
                }

                m_dlList.Clear();
            }

            // Cleared so the next SetCdTimer starts a fresh coroutine.
            m_bCDCounting = false;
        }

        public static void SetCDTimer(int cdid, float time, float dis, CDClockEvent e = null)
        {
            if (_inst == null)
            {
                Debug.LogWarning(" Don't Have CDTimer instance!");
                return;
            }

            _inst.SetCdTimer(cdid, time, dis, e);
        }

        /// <summary>
        /// Setting an existing id replaces its clock, so listeners bound to the old clock are
        /// dropped and only e is attached. A new id gets a new Timer. Either way the tick loop
        /// starts if it is idle.
        /// </summary>
        public void SetCdTimer(int cdid, float time, float dis, CDClockEvent e = null)
        {
            if (m_diTimer.ContainsKey(cdid))
            {
                m_diTimer[cdid].SetTimer(cdid, time, dis, e);
            }
            else
            {
                Timer timer = new Timer();
                timer.SetTimer(cdid, time, dis, e);
                m_diTimer.Add(cdid, timer);
            }

            StartCDCount();
        }


        /// <summary>
        /// Returns false when the id has no timer; otherwise it unbinds e from the current clock.
        /// </summary>
        public bool RemoveCDEvent(int cdid, CDClockEvent e)
        {
            if (m_diTimer.ContainsKey(cdid))
            {
                m_diTimer[cdid].RemoveTimerEvent(e);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds e to the id's current clock; listeners do not carry over when the id is set again.
        /// </summary>
        public bool BindCDEvent(int cdid, CDClockEvent e)
        {
            if (m_diTimer.ContainsKey(cdid))
            {
                m_diTimer[cdid].SetTimerEvent(e);
                return true;
            }

            return false;
        }

        public static bool BindCdEvent(int cdid, CDClockEvent e)
        {
            if (_inst == null)
            {
                return false;
            }

            return _inst.BindCDEvent(cdid, e);
        }

        public static bool RemoveCdEvent(int cdid, CDClockEvent e)
        {
            if (_inst == null)
            {
                return false;
            }

            return _inst.RemoveCDEvent(cdid, e);
        }

        /// <summary>
        /// A deleted id stays in the table until the end of the next tick, and a callback fired at
        /// zero still finds its own id here.
        /// </summary>
        public bool CheckCD(int cdid)
        {
            return m_diTimer.ContainsKey(cdid);
        }

        public static bool CheckCd(int cdid)
        {
            if (_inst == null)
            {
                Debug.LogWarning(" Don't Have CDTimer instance!");
                return false;
            }
            return _inst.CheckCD(cdid);
        }

        #endregion

        #region Nested Classes



        public class Timer
        {
            public int m_CDID;

            private Clock _mClock;

            public void SetTimer(int cdid, float time, float dis, CDClockEvent e)
            {
                m_CDID = cdid;

                _mClock = new Clock(time, dis, e);
            }


            /// <summary>
            /// Subtracting float.MaxValue drives the time below zero, so listeners get the interval
            /// event (if one is set) and the zero event before the clock is released.
            /// </summary>
            public void DelTimer()
            {
                DecreaseTime(float.MaxValue);
                _mClock = null;
                m_CDID = 0;
            }

            /// <summary>
            /// Zero or less tells the tick loop to remove this id.
            /// </summary>
            public float DecreaseTime(float time)
            {
                Clock clock = _mClock;
                float left = clock.DecreaseTime(time);
                // A callback that set this id again gave it a new clock, whose time is what is left.
                return clock == _mClock ? left : _mClock.DecreaseTime(0f);
            }

            public void SetTimerEvent(CDClockEvent cdClockEvent)
            {
                if (_mClock == null)
                {
                    return;
                }
                _mClock.SetCDClockEvent(cdClockEvent);
            }

            public void RemoveTimerEvent(CDClockEvent cdClockEvent)
            {
                if (_mClock == null)
                {
                    return;
                }
                _mClock.RemoveCDClockEvent(cdClockEvent);
            }

            private class Clock
            {
                /// <summary>
                /// _mTimeNow is the time left, _mTimeOld is the time left at the last interval
                /// event, and _mDistance is the interval, where zero or less disables interval
                /// events.
                /// </summary>
                private float _mTimeNow;
                private float _mTimeOld;
                private float _mDistance;

                private event CDClockEvent ClockEvent;

                /// <summary>
                /// Listeners receive the time left, which can be below zero after the final step.
                /// </summary>
                private void OnCDClockEvent()
                {
                    if (ClockEvent != null) ClockEvent(_mTimeNow);
                }

                public void RemoveCDClockEvent(CDClockEvent e)
                {
                    if (e != null) ClockEvent -= e;
                }

                public void SetCDClockEvent(CDClockEvent e)
                {
                    if (e != null) ClockEvent += e;
                }

                //regist new
                public Clock(float time, float dis, CDClockEvent e)
                {
                    _mTimeNow = time;
                    _mTimeOld = time;
                    _mDistance = dis;
                    if (e != null) ClockEvent += e;
                }

                /// <summary>
                /// Example: with time 3 and dis 1, the interval event fires on the first call that
                /// takes the clock below 2, and then old is reset. So a long step still fires at
                /// most one interval event. At or below zero, the clock stops changing and fires
                /// nothing.
                /// </summary>
                public float DecreaseTime(float time)
                {
                    if (_mTimeNow > 0)
                    {
                        _mTimeNow -= time;
                        if (_mDistance > 0 && _mTimeOld - _mTimeNow > _mDistance)
                        {
                            OnCDClockEvent();
                            _mTimeOld = _mTimeNow;
                        }


                        // On the step that crosses zero, both events can fire, the interval one
                        // first.
                        if (_mTimeNow <= 0)
                        {
                            OnCDClockEvent();
                        }
                    }

                    return _mTimeNow;
                }
            }
        }

        #endregion
    }
}
