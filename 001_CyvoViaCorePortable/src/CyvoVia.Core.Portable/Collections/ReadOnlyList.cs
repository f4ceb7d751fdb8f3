/*
 * Wraps an existing generic list as a read-only view through both generic and non-generic list
 * interfaces. Reads such as Count, Contains, IndexOf, CopyTo and enumeration are forwarded to the
 * stored source reference. Every add, insert, remove, clear and index-set member throws
 * NotSupportedException. The source must also implement non-generic IList, because the non-generic
 * members cast to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace CyvoVia.Core.Collections
{
    /// <summary>
    /// Both indexers are explicit interface members, so reading an element by position requires
    /// casting to IList&lt;T&gt; or IList.
    /// </summary>
    [DefaultMember("Item")]
    public class ReadOnlyList<T> : ICollection<T>, IList<T>, ICollection, IList
    {
        private readonly IList<T> mSource;

        public ReadOnlyList(IList<T> pSource)
        {
            if (pSource == null)
                throw new ArgumentNullException();

            if (!(pSource is IList))
                throw new ArgumentException();

            // Only the reference is kept; no elements are copied.
            mSource = pSource;
        }

        public int Count
        {
            get { return mSource.Count; }
        }

        public bool Contains(T pValue)
        {
            return mSource.Contains(pValue);
        }

        public void CopyTo(T[] pArray, int pIndex)
        {
            mSource.CopyTo(pArray, pIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return mSource.GetEnumerator();
        }

        public int IndexOf(T pValue)
        {
            return mSource.IndexOf(pValue);
        }

        #region GenericImplementation
        bool ICollection<T>.IsReadOnly
        {
            get { return true; }
        }

        T IList<T>.this[int pIndex]
        {
            get { return mSource[pIndex]; }
            set { throw new NotSupportedException(); }
        }
    
        void ICollection<T>.Add(T pValue)
        {
            throw new NotSupportedException();
        }

        void ICollection<T>.Clear()
        {
            throw new NotSupportedException();
        }

        void IList<T>.Insert(int pIndex, T pValue)
        {
            throw new NotSupportedException();
        }

        bool ICollection<T>.Remove(T pValue)
        {
            throw new NotSupportedException();
        }

        void IList<T>.RemoveAt(int pIndex)
        {
            throw new NotSupportedException();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable) mSource).GetEnumerator();
        }
        #endregion

        #region NonGenericImplementation
        bool ICollection.IsSynchronized
        {
            // Always false here, unlike SyncRoot, which still comes from the source.
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return ((ICollection) mSource).SyncRoot; }
        }

        void ICollection.CopyTo(Array pArray, int pIndex)
        {
            ((ICollection)mSource).CopyTo(pArray, pIndex);
        }

        bool IList.IsFixedSize
        {
            // Reported as fixed size even though the source list may still grow through the
            // original reference, and this view would then reflect that growth.
            get { return true; }
        }

        bool IList.IsReadOnly
        {
            get { return true; }
        }

        object IList.this[int pIndex]
        {
            get { return mSource[pIndex]; }
            set { throw new NotSupportedException(); }
        }

        int IList.Add(object pValue)
        {
            throw new NotSupportedException();
        }

        void IList.Clear()
        {
            throw new NotSupportedException();
        }

        bool IList.Contains(object pValue)
        {
            // Non-generic lookups go to the source's IList implementation, so comparison of an
            // object argument follows that source's rules.
            return ((IList) mSource).Contains(pValue);
        }

        int IList.IndexOf(object pValue)
        {
            return ((IList) mSource).IndexOf(pValue);
        }

        void IList.Insert(int pIndex, object pValue)
        {
            throw new NotSupportedException();
        }

        void IList.Remove(object pValue)
        {
            throw new NotSupportedException();
        }

        void IList.RemoveAt(int pIndex)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
