/*
 * Encodes .NET values as AMF3: null, bool, numbers, strings, IDictionary as an anonymous dynamic
 * object and IList as a dense array. WriteValue dispatches on the runtime type and recurses into
 * WriteObject and WriteArray, which emit a back-reference when the same instance was written
 * before. The string table, the identity-keyed object table and the single anonymous traits entry
 * live on the instance and are numbered in the order AmfReader fills its tables, so output from
 * one writer reads back with one reader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace CyvoVia.Core.Serialization.Amf
{
    /// <summary>
    /// Writes AMF3 values to a stream. Dictionaries are written as anonymous dynamic objects, lists as dense arrays.
    /// The reference tables belong to the instance.
    /// </summary>
    class AmfWriter
    {
        private readonly Stream mStream;
        private readonly Dictionary<string, int> mStrings = new Dictionary<string, int>();
        /// <summary>
        /// Keyed by identity, not by content: two equal dictionaries are written twice, the same
        /// instance once and then as a reference.
        /// </summary>
        private readonly Dictionary<object, int> mObjects = new Dictionary<object, int>(new ReferenceComparer());
        private int mObjectCount;
        /// <summary>
        /// Traits index of the anonymous dynamic traits, -1 until the first dictionary is written.
        /// </summary>
        private int mAnonymousTraits = -1;
        private int mTraitsCount;

        public AmfWriter(Stream pStream)
        {
            mStream = pStream;
        }

        public void WriteValue(object pValue)
        {
            if (pValue == null)
            {
                mStream.WriteByte(AmfConsts.Null);
            }
            else if (pValue is bool)
            {
                mStream.WriteByte((bool)pValue ? AmfConsts.True : AmfConsts.False);
            }
            else if (pValue is int || pValue is long || pValue is short || pValue is byte || pValue is sbyte || pValue is ushort || pValue is uint)
            {
                var vValue = System.Convert.ToInt64(pValue);
                // Values outside the AMF3 integer range are written as doubles instead.
                if (vValue < AmfConsts.AmfIntegerMin || vValue > AmfConsts.AmfIntegerMax)
                {
                    WriteDouble(vValue);
                }
                else
                {
                    mStream.WriteByte(AmfConsts.Integer);
                    // Keeps the low 29 bits; -1 becomes 0x1FFFFFFF, which the reader sign-extends
                    // back to -1.
                    WriteU29((int)vValue & 0x1FFFFFFF);
                }
            }
            else if (pValue is double || pValue is float || pValue is decimal || pValue is ulong)
            {
                WriteDouble(System.Convert.ToDouble(pValue, CultureInfo.InvariantCulture));
            }
            else if (pValue is string)
            {
                mStream.WriteByte(AmfConsts.String);
                WriteString((string)pValue);
            }
            else if (pValue is IDictionary)
            {
                // IDictionary is tested before IList, so a type implementing both goes as an
                // object.
                WriteObject((IDictionary)pValue);
            }
            else if (pValue is IList)
            {
                WriteArray((IList)pValue);
            }
            else
            {
                throw new NotSupportedException("AMF3 can't write a value of type " + pValue.GetType());
            }
        }

        private void WriteDouble(double pValue)
        {
            mStream.WriteByte(AmfConsts.Double);
            var vBytes = BitConverter.GetBytes(pValue);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(vBytes);
            mStream.Write(vBytes, 0, vBytes.Length);
        }

        private void WriteString(string pValue)
        {
            int vIndex;
            if (mStrings.TryGetValue(pValue, out vIndex))
            {
                // A repeat is sent as its index shifted left with the flag clear.
                WriteU29(vIndex << 1);
                return;
            }

            var vBytes = Encoding.UTF8.GetBytes(pValue);
            WriteU29((vBytes.Length << 1) | AmfConsts.AmfReferenceBit);
            mStream.Write(vBytes, 0, vBytes.Length);
            // The empty string is never registered, since AMF3 always sends it inline; the reader
            // skips it likewise.
            if (vBytes.Length != 0)
                mStrings.Add(pValue, mStrings.Count);
        }

        /// <summary>
        /// Writes the object reference if the value was written before, else registers it.
        /// </summary>
        private bool WriteReference(object pValue)
        {
            int vIndex;
            if (mObjects.TryGetValue(pValue, out vIndex))
            {
                WriteU29(vIndex << 1);
                return true;
            }

            // Dictionaries and lists share one counter, matching the reader's single table of
            // complex values.
            mObjects.Add(pValue, mObjectCount++);
            return false;
        }

        private void WriteObject(IDictionary pDictionary)
        {
            mStream.WriteByte(AmfConsts.Object);
            if (WriteReference(pDictionary))
                return;

            if (mAnonymousTraits >= 0)
            {
                // Later dictionaries refer to the traits by index with the class-reference flag
                // clear, as the reader expects.
                WriteU29((mAnonymousTraits << 2) | AmfConsts.AmfReferenceBit);
            }
            else
            {
                mAnonymousTraits = mTraitsCount++;
                // First dictionary: inline traits with the dynamic flag, zero sealed properties
                // and, next, an empty class name.
                WriteU29(AmfConsts.AmfReferenceBit | AmfConsts.AmfClassReferenceBit | AmfConsts.AmfDynamicBit);
                WriteString(string.Empty);
            }

            foreach (DictionaryEntry vEntry in pDictionary)
            {
                // Keys are turned into invariant strings; the empty string written after the loop
                // ends the dynamic members.
                WriteString(System.Convert.ToString(vEntry.Key, CultureInfo.InvariantCulture));
                WriteValue(vEntry.Value);
            }
            WriteString(string.Empty);
        }

        private void WriteArray(IList pList)
        {
            mStream.WriteByte(AmfConsts.Array);
            if (WriteReference(pList))
                return;

            WriteU29((pList.Count << 1) | AmfConsts.AmfReferenceBit);
            // The empty key says there is no associative part, so the reader returns a list.
            WriteString(string.Empty);
            foreach (var vValue in pList)
                WriteValue(vValue);
        }

        private void WriteU29(int pValue)
        {
            if (pValue < 0x80)
            {
                mStream.WriteByte((byte)pValue);
            }
            else if (pValue < 0x4000)
            {
                // Big-endian groups of 7 bits with the top bit marking continuation; example: 200
                // gives 0x81 0x48.
                mStream.WriteByte((byte)((pValue >> 7) | 0x80));
                mStream.WriteByte((byte)(pValue & 0x7F));
            }
            else if (pValue < 0x200000)
            {
                mStream.WriteByte((byte)((pValue >> 14) | 0x80));
                mStream.WriteByte((byte)(((pValue >> 7) & 0x7F) | 0x80));
                mStream.WriteByte((byte)(pValue & 0x7F));
            }
            else if (pValue < 0x20000000)
            {
                mStream.WriteByte((byte)((pValue >> 22) | 0x80));
                mStream.WriteByte((byte)(((pValue >> 15) & 0x7F) | 0x80));
                mStream.WriteByte((byte)(((pValue >> 8) & 0x7F) | 0x80));
                // The fourth byte carries a full 8 bits, which is why the 4-byte case shifts by
                // 22, 15 and 8.
                mStream.WriteByte((byte)(pValue & 0xFF));
            }
            else
            {
                throw new ArgumentOutOfRangeException("pValue", "Too large for AMF3 U29");
            }
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public new bool Equals(object pFirst, object pSecond)
            {
                return ReferenceEquals(pFirst, pSecond);
            }

            public int GetHashCode(object pValue)
            {
                return RuntimeHelpers.GetHashCode(pValue);
            }
        }
    }
}
