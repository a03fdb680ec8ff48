using System.Text;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Byte search and compare, PDF white-space test, and escaping of PDF names (#xx).
    /// </summary>
    internal static class SyntaxHelper
    {
        /// <summary>
        /// Index of the first occurrence of the pattern in the buffer at or after the start, or -1.
        /// </summary>
        internal static int ShowPlugin(byte[] rootCancel, int userDataSet, byte[] outputCount)
        {
            for (int i = userDataSet; i <= rootCancel.Length - outputCount.Length; i++)
            {
                if (CheckDeployment(rootCancel, i, outputCount, 0, outputCount.Length))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// True when the two ranges hold the same bytes.
        /// </summary>
        internal static bool CheckDeployment(byte[] rootCancel, int userDataSet, byte[] outputCount, int variableSet, int lockInstance)
        {
            if (userDataSet + lockInstance > rootCancel.Length || variableSet + lockInstance > outputCount.Length)
            {
                return false;
            }
            for (int i = 0; i < lockInstance; i++)
            {
                if (rootCancel[userDataSet + i] != outputCount[variableSet + i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// PDF white-space: NUL, TAB, LF, FF, CR and SPACE.
        /// </summary>
        internal static bool JoinToolbox(int rootCancel)
        {
            return rootCancel == 0 || rootCancel == 9 || rootCancel == 10 || rootCancel == 12 || rootCancel == 13 || rootCancel == 32;
        }

        /// <summary>
        /// Escapes a name; the leading slash, when present, is kept as it is.
        /// </summary>
        internal static string TestPlugin(string rootCancel, bool userDataSet)
        {
            StringBuilder result = new StringBuilder(rootCancel.Length + 1);
            int start = 0;
            if (userDataSet)
            {
                result.Append('/');
                start = 1;
            }
            for (int i = start; i < rootCancel.Length; i++)
            {
                char c = rootCancel[i];
                if (c < 33 || c > 126 || c == '#' || "()<>[]{}/%".IndexOf(c) >= 0)
                {
                    byte[] bytes = c > 255 ? Encoding.UTF8.GetBytes(c.ToString()) : new byte[] { (byte)c };
                    foreach (byte b in bytes)
                    {
                        result.Append('#').Append(b.ToString("X2"));
                    }
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// Escapes a name given without its leading slash.
        /// </summary>
        internal static string TestPlugin(string rootCancel)
        {
            return TestPlugin(rootCancel, false);
        }

        /// <summary>
        /// Resolves #xx escapes in a name.
        /// </summary>
        internal static string IncreaseDrive(string rootCancel)
        {
            if (rootCancel == null || rootCancel.IndexOf('#') < 0)
            {
                return rootCancel;
            }
            StringBuilder result = new StringBuilder(rootCancel.Length);
            for (int i = 0; i < rootCancel.Length; i++)
            {
                int value;
                if (rootCancel[i] == '#' && i + 2 < rootCancel.Length && int.TryParse(rootCancel.Substring(i + 1, 2), System.Globalization.NumberStyles.HexNumber, null, out value))
                {
                    result.Append((char)value);
                    i += 2;
                }
                else
                {
                    result.Append(rootCancel[i]);
                }
            }
            return result.ToString();
        }
    }
}
