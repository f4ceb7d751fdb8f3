/*
 * Decodes AMF3 values from a stream into plain .NET values: null, bool, int, double, string,
 * List<object> for dense arrays and Dictionary<string, object> for objects and mixed arrays.
 * ReadValue dispatches on the type marker and recurses through ReadArray and ReadObject, which
 * with ReadString share three reference tables of strings, complex values and traits. The tables
 * are filled in the order items are met and persist on the instance, so a later back-reference
 * resolves by index to anything this reader has already read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CyvoVia.Core.Serialization.Amf
{
    /// <summary>
    /// Reads one AMF3 value from a stream, sequentially. The reference tables belong to the instance.
    /// </summary>
    class AmfReader
    {
        private readonly Stream mStream;
        private readonly List<string> mStrings = new List<string>();
        private readonly List<object> mObjects = new List<object>();
        private readonly List<AmfClassDescriptor> mTraits = new List<AmfClassDescriptor>();

        public AmfReader(Stream pStream)
        {
            mStream = pStream;
        }

        public object ReadValue()
        {
            var vMarker = ReadByte();
            switch (vMarker)
            {
                case AmfConsts.Undefined:
                case AmfConsts.Null:
                    return null;
                case AmfConsts.False:
                    return false;
                case AmfConsts.True:
                    return true;
                case AmfConsts.Integer:
                    // The U29 is sign-extended from 29 bits: 0x1FFFFFFF shifts left to 0xFFFFFFF8
                    // (-8) and arithmetically back to -1.
                    return (ReadU29() << 3) >> 3;
                case AmfConsts.Double:
                    return ReadDouble();
                case AmfConsts.String:
                    return ReadString();
                case AmfConsts.Array:
                    return ReadArray();
                case AmfConsts.Object:
                    return ReadObject();
                default:
                    throw new NotSupportedException(string.Format("AMF3 type marker 0x{0:X2} is not supported", vMarker));
            }
        }

        private string ReadString()
        {
            var vHeader = ReadU29();
            // With the flag clear, the rest of the header is an index into the strings already
            // read.
            if ((vHeader & AmfConsts.AmfReferenceBit) == 0)
                return mStrings[vHeader >> 1];

            var vLength = vHeader >> 1;
            // The empty string is never added to the table, matching what the writer registers.
            if (vLength == 0)
                return string.Empty;

            var vString = Encoding.UTF8.GetString(ReadBytes(vLength));
            mStrings.Add(vString);
            return vString;
        }

        /// <summary>
        /// A dense array reads as a list, an array with an associative part as a dictionary
        /// (the dense values under the keys "0", "1", ...).
        /// </summary>
        private object ReadArray()
        {
            var vHeader = ReadU29();
            if ((vHeader & AmfConsts.AmfReferenceBit) == 0)
                return mObjects[vHeader >> 1];

            var vCount = vHeader >> 1;
            var vKey = ReadString();
            if (vKey.Length == 0)
            {
                var vList = new List<object>(vCount);
                // Registered before its elements are read so an element that refers back to this
                // array finds it at the right index.
                mObjects.Add(vList);
                for (var i = 0; i < vCount; i++)
                    vList.Add(ReadValue());
                return vList;
            }

            var vDictionary = new Dictionary<string, object>();
            mObjects.Add(vDictionary);
            // Associative pairs run until an empty key; the dense part follows them.
            for (; vKey.Length != 0; vKey = ReadString())
                vDictionary[vKey] = ReadValue();
            for (var i = 0; i < vCount; i++)
                vDictionary[i.ToString()] = ReadValue();
            return vDictionary;
        }

        private object ReadObject()
        {
            var vHeader = ReadU29();
            if ((vHeader & AmfConsts.AmfReferenceBit) == 0)
                return mObjects[vHeader >> 1];

            AmfClassDescriptor vTraits;
            if ((vHeader & AmfConsts.AmfClassReferenceBit) == 0)
            {
                // Traits reference: the header shifted past both flag bits indexes the traits read
                // earlier.
                vTraits = mTraits[vHeader >> 2];
            }
            else
            {
                if ((vHeader & AmfConsts.AmfExternalizableBit) != 0)
                    throw new NotSupportedException("AMF3 externalizable objects are not supported: " + ReadString());

                vTraits = new AmfClassDescriptor(ReadString(), vHeader);
                // Reads Size sealed property names, whose values follow in this order for this and
                // every later object that references these traits.
                for (var i = 0; i < vTraits.Size; i++)
                    vTraits.Properties.Add(ReadString());
                mTraits.Add(vTraits);
            }

            var vObject = new Dictionary<string, object>();
            // As with arrays, registered before its members are read so nested back-references
            // resolve.
            mObjects.Add(vObject);
            foreach (var vProperty in vTraits.Properties)
                vObject[vProperty] = ReadValue();
            if (vTraits.Dynamic)
                for (var vKey = ReadString(); vKey.Length != 0; vKey = ReadString())
                    vObject[vKey] = ReadValue();
            return vObject;
        }

        private int ReadU29()
        {
            var vResult = 0;
            for (var i = 0; i < 4; i++)
            {
                var vByte = ReadByte();
                if (i == 3)
                    return (vResult << 8) | vByte;

                // Each of the first three bytes gives 7 bits and continues while its top bit is
                // set; a fourth byte gives all 8. Example: 0x81 0x48 gives (1 << 7) | 0x48 = 200.
                vResult = (vResult << 7) | (vByte & 0x7F);
                if ((vByte & 0x80) == 0)
                    break;
            }
            return vResult;
        }

        private double ReadDouble()
        {
            var vBytes = ReadBytes(8);
            // AMF3 doubles are big-endian, so the bytes are reversed on little-endian hosts before
            // conversion.
            if (BitConverter.IsLittleEndian)
                Array.Reverse(vBytes);
            return BitConverter.ToDouble(vBytes, 0);
        }

        private int ReadByte()
        {
            var vByte = mStream.ReadByte();
            if (vByte < 0)
                throw new EndOfStreamException("Unexpected end of AMF3 data");
            return vByte;
        }

        private byte[] ReadBytes(int pCount)
        {
            var vBytes = new byte[pCount];
            // Read may return fewer bytes than asked, so it loops until the count is filled; a
            // return of 0 means the data ended early.
            for (var vOffset = 0; vOffset < pCount; )
            {
                var vRead = mStream.Read(vBytes, vOffset, pCount - vOffset);
                if (vRead <= 0)
                    throw new EndOfStreamException("Unexpected end of AMF3 data");
                vOffset += vRead;
            }
            return vBytes;
        }
    }
}
