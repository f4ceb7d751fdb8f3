namespace CyvoVia.Core
{
    using UnityEngine;

    /// <summary>
    /// A component of which the scene holds one; Instance is that scene object, with its editor data.
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        private static T mInstance;

        public static T Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = FindObjectOfType<T>();
                }

                return mInstance;
            }
        }
    }
}
