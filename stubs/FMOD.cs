// Stand-in for the FMOD Studio API (FMOD, FMOD.Studio) and FMODUnity: records what it is asked; no audio.
// There are no banks: every event path is accepted. Struct handles are int keys into RuntimeManager's
// tables; handle 0 (a default struct) is invalid. Calls on an invalid handle do nothing.
using System;
using System.Collections.Generic;

namespace FMOD.Studio
{
    public enum PLAYBACK_STATE { PLAYING, STOPPED }

    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }

    public struct Bus
    {
        internal string path;

        public void setMute(bool mute)
        {
            if (path == null) return;
            lock (FMODUnity.RuntimeManager.Sync) FMODUnity.RuntimeManager.BusMuted[path] = mute;
            UnityEngine.Debug.Log("[FMOD] bus " + path + " mute=" + mute);
        }
    }

    public struct EventDescription
    {
        internal int handle;

        string Path { get { return FMODUnity.RuntimeManager.DescriptionPath(handle); } }

        public bool isValid() { return Path != null; }

        public void isOneshot(out bool oneshot)
        {
            string path = Path;
            lock (FMODUnity.RuntimeManager.Sync) oneshot = path != null && FMODUnity.RuntimeManager.OneShots.Contains(path);
        }

        /// <summary>
        /// Always false here, while FMOD reports whether the event's content is 3D.
        /// </summary>
        public void is3D(out bool is3D) { is3D = false; }

        public void createInstance(out EventInstance instance)
        {
            instance = new EventInstance { handle = FMODUnity.RuntimeManager.NewInstance(Path) };
        }
    }

    public struct EventInstance
    {
        internal int handle;

        FMODUnity.RuntimeManager.Instance State { get { return FMODUnity.RuntimeManager.InstanceState(handle); } }

        public bool isValid() { return State != null; }

        public void clearHandle() { handle = 0; }

        public void start()
        {
            var s = State;
            if (s == null) return;
            s.Playing = true;
            lock (FMODUnity.RuntimeManager.Sync) FMODUnity.RuntimeManager.Started.Add(s.Path);
            UnityEngine.Debug.Log("[FMOD] start " + s.Path);
        }

        /// <summary>
        /// Marks the instance stopped at once whatever the mode. In FMOD, ALLOWFADEOUT lets it fade
        /// out and report STOPPING, a state this stub's enum lacks.
        /// </summary>
        public void stop(STOP_MODE mode)
        {
            var s = State;
            if (s == null) return;
            s.Playing = false;
            lock (FMODUnity.RuntimeManager.Sync) FMODUnity.RuntimeManager.Stopped.Add(s.Path);
            UnityEngine.Debug.Log("[FMOD] stop " + s.Path + " (" + mode + ")");
        }

        /// <summary>
        /// Drops the handle at once, so isValid turns false even while the instance plays. FMOD
        /// destroys a released instance only once it has stopped.
        /// </summary>
        public void release()
        {
            var s = State;
            if (s == null) return;
            FMODUnity.RuntimeManager.ReleaseInstance(handle);
            UnityEngine.Debug.Log("[FMOD] release " + s.Path);
        }

        public void getPlaybackState(out PLAYBACK_STATE state)
        {
            var s = State;
            state = s != null && s.Playing ? PLAYBACK_STATE.PLAYING : PLAYBACK_STATE.STOPPED;
        }

        public void setParameterValue(string name, float value)
        {
            var s = State;
            if (s == null) return;
            lock (FMODUnity.RuntimeManager.Sync)
            {
                if (!FMODUnity.RuntimeManager.Parameters.TryGetValue(s.Path, out var values))
                    FMODUnity.RuntimeManager.Parameters[s.Path] = values = new Dictionary<string, float>();
                values[name] = value;
            }
            UnityEngine.Debug.Log("[FMOD] " + s.Path + " parameter " + name + "=" + value);
        }
    }
}

namespace FMODUnity
{
    using FMOD.Studio;

    public class EventNotFoundException : Exception
    {
        public EventNotFoundException(string path) : base("FMOD event not found: " + path) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class EventRefAttribute : Attribute { }

    public static class RuntimeManager
    {
        internal static readonly object Sync = new object();

        /// <summary>Event paths, in the order start() was called on their instances.</summary>
        public static readonly List<string> Started = new List<string>();
        /// <summary>Event paths, in the order stop() was called on their instances.</summary>
        public static readonly List<string> Stopped = new List<string>();
        /// <summary>Last value set per event path and parameter name.</summary>
        public static readonly Dictionary<string, Dictionary<string, float>> Parameters = new Dictionary<string, Dictionary<string, float>>();
        /// <summary>Last mute state set per bus path.</summary>
        public static readonly Dictionary<string, bool> BusMuted = new Dictionary<string, bool>();
        /// <summary>Event paths whose descriptions report isOneshot (none unless a test adds them; there is no bank).</summary>
        public static readonly HashSet<string> OneShots = new HashSet<string>();

        internal class Instance { public string Path; public bool Playing; }

        static readonly Dictionary<string, int> descriptionHandles = new Dictionary<string, int>();
        static readonly Dictionary<int, string> descriptions = new Dictionary<int, string>();
        static readonly Dictionary<int, Instance> instances = new Dictionary<int, Instance>();
        static int nextHandle;

        /// <summary>
        /// Any non-null path gives a bus here. FMODUnity throws BusNotFoundException for a bus its
        /// loaded banks don't hold.
        /// </summary>
        public static Bus GetBus(string path)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            return new Bus { path = path };
        }

        public static EventDescription GetEventDescription(string path)
        {
            if (string.IsNullOrEmpty(path)) throw new EventNotFoundException(path);
            lock (Sync)
            {
                if (!descriptionHandles.TryGetValue(path, out int handle))
                {
                    handle = ++nextHandle;
                    descriptionHandles[path] = handle;
                    descriptions[handle] = path;
                }
                return new EventDescription { handle = handle };
            }
        }

        internal static string DescriptionPath(int handle)
        {
            lock (Sync) return descriptions.TryGetValue(handle, out var path) ? path : null;
        }

        internal static int NewInstance(string path)
        {
            if (path == null) return 0;
            lock (Sync)
            {
                int handle = ++nextHandle;
                instances[handle] = new Instance { Path = path };
                return handle;
            }
        }

        internal static Instance InstanceState(int handle)
        {
            lock (Sync) return instances.TryGetValue(handle, out var s) ? s : null;
        }

        internal static void ReleaseInstance(int handle)
        {
            lock (Sync) instances.Remove(handle);
        }
    }
}
