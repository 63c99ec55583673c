/*
 * Holds a current enum-like state with timing. SetState fires the exit then enter callbacks and
 * restarts the timers; UpdateState, called once per frame, adds frame time and reports the state
 * with its elapsed real and game time. Nothing is reported before the first SetState.
 */
using UnityEngine;

    /// <summary>
    /// The constraints on T are ones that enum types satisfy.
    /// </summary>
    [System.Serializable]
    public class SimpleStateMachine<T> where T : struct, System.IComparable, System.IConvertible, System.IFormattable
    {
        //-----------------------------------------------------------------------------

        public StateEnteredDelegate             StateEntered;
        public StateExitedDelegate              StateExited;
        public StateUpdatedDelegate             StateUpdated;

        /// <summary>
        /// Stays false until the first SetState, so that call always enters even when the state
        /// equals default(T), and no exit fires for the starting default.
        /// </summary>
        bool                                    m_initialised = false;

        T                                       m_state = default(T);
        float                                   m_stateStartTime = 0f;
        float                                   m_stateTotalDeltaTime = 0f;

        //-----------------------------------------------------------------------------

        public T State
        {
            get
            {
                return m_state;
            }
        }

        public float StateRealTime
        {
            get 
            {
                // Real time uses realtimeSinceStartup, which Time.timeScale does not affect,
                // whereas game time sums the scaled Time.deltaTime.
                return Time.realtimeSinceStartup - m_stateStartTime; 
            }
        }

        public float StateGameTime
        {
            get 
            { 
                return m_stateTotalDeltaTime; 
            }
        }

        //-----------------------------------------------------------------------------

        public void SetState(T state, bool allowReEntry = false)
        {
            // In state A, SetState(A) does nothing unless allowReEntry is true; then the exit
            // callback receives (A, A) and both timers restart.
            if (m_state.CompareTo(state) != 0 || !m_initialised || allowReEntry)
            {
                if (m_initialised && StateExited != null)
                    StateExited(m_state, state);

                m_initialised = true;
                m_state = state;
                m_stateStartTime = Time.realtimeSinceStartup;
                m_stateTotalDeltaTime = 0f;

                // The enter callback already sees the new State with both timers at zero.
                if (StateEntered != null)
                    StateEntered(m_state);
            }
        }

        public void ResetStartTime()
        {
            // Restarts both timers of the current state without leaving it.
            m_stateStartTime = Time.realtimeSinceStartup;
            m_stateTotalDeltaTime = 0f;
        }

        public void UpdateState()
        {
            // Time accumulates even before the first SetState, but SetState zeroes it, so game
            // time counts only frames since entering.
            m_stateTotalDeltaTime += Time.deltaTime;

            if (m_initialised)
            if (StateUpdated != null)
                StateUpdated(m_state, StateRealTime, StateGameTime);
        }

        //-----------------------------------------------------------------------------

        public delegate void StateEnteredDelegate(T state);
        public delegate void StateExitedDelegate(T state, T nextState);
        public delegate void StateUpdatedDelegate(T state, float stateRealTime, float stateGameTime);
    }
