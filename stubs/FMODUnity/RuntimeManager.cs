// Stand-in for FMOD for Unity's RuntimeManager (no sound device; one-shots make no sound).
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    public static class RuntimeManager
    {
        public static void PlayOneShot(string eventPath, Vector3 position)
        {
        }

        public static EventInstance CreateInstance(string path)
        {
            return EventInstance.Create();
        }

        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform, Vector3 offset)
        {
        }
    }
}
