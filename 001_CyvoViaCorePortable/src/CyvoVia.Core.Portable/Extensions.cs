using System;
using System.Collections.Generic;
using System.Linq;
using CyvoVia.Core.Collections;

namespace CyvoVia.Core
{
    public static class Extensions
    {
        private const int BufferSize = 4 * 1024;

        public static ReadOnlyList<T> AsReadOnly<T>(this IList<T> pList)
        {
            return new ReadOnlyList<T>(pList);
        }

        public static ReadOnlyDictionary<TKey, TValue> AsReadOnly<TKey, TValue>(this IDictionary<TKey, TValue> pDictionary)
        {
            return new ReadOnlyDictionary<TKey, TValue>(pDictionary);
        }

        public static IDictionary<TKey, TValue> AsDefaultable<TKey, TValue>(this IDictionary<TKey, TValue> pDictionary)
        {
            return new DefaultableDictionary<TKey, TValue>(pDictionary);
        }

        public static void AddRange<TKey, TValue>(this IDictionary<TKey, TValue> pDictionary, IEnumerable<KeyValuePair<TKey, TValue>> pAdd)
        {
            foreach (var vPair in pAdd)
                pDictionary.Add(vPair);
        }

        public static void AddRange<T>(this IList<T> pList, IEnumerable<T> pAdd)
        {
            foreach (var vValue in pAdd)
                pList.Add(vValue);
        }

        /// <summary>
        /// Removes all items that fit the specified predicate, returning the removed items.
        /// </summary>
        public static IEnumerable<T> RemoveWhere<T>(this IList<T> pList, Func<T, bool> pWhere)
        {
            var vRemoved = new List<T>();
            // i advances only when nothing was removed, because RemoveAt shifts the following
            // items down into slot i. Example: [1,2,2,3] with x == 2 removes both 2s and leaves
            // [1,3]. The removal runs at once, not lazily.
            for (var i = 0; i < pList.Count; )
            {
                var vCurrentItem = pList[i];

                if (pWhere.Invoke(vCurrentItem))
                {
                    vRemoved.Add(vCurrentItem);
                    pList.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
            return vRemoved;
        }

        /// <summary>
        /// Gets a value of the specified dictionary that matches the specified key or null.
        /// </summary>
        /// <param name="pDictionary"></param>
        /// <param name="pKey"></param>
        /// <returns></returns>
        public static object SafeGet<TKey>(this IDictionary<TKey, object> pDictionary, TKey pKey)
        {
            object result;
            if (pDictionary.TryGetValue(pKey, out result))
                return result;

            return null;
        }

        /// <summary>
        /// Gets a value of the specified dictionary that matches the specified key or null.
        /// </summary>
        /// <param name="pDictionary"></param>
        /// <param name="pKey"></param>
        /// <returns></returns>
        public static TValue SafeGet<TKey, TValue>(this IDictionary<TKey, TValue> pDictionary, TKey pKey) 
            where TValue : class
        {
            TValue result;
            if (pDictionary.TryGetValue(pKey, out result))
                return result;

            return null;
        }

        /// <summary>
        /// Gets a random element from the list.
        /// </summary>
        public static T Random<T>(this IList<T> pList)
        {
            // An empty list gives default(T) instead of throwing.
            return pList.Count > 0 ? pList[Utils.Random.Next(pList.Count)] : default(T);
        }

        /// <summary>
        /// Sorts the collection using a uniform distribution, essentially "shuffling" it.
        /// </summary>
        public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> pList)
        {
            // OrderBy evaluates the key once per element but defers the sort. Each enumeration of
            // the result therefore draws new keys and yields a different order.
            return pList.OrderBy(i => Utils.Random.Next());
        }

        /// <summary>
        /// Gets an element from the list, giving each element a probability that it is returned
        /// based on the specified function.
        /// </summary>
        public static T GetElement<T>(this IEnumerable<T> pList, Func<T, float> pProbability)
        {
            // Stores running totals, so each item owns the span between the previous total and its
            // own. Example: weights 1 and 3 give totals 1 and 4, and a draw in [0,4) picks the
            // first item when it is at most 1, about a quarter of the time.
            var vTotalProbability = 0.0f;
            var vProbabilityList = new List<KeyValuePair<T, float>>();
            foreach (var vItem in pList)
                vProbabilityList.Add(new KeyValuePair<T, float>(vItem, vTotalProbability += pProbability(vItem)));

            // With all weights zero the draw is 0, so the first item is returned. An empty
            // sequence returns default(T).
            var vProbabilityNumber = (float)Utils.Random.NextDouble() * vTotalProbability;
            foreach (var vItem in vProbabilityList)
                if (vItem.Value >= vProbabilityNumber)
                    return vItem.Key;

            return default(T);
        }

        /// <summary>
        /// Projects each element of a two dimensional array into a new form.
        /// </summary>
        public static TResult[,] Select<TSource, TResult>(this TSource[,] pSource, Func<TSource, TResult> pSelector)
        {
            // The result has the same dimensions as the source, and the selector runs row by row.
            var vFirst = pSource.GetLength(0);
            var vSecond = pSource.GetLength(1);
            var vResult = new TResult[vFirst, vSecond];

            for (var i = 0; i < vFirst; i++)
            {
                for (var j = 0; j < vSecond; j++)
                {
                    vResult[i, j] = pSelector(pSource[i, j]);
                }
            }

            return vResult;
        }

        /// <summary>
        /// Sorts the elements of the list by the comparator.
        /// </summary>
        public static void SortBy<T, TSelect>(this List<T> pList, Func<T, TSelect> pSelect)
            where TSelect : IComparable<TSelect>
        {
            // The selector runs twice per comparison. List.Sort is not stable, so equal keys may
            // change order.
            pList.Sort((pFirst, pSecond) => pSelect(pFirst).CompareTo(pSelect(pSecond)));
        }
    }
}
