// Stand-in for FMOD for Unity's StudioEventEmitter (keeps playing state and parameters; no sound device).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FMODUnity
{
    public class StudioEventEmitter : MonoBehaviour
    {
        [NonSerialized] private bool playing;
        [NonSerialized] private Dictionary<string, float> parameters;

        /// <summary>
        /// Only sets a flag; FMOD's emitter creates and starts an event instance.
        /// </summary>
        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        public bool IsPlaying()
        {
            return playing;
        }

        public void SetParameter(string name, float value)
        {
            if (parameters == null)
            {
                parameters = new Dictionary<string, float>();
            }
            parameters[name] = value;
        }
    }
}
