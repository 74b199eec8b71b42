// Stand-in for UnityEngine.Audio.AudioMixer and AudioMixerGroup (Unity engine): the mixer keeps the
// values set on its exposed parameters; a group is a named output for audio sources.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        protected AudioMixer()
        {
            name = "";
        }

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        /// <summary>The value last set on the parameter; false when none was set.</summary>
        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        protected AudioMixerGroup()
        {
            name = "";
        }
    }
}
