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
        internal static void CheckDeployment(Stream rootCancel, string userDataSet)
        {
            if (userDataSet == null)
            {
                return;
            }

            byte[] bytes = new byte[userDataSet.Length];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = (byte)userDataSet[i];
            }
            rootCancel.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Writes each real number in PDF form (no exponent, at most 6 decimals), each followed by a space.
        /// </summary>
        internal static void BatchBuildTextFile(Stream rootCancel, params double[] userDataSet)
        {
            for (int i = 0; i < userDataSet.Length; i++)
            {
                double value = userDataSet[i];
                if (double.IsNaN(value) || double.IsInfinity(value))
                {
                    value = 0;
                }
                string text = value.ToString("0.######", CultureInfo.InvariantCulture);
                if (text == "-0")
                {
                    text = "0";
                }
                CheckDeployment(rootCancel, text);
                rootCancel.WriteByte(32);
            }
        }

        /// <summary>
        /// Writes count numbers of the array from the offset on, each followed by a space.
        /// </summary>
        internal static void BatchBuildTextFile(Stream rootCancel, double[] userDataSet, int outputCount, int variableSet)
        {
            for (int i = outputCount; i < outputCount + variableSet; i++)
            {
                BatchBuildTextFile(rootCancel, userDataSet[i]);
            }
        }

        /// <summary>
        /// Writes each integer followed by a space.
        /// </summary>
        internal static void TestPlugin(Stream rootCancel, params long[] userDataSet)
        {
            for (int i = 0; i < userDataSet.Length; i++)
            {
                CheckDeployment(rootCancel, userDataSet[i].ToString(CultureInfo.InvariantCulture));
                rootCancel.WriteByte(32);
            }
        }

        /// <summary>
        /// Writes a colour of 1 (gray), 3 (RGB) or 4 (CMYK) components and the matching stroking or non-stroking operator.
        /// </summary>
        internal static void ShowPlugin(Stream rootCancel, double[] userDataSet, int outputCount, int variableSet, bool lockInstance)
        {
            for (int i = outputCount; i < outputCount + variableSet; i++)
            {
                BatchBuildTextFile(rootCancel, userDataSet[i]);
            }

            string op;
            switch (variableSet)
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
            CheckDeployment(rootCancel, (lockInstance ? op.ToUpperInvariant() : op) + "\n");
        }
    }
}
