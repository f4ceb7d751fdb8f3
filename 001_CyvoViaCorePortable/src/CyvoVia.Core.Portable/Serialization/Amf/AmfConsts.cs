/*
 * Defines AMF3 type marker bytes, single-bit flags for descriptor fields, and the range that fits
 * the format's 29-bit signed integer.
 */
namespace CyvoVia.Core.Serialization.Amf
{
    static class AmfConsts
    {
        /// <summary>
        /// Each flag is a distinct power of two, so they are tested with a bitwise AND, as
        /// AmfClassDescriptor.Dynamic does.
        /// </summary>
        internal static readonly byte AmfReferenceBit = 1;
        internal static readonly byte AmfClassReferenceBit = 2;
        internal static readonly byte AmfExternalizableBit = 4;
        internal static readonly byte AmfDynamicBit = 8;

        internal static readonly int AmfIntegerMin = -0x10000000; // (int)(Math.Pow(2, 28) * -1)
        internal static readonly int AmfIntegerMax = 0xFFFFFFF; // (int)(Math.Pow(2, 28) - 1)

        // AMF3 type markers
        internal const byte Undefined = 0x00;
        internal const byte Null = 0x01;
        internal const byte False = 0x02;
        internal const byte True = 0x03;
        internal const byte Integer = 0x04;
        internal const byte Double = 0x05;
        internal const byte String = 0x06;
        internal const byte Array = 0x09;
        internal const byte Object = 0x0A;
    }
}
