/*
 * Fills the form fields of a PDF read from a stream with values from template fields, can flatten
 * and secure it, and writes the result to a new temporary file. RenderAsync matches each form
 * field through GetTemplateField and reports warnings and errors in the caller's Notification
 * instead of throwing. CreateTemporaryFileAsync supplies the output file.
 */
using VelnoVel.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Platform;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Mivoza.Pdf;
using Mivoza.Pdf.Forms;

namespace VelnoVel.Mobile.Plugins.Pdf
{
    public class PdfTemplateRenderer : IPdfTemplateRenderer
    {
        public async Task<IFile> RenderAsync(Stream inputStream, List<ITemplateField> templateFields, PdfTemplateRenderOptions options, Notification results)
        {

            // The parsing and saving run on a thread-pool task, and ConfigureAwait(false) lets the
            // await resume without the captured context.
            return await Task.Run(async () =>
            {
                // Stays null if anything fails before the file is created, so the caller then gets
                // null; a failure after creation still returns that file.
                IFile tempFile = null;

                try
                {
                    Logger.Info("PDF Plugin: Autofill PDF document - Started");

                    // Load the PDF document
                    var document = new PdfFixedDocument(inputStream);

                    // Fill the fields from the template field data
                    foreach (PdfField field in document.Form.Fields)
                    {
                        var templateField = GetTemplateField(field, templateFields);
                        if (templateField != null)
                        {
                            templateField.FillField(field, results);
                        }
                        else
                        {
                            // An unmapped field is left unfilled and only reported as a warning,
                            // so the loop goes on with the next field.
                            results.Add(new NotificationItem($"Could not find a mapping for {field.GetType().Name}: {field.Name}", SeverityType.Warning));
                        }
                    }

                    // Logs every item in results, including any the caller had already added
                    // before this call.
                    foreach (var error in results)
                    {
                        Logger.Warn("PDF Plugin: {0}", error);
                    };

                    // Flatten the fields - needed to make the signature fields preview/get saved
                    if (options.FlattenFields)
                    {
                        Logger.Info("PDF Plugin: Flattening Pdf fields...");
                        // Runs before saving so the flattened form is what gets written.
                        document.FlattenFormFields();
                    }

                    // Get file writer
                    tempFile = await CreateTemporaryFileAsync();
                    await using (var outputStream = await tempFile.OpenAsync(FileAccess.ReadWrite))
                    {
                        // Save the file
                        if (options.SecurityOptions != null)
                        {
                            Logger.Info("PDF Plugin: Securing Pdf...");
                            // Gets the output stream in place of Save.
                            document.SecurePdf(options.SecurityOptions, outputStream);
                        }
                        else
                        {
                            document.Save(outputStream);
                        }

                        // Flush the output stream
                        await outputStream.FlushAsync();
                    }
                    Logger.Info("PDF Plugin: Autofill PDF document - Done");
                }
                catch (Exception e)
                {
                    // The exception is not rethrown, so callers must check results as well as the
                    // returned file.
                    results.Add(new NotificationItem(e.Message));
                    Logger.Error(e, $"PDF Plugin: Autofill PDF document - FAILED");
                }

                return tempFile;
            }).ConfigureAwait(false);
        }

        #region Private Methods

        private async Task<IFile> CreateTemporaryFileAsync()
        {
            var outputFileName = Guid.NewGuid();
            // A new GUID name means each call gets its own file; the Temp folder is reused, and
            // ReplaceExisting overwrites any file with the same name.
            return await (await Platform.FileSystem.LocalStorage.CreateFolderAsync("Temp", CreationCollisionOption.OpenIfExists)).CreateFileAsync(outputFileName.ToString(), CreationCollisionOption.ReplaceExisting);
        }

        private ITemplateField GetTemplateField(PdfField field, List<ITemplateField> templateFields)
        {
            // The first template in list order whose Output equals the field's MappingName, Name
            // or AlternateName wins. For example, if an earlier template matches by Name and a
            // later one by MappingName, the earlier one is used.
            return templateFields.FirstOrDefault(x => x.Output == field.MappingName || x.Output == field.Name || x.Output == field.AlternateName);
        }

        #endregion
    }
}
