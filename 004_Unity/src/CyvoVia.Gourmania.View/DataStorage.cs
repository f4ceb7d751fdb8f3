namespace CyvoVia.Gourmania.View
{
    using System;
    using System.IO;
    using CyvoVia.Gourmania.Model.Storage;
    using UnityEngine;

    /// <summary>
    /// The shipped data files, under Application.streamingAssetsPath; null for a file that is not there.
    /// </summary>
    public sealed class DataStorage : IDataStorage
    {
        public byte[] Load(string pPath, Action<float> pProgress)
        {
            // pPath is relative to the streaming assets folder; a rooted pPath replaces that
            // folder, as Path.Combine does.
            var lPath = Path.Combine(Application.streamingAssetsPath, pPath);
            return File.Exists(lPath) ? File.ReadAllBytes(lPath) : null;
        }
    }
}
