using System.Globalization;
using System.IO;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Writes PDF tokens to a stream: ASCII text, numbers followed by a space, and colour operators.
    /// </summary>
    internal static class TokenWriter
    {
        /// <summary>
        /// Writes the text one byte per character.
        /// </summary>
        internal static void WriteText(Stream stream, string text)
        {
            if (text == null)
            {
                return;
            }

            byte[] bytes = new byte[text.Length];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = (byte)text[i];
            }
            stream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Writes each real number in PDF form (no exponent, at most 6 decimals), each followed by a space.
        /// </summary>
        internal static void WriteNumbers(Stream stream, params double[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                double value = values[i];
                if (double.IsNaN(value) || double.IsInfinity(value))
                {
                    value = 0;
                }
                string text = value.ToString("0.######", CultureInfo.InvariantCulture);
                if (text == "-0")
                {
                    text = "0";
                }
                WriteText(stream, text);
                stream.WriteByte(32);
            }
        }

        /// <summary>
        /// Writes count numbers of the array from the offset on, each followed by a space.
        /// </summary>
        internal static void WriteNumbers(Stream stream, double[] values, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++)
            {
                WriteNumbers(stream, values[i]);
            }
        }

        /// <summary>
        /// Writes each integer followed by a space.
        /// </summary>
        internal static void WriteIntegers(Stream stream, params long[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                WriteText(stream, values[i].ToString(CultureInfo.InvariantCulture));
                stream.WriteByte(32);
            }
        }

        /// <summary>
        /// Writes a colour of 1 (gray), 3 (RGB) or 4 (CMYK) components and the matching stroking or non-stroking operator.
        /// </summary>
        internal static void WriteColor(Stream stream, double[] components, int offset, int count, bool stroking)
        {
            for (int i = offset; i < offset + count; i++)
            {
                WriteNumbers(stream, components[i]);
            }

            string op;
            switch (count)
            {
                case 1:
                    op = "g";
                    break;
                case 4:
                    op = "k";
                    break;
                default:
                    op = "rg";
                    break;
            }
            WriteText(stream, (stroking ? op.ToUpperInvariant() : op) + "\n");
        }
    }
}
