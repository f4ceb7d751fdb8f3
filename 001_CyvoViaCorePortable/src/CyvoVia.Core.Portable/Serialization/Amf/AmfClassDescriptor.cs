/*
 * Holds a class name, an integer descriptor and a list of property names, and decodes the
 * descriptor's dynamic flag and a size field from its bits.
 */
using System.Collections.Generic;

namespace CyvoVia.Core.Serialization.Amf
{
    class AmfClassDescriptor
    {
        private readonly string mClass;
        private readonly int mDescription;
        private List<string> mProperties;

        public AmfClassDescriptor(string pClass, int pDesc)
        {
            mClass = pClass;
            mDescription = pDesc;

            mProperties = new List<string>();
        }

        public bool Dynamic
        {
            get { return (0 != (mDescription & AmfConsts.AmfDynamicBit)); }
        }

        public int Size
        {
            // Drops the low four flag bits: a descriptor of 0x2B gives a Size of 2.
            get { return mDescription >> 4; }
        }

        public List<string> Properties
        {
            get { return mProperties; }
        }
    }
}
