/*
 * Presents an existing generic dictionary through both the generic and non-generic dictionary
 * interfaces while refusing every change: all add, remove, clear and indexer-set members throw
 * NotSupportedException. Reads, counts, lookups, enumeration and copying are passed straight to
 * the stored source reference, so entries changed through the original object remain visible here.
 * The add, remove and clear members are implemented explicitly, so they only appear when the
 * wrapper is used through an interface.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace CyvoVia.Core.Collections
{
    public class ReadOnlyDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IDictionary
    {
        private readonly IDictionary<TKey, TValue> mSource;

        public ReadOnlyDictionary(IDictionary<TKey, TValue> pSource)
        {
            if (pSource == null)
                throw new ArgumentNullException();

            // The non-generic members cast the source to IDictionary and ICollection, so a source
            // without IDictionary is rejected up front.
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
            // Reported as read-only regardless of the source's own IsReadOnly, since this wrapper
            // rejects writes either way.
            get { return true; }
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.IsReadOnly
        {
            get { return true; }
        }

        bool IDictionary.IsFixedSize
        {
            // Unlike IsReadOnly, this passes the source's value through and is not forced to true.
            get { return ((IDictionary)mSource).IsFixedSize; }
        }

        public TValue this[TKey pKey]
        {
            // There is no defaulting here: a missing key is handled by the source's indexer, in
            // contrast to DefaultableDictionary.
            get { return mSource[pKey]; }
            // Assignment through the public indexer compiles but always throws at run time.
            set { throw new NotSupportedException(); }
        }

        object IDictionary.this[object pKey]
        {
            get { return ((IDictionary)mSource)[pKey]; }
            set { throw new NotSupportedException(); }
        }

        public bool TryGetValue(TKey pKey, out TValue value)
        {
            // Returns the source's own result, so false here means the key is absent.
            return mSource.TryGetValue(pKey, out value);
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

        /// <summary>
        /// Explicit, so Add is not on the class's public surface and is reachable only through
        /// IDictionary&lt;TKey, TValue&gt;.
        /// </summary>
        void IDictionary<TKey, TValue>.Add(TKey pKey, TValue pValue)
        {
            throw new NotSupportedException();
        }
        
        void IDictionary.Add(object pKey, object pValue)
        {
            throw new NotSupportedException();
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Add(KeyValuePair<TKey, TValue> pItem)
        {
            throw new NotSupportedException();
        }

        bool IDictionary<TKey, TValue>.Remove(TKey pKey)
        {
            throw new NotSupportedException();
        }

        void IDictionary.Remove(object pKey)
        {
            throw new NotSupportedException();
        }

        bool ICollection<KeyValuePair<TKey, TValue>>.Remove(KeyValuePair<TKey, TValue> pItem)
        {
            throw new NotSupportedException();
        }

        void IDictionary.Clear()
        {
            throw new NotSupportedException();
        }

        void ICollection<KeyValuePair<TKey, TValue>>.Clear()
        {
            throw new NotSupportedException();
        }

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
            ((ICollection)mSource).CopyTo(pArray, pIndex);
        }
    }
}
