/*
 * Contract for filling a PDF template read from a stream with a ready-made field list, returning
 * the produced file.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Platform;

namespace VelnoVel.Mobile.Plugins.Pdf
{
    public interface IPdfTemplateRenderer
    {
        Task<IFile> RenderAsync(Stream inputStream, List<ITemplateField> templateFields, PdfTemplateRenderOptions options, Notification results);
    }
}
