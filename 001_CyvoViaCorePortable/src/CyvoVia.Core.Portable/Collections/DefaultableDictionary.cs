/*
 * Wraps an existing generic dictionary so that reading a missing key yields a default value
 * instead of failing. Every other operation, including writes, is passed straight to the wrapped
 * instance. The wrapper keeps only a reference, so changes made through either the wrapper or the
 * original object are seen by both. The source must also implement the non-generic IDictionary,
 * because the non-generic members cast to it on each call.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CyvoVia.Core.Collections
{
    public class DefaultableDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IDictionary
    {
        private readonly IDictionary<TKey, TValue> mSource;

        public DefaultableDictionary(IDictionary<TKey, TValue> pSource)
        {
            // A null source also fails this test, so null raises ArgumentException rather than
            // ArgumentNullException. Checking here keeps the later IDictionary and ICollection
            // casts from failing.
            if (!(pSource is IDictionary))
                throw new ArgumentException();

            mSource = pSource;
        }

        public ICollection<TKey> Keys
        {
            get { return mSource.Keys; }
        }

        ICollection IDictionary.Keys
        {
            get { return ((IDictionary)mSource).Keys; }
        }

        public ICollection<TValue> Values
        {
            get { return mSource.Values; }
        }

        ICollection IDictionary.Values
        {
            get { return ((IDictionary)mSource).Values; }
        }

        public int Count
        {
            get { return mSource.Count; }
        }

        object ICollection.SyncRoot
        {
            get { return ((ICollection)mSource).SyncRoot; }
        }

        bool ICollection.IsSynchronized
        {
            get { return ((ICollection)mSource).IsSynchronized; }
        }

        bool IDictionary.IsReadOnly
        {
            get { return mSource.IsReadOnly; }
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly
        {
            get { return mSource.IsReadOnly; }
        }

        bool IDictionary.IsFixedSize
        {
            get { return ((IDictionary)mSource).IsFixedSize; }
        }

        public TValue this[TKey pKey]
        {
            get
            {
                TValue result;

                // Try to get the value - if it fails, Result will already be defaulted (due to out)
                if (mSource.TryGetValue(pKey, out result))
                    return result;

                // Reached when the key is absent: for a dictionary of int values, reading a
                // missing key returns 0 instead of raising an exception.
                return default(TValue);
            }

            // Writes use the source's own indexer, with no defaulting.
            set { mSource[pKey] = value; }
        }

        object IDictionary.this[object pKey]
        {
            // Non-generic reads check Contains first and return null for an absent key, since
            // object has no typed default.
            get { return ((IDictionary) mSource).Contains(pKey) ? ((IDictionary) mSource)[pKey] : null; }
            set { ((IDictionary) mSource)[pKey] = value; }
        }

        public bool TryGetValue(TKey pKey, out TValue pValue)
        {
            // Try to get the value - if it fails, Result will already be defaulted (due to out)
            if (!mSource.TryGetValue(pKey, out pValue))
                pValue = default(TValue);

            // Always true, even for an absent key, so the result cannot tell a missing key from
            // one that holds the default value. ContainsKey is needed for that.
            return true;
        }
        
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return mSource.GetEnumerator();
        }

        IDictionaryEnumerator IDictionary.GetEnumerator()
        {
            return ((IDictionary)mSource).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return mSource.GetEnumerator();
        }

        public void Add(TKey pKey, TValue pValue)
        {
            mSource.Add(pKey, pValue);
        }

        void IDictionary.Add(object pKey, object pValue)
        {
            ((IDictionary)mSource).Add(pKey, pValue);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> pItem)
        {
            mSource.Add(pItem);
        }

        public bool Remove(TKey pKey)
        {
            return mSource.Remove(pKey);
        }

        void IDictionary.Remove(object pKey)
        {
            ((IDictionary)mSource).Remove(pKey);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> pItem)
        {
            return mSource.Remove(pItem);
        }

        public void Clear()
        {
            mSource.Clear();
        }

        /// <summary>
        /// Still reports whether a key is really present, which the defaulting reads hide.
        /// </summary>
        public bool ContainsKey(TKey pKey)
        {
            return mSource.ContainsKey(pKey);
        }

        bool IDictionary.Contains(object pKey)
        {
            return ((IDictionary)mSource).Contains(pKey);
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Contains(KeyValuePair<TKey, TValue> pItem)
        {
            return mSource.Contains(pItem);
        }

        void ICollection<KeyValuePair<TKey, TValue>>.CopyTo(KeyValuePair<TKey, TValue>[] pArray, int pIndex)
        {
            mSource.CopyTo(pArray, pIndex);
        }

        void ICollection.CopyTo(Array pArray, int pIndex)
        {
            ((ICollection) mSource).CopyTo(pArray, pIndex);
        }
    }
}
