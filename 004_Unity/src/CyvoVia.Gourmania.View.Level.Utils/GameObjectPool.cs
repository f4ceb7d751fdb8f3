/*
 * Keeps released objects inactive under the pool's own transform, in one stack per object name.
 * Create hands one of these back before it instantiates the prefab of that name. Create names each
 * new copy after its prefab, so Release files the copy under the key Create is later asked for;
 * renaming an object in between moves it to another stack.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CyvoVia.Gourmania.View.Level.Utils
{
    /// <summary>
    /// Instances of the prefabs, by prefab name, kept inactive for reuse.
    /// </summary>
    internal sealed class GameObjectPool : MonoBehaviour
    {
        public GameObject[] Prefabs;

        private readonly IDictionary<string, Stack<GameObject>> mPooled = new Dictionary<string, Stack<GameObject>>();

        public GameObject Create(string pName)
        {
            Stack<GameObject> lPooled;
            if (mPooled.TryGetValue(pName, out lPooled))
            {
                // Pooled objects destroyed since their release compare equal to null in Unity and
                // are dropped here until a live one turns up.
                while (lPooled.Count > 0)
                {
                    GameObject lObject = lPooled.Pop();
                    if (lObject != null)
                    {
                        lObject.SetActive(true);
                        return lObject;
                    }
                }
            }

            // With no live pooled object and no prefab of that name, or no Prefabs at all, the
            // result is null.
            GameObject lPrefab = Prefabs == null ? null : Prefabs.FirstOrDefault(i => i != null && i.name == pName);
            if (lPrefab == null)
                return null;

            GameObject lResult = Instantiate(lPrefab);
            lResult.name = pName;
            lResult.SetActive(true);

            return lResult;
        }

        public void Release(GameObject pObject)
        {
            if (pObject == null)
                return;

            pObject.SetActive(false);
            pObject.transform.SetParent(transform, false);

            Stack<GameObject> lPooled;
            if (!mPooled.TryGetValue(pObject.name, out lPooled))
            {
                lPooled = new Stack<GameObject>();
                mPooled.Add(pObject.name, lPooled);
            }

            // This check keeps an object released twice from being handed out twice.
            if (!lPooled.Contains(pObject))
                lPooled.Push(pObject);
        }

        public void Release(GameObject pObject, float pDelay)
        {
            StartCoroutine(ReleaseDelayed(pObject, pDelay));
        }

        public int GetPooledCount(string pName)
        {
            Stack<GameObject> lPooled;
            return mPooled.TryGetValue(pName, out lPooled) ? lPooled.Count : 0;
        }

        private IEnumerator ReleaseDelayed(GameObject pObject, float pDelay)
        {
            yield return new WaitForSeconds(pDelay);

            Release(pObject);
        }
    }
}
