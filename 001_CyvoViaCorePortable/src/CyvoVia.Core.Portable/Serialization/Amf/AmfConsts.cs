namespace CyvoVia.Core.Serialization.Amf
{
    static class AmfConsts
    {
        internal static readonly byte AmfReferenceBit = 1;
        internal static readonly byte AmfClassReferenceBit = 2;
        internal static readonly byte AmfExternalizableBit = 4;
        internal static readonly byte AmfDynamicBit = 8;

        internal static readonly int AmfIntegerMin = -0x10000000; // (int)(Math.Pow(2, 28) * -1)
        internal static readonly int AmfIntegerMax = 0xFFFFFFF; // (int)(Math.Pow(2, 28) - 1)
    }
}
