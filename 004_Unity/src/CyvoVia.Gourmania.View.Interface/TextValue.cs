/*
 * Shows an integer on the sibling Unity Text, either as a scaled number or as a fraction against a
 * min/max range. The label is rewritten whenever value is assigned and whenever the component is
 * enabled, and ExecuteInEditMode makes OnEnable also run in the editor.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Interface
{
    [RequireComponent( typeof( Text ) )]
    [ExecuteInEditMode]
    public class TextValue : MonoBehaviour
    {
        /// <summary>
        /// Subtracted from both numerator and denominator in Fraction format only; Simple ignores
        /// it.
        /// </summary>
        public int   min        = 0;
        public int   max        = 10;
        /// <summary>
        /// Scales the stored value before display in both formats.
        /// </summary>
        public int   multiply   = 1;

        public FormatType format;

        public enum FormatType
        {
            Simple,
            Fraction
        }

        [NonSerialized]
        Text m_Text;

        [NonSerialized]
        Int32 m_Value;

        /// <summary>
        /// Looks up the required Text once and caches it in m_Text for later reads.
        /// </summary>
        public Text text
        {
            get
            {
                if( m_Text == null )
                {
                    m_Text = GetComponent<Text>();
                }
                return m_Text;
            }
        }

        public int value
        {
            get
            {
                return m_Value;
            }
            // Every assignment rewrites the label at once, even when the value is unchanged.
            set
            {
                m_Value      = value;
                text.text    = GetFormatedText();
            }
        }

        void OnEnable()
        {
            text.text = GetFormatedText();
        }

        /// <summary>
        /// Example: value 3, multiply 2, min 1, max 10 gives "6" for Simple and "5/9" for Fraction.
        /// </summary>
        string GetFormatedText()
        {
            switch( format )
            {
                case FormatType.Simple:
                    return string.Format( "{0}", value*multiply );

                case FormatType.Fraction:
                    return string.Format( "{0}/{1}", (value*multiply) - min, max - min );

                default:
                    return string.Empty;
            }
        }
    }
}
