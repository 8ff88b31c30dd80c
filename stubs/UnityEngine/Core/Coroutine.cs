// Stand-in for Unity's Coroutine, YieldInstruction, WaitForSeconds, WaitForSecondsRealtime, WaitUntil,
// WaitWhile and CustomYieldInstruction (UnityEngine): what a coroutine may yield, and the running
// coroutine itself, stepped by the player loop after Update.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>Resumes the coroutine once the given seconds of scaled time have passed.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    /// <summary>Yield instruction written by the game: waits while keepWaiting is true.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset()
        {
        }
    }

    /// <summary>A running coroutine of a MonoBehaviour.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_routine;
        internal readonly string m_methodName;
        internal bool m_finished;

        // What the routine waits for.
        object m_waitObject;
        int m_waitFrame;
        double m_waitUntilTime;
        Func<bool> m_waitDone;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_owner = owner;
            m_routine = routine;
            m_methodName = methodName;
        }

        internal void Stop() => m_finished = true;

        /// <summary>True when the awaited condition holds and the routine may run its next step.</summary>
        internal bool IsReady()
        {
            if (m_waitObject == null) return Time.frameCount > m_waitFrame;
            if (m_waitObject is WaitForSeconds) return Engine.ScaledTimeExact >= m_waitUntilTime - 1e-6;
            if (m_waitDone != null) return m_waitDone();
            return Time.frameCount > m_waitFrame;
        }

        /// <summary>Runs the routine to its next yield and records what it waits for.</summary>
        internal void Step()
        {
            bool more;
            try
            {
                more = m_routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more || m_finished)
            {
                m_finished = true;
                return;
            }
            SetWait(m_routine.Current);
        }

        void SetWait(object current)
        {
            m_waitObject = current;
            m_waitFrame = Time.frameCount;
            m_waitDone = null;
            switch (current)
            {
                case null:
                    return;
                case WaitForSeconds w:
                    m_waitUntilTime = Engine.ScaledTimeExact + w.m_Seconds;
                    return;
                case Coroutine c:
                    m_waitDone = () => c.m_finished;
                    return;
                case AsyncOperation op:
                    m_waitDone = () => op.isDone;
                    return;
                case CustomYieldInstruction custom:
                    m_waitDone = () => !custom.keepWaiting;
                    return;
                case IEnumerator nested:
                    Coroutine child = Engine.StartCoroutine(m_owner, nested, null);
                    m_waitDone = () => child.m_finished;
                    return;
            }
            // Other objects that report their own progress: keepWaiting, IsDone or isDone.
            Type t = current.GetType();
            PropertyInfo keep = t.GetProperty("keepWaiting", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (keep != null && keep.PropertyType == typeof(bool))
            {
                m_waitDone = () => !(bool)keep.GetValue(current);
                return;
            }
            PropertyInfo done = t.GetProperty("IsDone", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?? t.GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (done != null && done.PropertyType == typeof(bool))
            {
                m_waitDone = () => (bool)done.GetValue(current);
                return;
            }
            m_waitObject = null;
        }
    }
}
