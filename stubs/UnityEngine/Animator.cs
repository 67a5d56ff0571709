// Stand-in for UnityEngine.Animator: keeps its parameters and state; nothing is animated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        [NonSerialized] private Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] private AnimatorStateInfo state;
        public float speed = 1f;

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) && v is float f ? f : 0f;
        public void SetTrigger(string name) => parameters[name] = true;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return state;
        }

        /// <summary>
        /// Ignores layer; normalizedTime stays as Play set it, while Unity advances it.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            state = new AnimatorStateInfo { fullPathHash = stateNameHash, normalizedTime = normalizedTime };
        }
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash;
        public float normalizedTime;
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] public bool isPlaying;

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        /// <summary>
        /// False right after Stop here; Unity's IsAlive stays true while particles remain.
        /// </summary>
        public bool IsAlive() => isPlaying;
    }

    public class TrailRenderer : Component
    {
        public bool enabled = true;
    }

    public class Camera : Behaviour
    {
        public float farClipPlane = 1000f;

        public static Camera main
        {
            get
            {
                foreach (Camera c in Engine.FindObjects<Camera>())
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }
    }
}
