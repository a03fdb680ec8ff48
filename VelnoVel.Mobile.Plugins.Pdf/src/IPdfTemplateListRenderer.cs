/*
 * Contract for filling one PDF template from a list of records, each mapped to fields, returning
 * the produced file.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using VelnoVel.Core;
using VelnoVel.Mobile.Core.Platform;

namespace VelnoVel.Mobile.Plugins.Pdf
{
    public interface IPdfTemplateListRenderer<T>
        where T : class
    {
        Task<IFile> RenderAsync(Stream inputStream, List<T> records, ITemplateMappings<T> templateMappings, PdfTemplateRenderOptions options, Notification results);
    }
}
