/*
 * Wraps one Cos dictionary container, which the internal constructor stores for later use.
 */
using PdfCos = Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
	class CosDictionaryContainerHolder
	{
		private PdfCos.PdfCosDictionaryContainer container;

		internal CosDictionaryContainerHolder(PdfCos.PdfCosDictionaryContainer container)
		{
			this.container = container;
		}
	}
}
