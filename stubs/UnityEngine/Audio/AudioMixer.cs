// Stand-in for Unity (UnityEngine.Audio): AudioMixer with exposed float parameters, AudioMixerGroup.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> exposed = new Dictionary<string, float>();

        public bool acceptUndeclaredParameters = true;

        public AudioMixer() { }
        public AudioMixer(string name) { this.name = name; }

        public AudioMixer DeclareParameter(string name, float value) { exposed[name] = value; return this; }

        public AudioMixerGroup AddGroup(string name) => new AudioMixerGroup(this, name);

        /// <summary>
        /// Undeclared names are accepted and stored by default here, whereas Unity's SetFloat
        /// returns false for a parameter the mixer doesn't expose.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            if (!exposed.ContainsKey(name) && !acceptUndeclaredParameters) return false;
            exposed[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => exposed.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; }

        public AudioMixerGroup(AudioMixer mixer, string name) { audioMixer = mixer; this.name = name; }
    }
}
