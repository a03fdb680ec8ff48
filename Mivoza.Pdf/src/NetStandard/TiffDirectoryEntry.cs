namespace Mivoza.Pdf.NetStandard
{
    internal class TiffDirectoryEntry
    {
        private TiffTag tag;

        private TiffFieldType fieldType;

        private uint valueOffset;

        private double rationalValue;

        private int count;

        internal TiffDirectoryEntry()
        {
        }

        internal TiffTag TestPlugin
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

        internal TiffFieldType IncreaseDrive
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

        internal uint LoadServer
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

        internal double LoadView
        {
            set
            {
                rationalValue = value;
            }
        }

        internal int ProcessVector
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
