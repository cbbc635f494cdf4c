// Stand-in for the Unity engine: audio, Animator, ParticleSystem and LayerMask (state only; nothing is played).
using System.Collections.Generic;

namespace UnityEngine {
    public class AudioClip : Object { }

    public class AudioSource : Behaviour {
        bool playing;
        public AudioClip clip { get; set; }
        // Clips have no length here: a clip plays until stopped.
        public bool isPlaying => playing && isActiveAndEnabled;
        public void Play() { playing = clip != null; }
        public void Stop() { playing = false; }
    }

    public class Animator : Behaviour {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) => bools.TryGetValue(name, out bool b) && b;
    }

    public class ParticleSystem : Component { }

    public struct LayerMask {
        // Host side, not in Unity: the project's layer names (Unity keeps them in the project settings).
        static readonly Dictionary<string, int> layers = new Dictionary<string, int> { { "Default", 0 }, { "Static", 8 }, { "Dynamic", 9 } };
        public static int NameToLayer(string layerName) => layers.TryGetValue(layerName, out int l) ? l : -1;
    }
}
