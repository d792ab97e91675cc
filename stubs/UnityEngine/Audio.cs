// Stand-in for UnityEngine.Audio: a mixer that keeps its exposed parameters.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            _values[name] = value;
            return true;
        }

        /// <summary>An exposed parameter never set reads 0 dB.</summary>
        public bool GetFloat(string name, out float value)
        {
            _values.TryGetValue(name, out value);
            return true;
        }
    }
}
