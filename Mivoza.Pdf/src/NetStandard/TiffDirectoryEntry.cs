/*
 * Holds one parsed 12-byte TIFF directory entry as TiffFile.ReadDirectoryEntry fills it: tag,
 * field type, value count and the four-byte value field, plus the divided-out fraction for
 * Rational entries.
 */
namespace Mivoza.Pdf.NetStandard
{
    internal class TiffDirectoryEntry
    {
        private TiffTag tag;

        private TiffFieldType fieldType;

        /// <summary>
        /// Holds the value itself when Count is 1, and otherwise the stream position the values
        /// start at; TiffPage reads it both ways.
        /// </summary>
        private uint valueOffset;

        private double rationalValue;

        private int count;

        internal TiffDirectoryEntry()
        {
        }

        internal TiffTag Tag
        {
            get
            {
                return tag;
            }

            set
            {
                tag = value;
            }
        }

        internal TiffFieldType FieldType
        {
            get
            {
                return fieldType;
            }

            set
            {
                fieldType = value;
            }
        }

        internal uint ValueOffset
        {
            get
            {
                return valueOffset;
            }

            set
            {
                valueOffset = value;
            }
        }

        internal double RationalValue
        {
            set
            {
                rationalValue = value;
            }
        }

        internal int Count
        {
            get
            {
                return count;
            }

            set
            {
                count = value;
            }
        }
    }
}
