// Stand-in for FMOD for Unity's RuntimeManager: with no audio device, events are created as instances that only keep their state, and one-shots play nothing.
using FMOD;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    public static class RuntimeManager
    {
        public static FMOD.Studio.System StudioSystem => default;

        public static FMOD.System CoreSystem => default;

        public static EventInstance CreateInstance(string path)
        {
            return EventInstance.Create();
        }

        public static EventInstance CreateInstance(EventReference eventReference)
        {
            return EventInstance.Create();
        }

        public static void PlayOneShot(string path, Vector3 position = default)
        {
        }

        public static void PlayOneShot(GUID guid, Vector3 position = default)
        {
        }

        public static void PlayOneShotAttached(string path, GameObject gameObject)
        {
        }

        public static void AttachInstanceToGameObject(EventInstance instance, Transform transform)
        {
            instance.set3DAttributes(transform.position.To3DAttributes());
        }

        public static VCA GetVCA(string path)
        {
            return default;
        }
    }
}
