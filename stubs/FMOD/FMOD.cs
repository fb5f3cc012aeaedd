// Stand-in for the FMOD Studio for Unity plug-in (FMOD, FMOD.Studio, FMODUnity): not FMOD's code. There is
// no sound device: buses keep their volume, event instances keep their parameters and started state until
// released, and one-shots are recorded.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FMOD
{
    public enum RESULT { OK, ERR_INVALID_HANDLE }
}

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    internal class EventState
    {
        public string path;
        public bool playing;
        public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
    }

    public struct EventInstance
    {
        internal EventState state;
        public RESULT start() { if (state == null) return RESULT.ERR_INVALID_HANDLE; state.playing = true; return RESULT.OK; }
        public RESULT stop(STOP_MODE mode) { if (state == null) return RESULT.ERR_INVALID_HANDLE; state.playing = false; return RESULT.OK; }
        /// <summary>Frees the instance (FMOD frees it once it has stopped; nothing plays here, so at once).</summary>
        public RESULT release() { if (state == null) return RESULT.ERR_INVALID_HANDLE; FMODUnity.RuntimeManager.instances.Remove(state); return RESULT.OK; }
        public RESULT setParameterValue(string name, float value) { if (state == null) return RESULT.ERR_INVALID_HANDLE; state.parameters[name] = value; return RESULT.OK; }
        /// <summary>
        /// A parameter never set here gives 0 and ERR_INVALID_HANDLE, where FMOD returns OK with
        /// the parameter's default value.
        /// </summary>
        public RESULT getParameterValue(string name, out float value)
        {
            value = 0f;
            return state != null && state.parameters.TryGetValue(name, out value) ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }
    }

    public struct Bus
    {
        internal string path;
        public RESULT setVolume(float volume) { FMODUnity.RuntimeManager.volumes[path] = volume; return RESULT.OK; }
        public RESULT getVolume(out float volume)
        {
            if (!FMODUnity.RuntimeManager.volumes.TryGetValue(path, out volume)) volume = 1f;
            return RESULT.OK;
        }
        public RESULT stopAllEvents(STOP_MODE mode)
        {
            foreach (EventState e in FMODUnity.RuntimeManager.instances)
                if (e.path.StartsWith(FMODUnity.RuntimeManager.BusOf(path))) e.playing = false;
            return RESULT.OK;
        }
    }
}

namespace FMODUnity
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class EventRefAttribute : PropertyAttribute { }

    public static class RuntimeManager
    {
        internal static readonly Dictionary<string, float> volumes = new Dictionary<string, float>();
        internal static readonly List<FMOD.Studio.EventState> instances = new List<FMOD.Studio.EventState>();
        internal static readonly List<string> oneShots = new List<string>();

        static RuntimeManager() { Engine.resetters.Add(() => { volumes.Clear(); instances.Clear(); oneShots.Clear(); }); }

        /// <summary>"bus:/Music" holds the events under "event:/Music"; the master bus "bus:/" holds all.</summary>
        internal static string BusOf(string busPath) { return "event:/" + busPath.Substring("bus:/".Length); }

        /// <summary>
        /// Any path yields a bus here, and CreateInstance takes any path; FMOD for Unity throws
        /// when no loaded bank holds that bus or event.
        /// </summary>
        public static FMOD.Studio.Bus GetBus(string path) { return new FMOD.Studio.Bus { path = path }; }
        public static FMOD.Studio.EventInstance CreateInstance(string path)
        {
            var state = new FMOD.Studio.EventState { path = path ?? "" };
            instances.Add(state);
            return new FMOD.Studio.EventInstance { state = state };
        }
        /// <summary>
        /// position is ignored and no sound plays; FMOD for Unity plays the event at that position.
        /// </summary>
        public static void PlayOneShot(string path, Vector3 position = default(Vector3)) { oneShots.Add(path); }
    }
}
