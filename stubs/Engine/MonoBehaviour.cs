// Stand-in for Unity's engine: MonoBehaviour, coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutineCore(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.Find(GetType(), methodName, value == null ? -1 : 1);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }) as IEnumerator;
            return StartCoroutineCore(routine, methodName);
        }

        Coroutine StartCoroutineCore(IEnumerator routine, string methodName)
        {
            if (routine == null)
            {
                return null;
            }
            if (m_gameObject == null || !m_gameObject.activeInHierarchy || m_destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine, methodName);
            Coroutine.s_all.Add(c);
            c.Resume();
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Coroutine.s_all.ToArray())
            {
                if (c.m_owner == this && c.m_routine == routine)
                {
                    c.Stop();
                }
            }
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.m_owner == this)
            {
                routine.Stop();
            }
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in Coroutine.s_all.ToArray())
            {
                if (c.m_owner == this && c.m_methodName == methodName)
                {
                    c.Stop();
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Coroutine.s_all.ToArray())
            {
                if (c.m_owner == this)
                {
                    c.Stop();
                }
            }
        }

        public void Invoke(string methodName, float time)
        {
            EngineLoop.s_invokes.Add(new EngineLoop.InvokeEntry { owner = this, method = methodName, at = Time.time + time });
        }

        public void CancelInvoke()
        {
            EngineLoop.s_invokes.RemoveAll(e => e.owner == this);
        }

        public void CancelInvoke(string methodName)
        {
            EngineLoop.s_invokes.RemoveAll(e => e.owner == this && e.method == methodName);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_until;

        public WaitForSecondsRealtime(float time)
        {
            m_until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < m_until; }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        Func<bool> m_predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !m_predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        Func<bool> m_predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return m_predicate(); }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_done;
        internal float m_progress;
        bool m_allow = true;

        public bool isDone
        {
            get { return m_done || Poll(); }
        }

        protected virtual bool Poll()
        {
            return false;
        }

        public float progress
        {
            get { return m_done ? 1f : m_progress; }
        }

        /// <summary>
        /// Nothing in this class reads the flag. In Unity, while it is false, progress stops at 0.9
        /// and isDone stays false.
        /// </summary>
        public bool allowSceneActivation
        {
            get { return m_allow; }
            set { m_allow = value; }
        }

        protected internal void Complete()
        {
            if (m_done)
            {
                return;
            }
            m_done = true;
            m_progress = 1f;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait
        {
            Frame,
            Seconds,
            EndOfFrame,
            Fixed,
            Child,
            Async
        }

        internal static List<Coroutine> s_all = new List<Coroutine>();

        internal MonoBehaviour m_owner;
        internal IEnumerator m_routine;
        internal string m_methodName;
        internal bool m_done;
        internal bool m_finished;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal Wait m_wait;
        internal object m_waitObj;
        internal float m_resumeAt;
        internal int m_yieldFrame;
        internal int m_yieldPass;
        List<Coroutine> m_waiters;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_owner = owner;
            m_routine = routine;
            m_methodName = methodName;
            m_stack.Push(routine);
        }

        internal bool OwnerAlive
        {
            get { return !Object.IsNull(m_owner) && m_owner.m_gameObject != null && m_owner.m_gameObject.activeInHierarchy; }
        }

        internal void Stop()
        {
            m_done = true;
        }

        void Finish()
        {
            m_done = true;
            m_finished = true;
            if (m_waiters == null)
            {
                return;
            }
            foreach (Coroutine w in m_waiters)
            {
                if (!w.m_done && w.m_wait == Wait.Child && w.m_waitObj == this)
                {
                    w.Resume();
                }
            }
            m_waiters = null;
        }

        internal void Resume()
        {
            while (true)
            {
                if (m_done)
                {
                    return;
                }
                if (!OwnerAlive)
                {
                    m_done = true;
                    return;
                }
                IEnumerator top = m_stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, m_owner);
                    more = false;
                }
                if (m_done)
                {
                    return;
                }
                if (!more)
                {
                    m_stack.Pop();
                    if (m_stack.Count == 0)
                    {
                        Finish();
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    m_stack.Push((IEnumerator)y);
                    continue;
                }
                var child = y as Coroutine;
                if (child != null)
                {
                    if (child.m_finished)
                    {
                        continue;
                    }
                    if (child.m_waiters == null)
                    {
                        child.m_waiters = new List<Coroutine>();
                    }
                    child.m_waiters.Add(this);
                    SetWait(Wait.Child, child);
                    return;
                }
                if (y is WaitForSeconds)
                {
                    SetWait(Wait.Seconds, y);
                    m_resumeAt = Time.time + ((WaitForSeconds)y).m_Seconds;
                }
                else if (y is WaitForEndOfFrame)
                {
                    SetWait(Wait.EndOfFrame, y);
                }
                else if (y is WaitForFixedUpdate)
                {
                    SetWait(Wait.Fixed, y);
                }
                else if (y is AsyncOperation)
                {
                    SetWait(Wait.Async, y);
                }
                else
                {
                    SetWait(Wait.Frame, y);
                }
                return;
            }
        }

        void SetWait(Wait w, object o)
        {
            m_wait = w;
            m_waitObj = o;
            m_yieldFrame = Time.frameCount;
            m_yieldPass = s_pass;
        }

        static int s_pass;

        internal static void RunPass(Wait phase)
        {
            s_pass++;
            foreach (Coroutine c in s_all.ToArray())
            {
                if (c.m_done || c.m_yieldPass == s_pass)
                {
                    continue;
                }
                if (!c.OwnerAlive)
                {
                    c.m_done = true;
                    continue;
                }
                bool ready;
                switch (c.m_wait)
                {
                    case Wait.Frame:
                        ready = phase == Wait.Frame && c.m_yieldFrame < Time.frameCount;
                        break;
                    case Wait.Seconds:
                        ready = phase == Wait.Frame && c.m_yieldFrame < Time.frameCount && Time.time >= c.m_resumeAt;
                        break;
                    case Wait.Async:
                        ready = phase == Wait.Frame && ((AsyncOperation)c.m_waitObj).isDone;
                        break;
                    case Wait.Child:
                        ready = ((Coroutine)c.m_waitObj).m_finished;
                        break;
                    default:
                        ready = c.m_wait == phase;
                        break;
                }
                if (ready)
                {
                    c.Resume();
                }
            }
            s_all.RemoveAll(c => c.m_done);
        }
    }
}
