// Stand-in for UnityEngine coroutines (Unity engine, not available here): YieldInstruction, WaitForSeconds, WaitForEndOfFrame, Coroutine and their scheduler.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> s_all = new List<Coroutine>();
        enum Wait { Frame, Seconds, EndOfFrame, Child, Poll }

        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal bool m_done;
        Wait m_wait;
        int m_frame;
        double m_until;
        object m_on;
        Coroutine m_waiter;

        Coroutine() { }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { m_owner = owner, m_routine = routine };
            owner.m_coroutines.Add(c);
            s_all.Add(c);
            c.Step();
            return c;
        }

        internal void Stop()
        {
            m_done = true;
            m_owner.m_coroutines.Remove(this);
        }

        void Step()
        {
            while (!m_done)
            {
                bool more;
                try { more = m_routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; }
                if (m_done) return;
                if (!more) { Finish(); return; }
                object y = m_routine.Current;
                m_frame = EngineHost.s_frame;
                m_on = null;
                if (y is IEnumerator e2) y = Start(m_owner, e2);
                if (y is Coroutine child)
                {
                    if (child.m_done) continue;
                    m_wait = Wait.Child; m_on = child; child.m_waiter = this;
                }
                else if (y is WaitForSeconds w) { m_wait = Wait.Seconds; m_until = EngineHost.s_time + w.m_seconds - 1e-7; }
                else if (y is WaitForEndOfFrame) m_wait = Wait.EndOfFrame;
                else if (y is WWW || y is AsyncOperation) { m_wait = Wait.Poll; m_on = y; }
                else m_wait = Wait.Frame;
                return;
            }
        }

        void Finish()
        {
            Stop();
            Coroutine w = m_waiter;
            if (w != null && !w.m_done && w.m_on == this) w.Step();
        }

        bool Ready(bool endOfFrame)
        {
            if (endOfFrame || m_wait == Wait.EndOfFrame) return endOfFrame && m_wait == Wait.EndOfFrame;
            if (m_wait == Wait.Child) return ((Coroutine)m_on).m_done;
            if (EngineHost.s_frame <= m_frame) return false;
            if (m_wait == Wait.Seconds) return EngineHost.s_time >= m_until;
            if (m_wait == Wait.Poll) return m_on is WWW www ? www.isDone : ((AsyncOperation)m_on).isDone;
            return true;
        }

        // Resumes, once each, the coroutines that were waiting when the phase began.
        internal static void RunPhase(bool endOfFrame)
        {
            int n = s_all.Count;
            for (int i = 0; i < n; i++)
            {
                Coroutine c = s_all[i];
                if (c.m_done) continue;
                if (c.m_owner.m_destroyed || !c.m_owner.m_go.Live) c.Stop();
                else if (c.Ready(endOfFrame)) c.Step();
            }
        }
    }
}
