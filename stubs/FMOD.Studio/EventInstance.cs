// Stand-in for FMOD Studio's EventInstance (a handle to a sound event; keeps state, makes no sound).
using System.Collections.Generic;

namespace FMOD.Studio
{
    public struct EventInstance
    {
        private class State
        {
            public bool playing;
            public Dictionary<string, float> parameters = new Dictionary<string, float>();
        }

        private State state;

        internal static EventInstance Create()
        {
            return new EventInstance { state = new State() };
        }

        /// <summary>
        /// FMOD's start returns a RESULT; this returns nothing and ignores a default handle without
        /// an error.
        /// </summary>
        public void start()
        {
            if (state != null)
            {
                state.playing = true;
            }
        }

        public void setParameterValue(string name, float value)
        {
            if (state != null)
            {
                state.parameters[name] = value;
            }
        }

        public void stopReleaseClear(STOP_MODE mode)
        {
            if (state != null)
            {
                state.playing = false;
                state.parameters.Clear();
            }
        }
    }
}
