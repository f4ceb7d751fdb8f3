/*
 * Turns a tree of nulls, bools, numbers, dictionaries, other enumerables and strings into compact
 * JSON text by recursive descent into one StringBuilder. Numbers and keys are formatted with the
 * invariant culture so the output doesn't depend on the thread's locale, and a value of any other
 * type is written as its string form in quotes.
 */
using System.Collections;
using System.Globalization;
using System.Text;

namespace CyvoVia.Core.Serialization
{
    /// <summary>
    /// Writes data (dictionaries, lists, numbers, strings) as JSON text, for the log.
    /// </summary>
    public static class JsonSerializer
    {
        public static string Serialize(object pValue)
        {
            var vBuilder = new StringBuilder();
            Write(vBuilder, pValue);
            return vBuilder.ToString();
        }

        private static void Write(StringBuilder pBuilder, object pValue)
        {
            if (pValue == null)
            {
                pBuilder.Append("null");
            }
            else if (pValue is bool)
            {
                pBuilder.Append((bool)pValue ? "true" : "false");
            }
            else if (pValue is double || pValue is float)
            {
                var vValue = System.Convert.ToDouble(pValue, CultureInfo.InvariantCulture);
                // JSON has no NaN or infinity, so those become null; "R" keeps enough digits to
                // round-trip the double.
                pBuilder.Append(double.IsNaN(vValue) || double.IsInfinity(vValue) ? "null" : vValue.ToString("R", CultureInfo.InvariantCulture));
            }
            else if (pValue is int || pValue is long || pValue is short || pValue is byte || pValue is sbyte
                || pValue is ushort || pValue is uint || pValue is ulong || pValue is decimal)
            {
                pBuilder.Append(System.Convert.ToString(pValue, CultureInfo.InvariantCulture));
            }
            else if (pValue is IDictionary)
            {
                // IDictionary is checked before IEnumerable because dictionaries are enumerable
                // too and would otherwise come out as arrays of entries.
                pBuilder.Append('{');
                var vFirst = true;
                foreach (DictionaryEntry vEntry in (IDictionary)pValue)
                {
                    if (!vFirst)
                        pBuilder.Append(',');
                    vFirst = false;
                    // Keys of any type are written as quoted strings, e.g. the int key 3 as "3".
                    WriteString(pBuilder, System.Convert.ToString(vEntry.Key, CultureInfo.InvariantCulture));
                    pBuilder.Append(':');
                    Write(pBuilder, vEntry.Value);
                }
                pBuilder.Append('}');
            }
            else if (pValue is IEnumerable && !(pValue is string))
            {
                // Strings are excluded from this branch since they are enumerable too; they fall
                // through to the last branch and are quoted.
                pBuilder.Append('[');
                var vFirst = true;
                foreach (var vItem in (IEnumerable)pValue)
                {
                    if (!vFirst)
                        pBuilder.Append(',');
                    vFirst = false;
                    Write(pBuilder, vItem);
                }
                pBuilder.Append(']');
            }
            else
            {
                // The null fallback keeps WriteString from receiving null.
                WriteString(pBuilder, System.Convert.ToString(pValue, CultureInfo.InvariantCulture) ?? string.Empty);
            }
        }

        private static void WriteString(StringBuilder pBuilder, string pValue)
        {
            pBuilder.Append('"');
            foreach (var vChar in pValue)
            {
                switch (vChar)
                {
                    case '"': pBuilder.Append("\\\""); break;
                    case '\\': pBuilder.Append("\\\\"); break;
                    case '\n': pBuilder.Append("\\n"); break;
                    case '\r': pBuilder.Append("\\r"); break;
                    case '\t': pBuilder.Append("\\t"); break;
                    default:
                        if (vChar < ' ')
                            pBuilder.AppendFormat("\\u{0:x4}", (int)vChar);
                        else
                            pBuilder.Append(vChar);
                        break;
                }
            }
            pBuilder.Append('"');
        }
    }
}
