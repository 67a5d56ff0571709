// Stand-in for UnityEngine.MonoBehaviour, coroutines and ScriptableObject (plain .NET replacement).
using System;
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.stopped = true;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Engine.coroutines.ForEach(c => { if (c.routine == routine) c.stopped = true; });
        }

        public void StopAllCoroutines()
        {
            Engine.coroutines.ForEach(c => { if (c.owner == this) c.stopped = true; });
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(new Engine.PendingInvoke { owner = this, method = methodName, due = Time.time + time });
        }

        public void CancelInvoke()
        {
            Engine.invokes.RemoveAll(i => i.owner == this);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        }
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeAt;
        internal Coroutine waitFor;
        internal bool stopped;
        internal bool done;
        internal int frame;
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            // Only the constructor runs here, while Unity's CreateInstance also calls Awake and
            // OnEnable on the new instance.
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }
}
