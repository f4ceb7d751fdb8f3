// Stand-in for UnityEngine.Audio.AudioMixer: it holds its exposed parameters' values.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> mParameters = new Dictionary<string, float>();

        internal bool SetFloat(string pName, float pValue)
        {
            // Any name is stored and true returned; Unity returns false for a name that is not
            // exposed.
            mParameters[pName] = pValue;
            return true;
        }

        internal bool GetFloat(string pName, out float pValue)
        {
            return mParameters.TryGetValue(pName, out pValue);
        }
    }
}
