using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    internal class AspectType : PdfCosName
    {
        public AspectType (string value) : base(value)
        {
        }

        internal override void Save (ResourceType saveContext, long objectNumber)
        {
            // Writes value as it is, without the processing in PdfCosName.Save.
            DockingPaneContext.CheckDeployment(saveContext.EncryptedKey, value);
        }
    }
}
