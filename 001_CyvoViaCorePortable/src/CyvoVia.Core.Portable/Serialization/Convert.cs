using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace CyvoVia.Core.Serialization
{
    /// <summary>
    /// Converts the values of deserialized data (AMF3 answers, animation data). A missing value gives null or 0.
    /// </summary>
    public static class Convert
    {
        public static string ToString(object pValue)
        {
            return To<string>(pValue);
        }

        public static string ToString(this IDictionary<string, object> pData, string pKey)
        {
            return To<string>(Get(pData, pKey));
        }

        public static int ToInt(object pValue)
        {
            return To<int>(pValue);
        }

        public static long ToLong(object pValue)
        {
            return To<long>(pValue);
        }

        public static long ToLong(this IDictionary<string, object> pData, string pKey)
        {
            return To<long>(Get(pData, pKey));
        }

        /// <summary>
        /// Gets the dictionary under the key; a dense array gives its indices as keys.
        /// </summary>
        public static IDictionary<string, object> ToDictionary(this IDictionary<string, object> pData, string pKey)
        {
            var vValue = Get(pData, pKey);
            var vList = vValue as IList;
            if (vList != null)
                return Enumerable.Range(0, vList.Count).ToDictionary(i => i.ToString(CultureInfo.InvariantCulture), i => vList[i]);
            return vValue as IDictionary<string, object>;
        }

        /// <summary>
        /// Gets the dictionary under the key with its keys and values converted.
        /// </summary>
        public static IDictionary<TKey, TValue> ToDictionary<TKey, TValue>(this IDictionary<string, object> pData, string pKey)
        {
            var vSource = ToDictionary(pData, pKey);
            if (vSource == null)
                return null;

            var vResult = new Dictionary<TKey, TValue>();
            foreach (var vPair in vSource)
                vResult[To<TKey>(vPair.Key)] = To<TValue>(vPair.Value);
            return vResult;
        }

        /// <summary>
        /// Gets the list under the key, converting its elements unless it already is a list of T.
        /// </summary>
        public static IList<T> ToList<T>(this IDictionary<string, object> pData, string pKey)
        {
            var vValue = Get(pData, pKey);
            if (vValue is IList<T>)
                return (IList<T>)vValue;

            var vList = vValue as IEnumerable;
            if (vList == null || vValue is string)
                return null;
            return vList.Cast<object>().Select(To<T>).ToList();
        }

        private static object Get(IDictionary<string, object> pData, string pKey)
        {
            object vValue;
            if (pData == null || !pData.TryGetValue(pKey, out vValue))
                return null;
            return vValue;
        }

        private static T To<T>(object pValue)
        {
            if (pValue == null)
                return default(T);
            if (pValue is T)
                return (T)pValue;
            return (T)System.Convert.ChangeType(pValue, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
