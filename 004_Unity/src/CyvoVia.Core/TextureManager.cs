/*
 * Caches textures by address for the whole run. A hit calls back at once. A miss downloads through
 * a shared HttpClient inside a coroutine, run on a hidden persistent GameObject made on first use,
 * and the task is polled each frame. Only images that decode are cached, so a failed address is
 * fetched again on the next request.
 */
namespace CyvoVia.Core
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Net.Http;
    using System.Threading.Tasks;
    using UnityEngine;

    /// <summary>
    /// Loads pictures (friends' avatars) by their address; the callback runs on the view thread, with null on failure.
    /// </summary>
    public static class TextureManager
    {
        private static readonly HttpClient mClient = new HttpClient();
        private static readonly IDictionary<string, Texture> mTextures = new Dictionary<string, Texture>();
        private static Loader mLoader;

        public static void LoadTexture(string pUrl, Action<Texture> pCallback)
        {
            Texture lTexture;
            // A cached Texture that Unity has destroyed compares equal to null, so it is loaded
            // again.
            if (mTextures.TryGetValue(pUrl, out lTexture) && lTexture != null)
            {
                pCallback(lTexture);
                return;
            }

            if (mLoader == null)
            {
                GameObject lObject = new GameObject("TextureManager");
                UnityEngine.Object.DontDestroyOnLoad(lObject);
                mLoader = lObject.AddComponent<Loader>();
            }

            mLoader.StartCoroutine(Load(pUrl, pCallback));
        }

        private static IEnumerator Load(string pUrl, Action<Texture> pCallback)
        {
            Task<byte[]> lTask = mClient.GetByteArrayAsync(pUrl);
            while (!lTask.IsCompleted)
            {
                yield return null;
            }

            Texture2D lTexture = null;
            if (lTask.Status == TaskStatus.RanToCompletion)
            {
                // The 2x2 size is replaced by LoadImage with the decoded image's own size.
                lTexture = new Texture2D(2, 2);
                if (lTexture.LoadImage(lTask.Result))
                {
                    mTextures[pUrl] = lTexture;
                }
                else
                {
                    UnityEngine.Object.Destroy(lTexture);
                    lTexture = null;
                }
            }
            else
            {
                Log.Warning("TextureManager", "Not loaded " + pUrl);
            }

            pCallback(lTexture);
        }

        private sealed class Loader : MonoBehaviour
        {
        }
    }
}
