namespace Mivoza.Pdf.NetStandard
{
    internal class ActionSettings
    {
        private PaneManager tag;

        private PaneList fieldType;

        private uint valueOffset;

        private double rationalValue;

        private int count;

        internal ActionSettings()
        {
        }

        internal PaneManager TestPlugin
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

        internal PaneList IncreaseDrive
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
