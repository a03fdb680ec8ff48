/*
 * Fills a PDF form template that has numbered, repeating field slots with a list of records. It
 * builds one copy of the template per page of records and merges the copies into one document,
 * which is saved to a temporary file. CountRecordsPerPage works out how many slots a template page
 * holds. RenderAsync then reloads a saved copy of the template for each page and fills the fields
 * named after each mapping output plus "_1", "_2" and so on. Failures are reported through the
 * caller's Notification, and CreateTemporaryFileAsync supplies both the scratch template copy and
 * the returned file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VelnoVel.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Platform;
using Mivoza.Pdf;
using Mivoza.Pdf.Forms;

namespace VelnoVel.Mobile.Plugins.Pdf
{
	public abstract class PdfTemplateListRendererBaseUpdated<T> : IPdfTemplateListRenderer<T> where T:class
    {
        /// <summary>
        /// Returns the filled temporary file, which the caller then owns. It returns null if an
        /// exception occurred, or if there were no records or no matching slots.
        /// </summary>
        public virtual async Task<IFile> RenderAsync(Stream inputStream, List<T> records, ITemplateMappings<T> templateMappings, PdfTemplateRenderOptions options, Notification results)
        {
            return await Task.Run(async () =>
            {
                IFile tempOutputFile = null;
                IFile tempOutputFileX = null;
                try
                {
                    Logger.Info($"{this.GetType().Name}: Autofill PDF document - Started");
                    var document = new PdfFixedDocument(inputStream);
                    // The number of slots per page comes from the template's field names, not from
                    // the records.
                    double countPerPage = CountRecordsPerPage(document, records, templateMappings);
                    // With 7 records and 3 slots, this gives Math.Ceiling(7 / 3.0) = 3 pages.
                    var estPages = Math.Ceiling(records.Count / countPerPage);

                    // If no slots match, countPerPage is 0 and the division yields infinity, or
                    // NaN when there are no records. This guard then skips all output, and the
                    // method returns null.
                    if ((countPerPage > 0) && (estPages > 0))
                    {
                        // The template is saved to a scratch file so that every page can load its
                        // own unfilled copy; the loaded document itself is never filled.
                        tempOutputFileX = await CreateTemporaryFileAsync();
                        await using (var outputStreamX = await tempOutputFileX.OpenAsync(FileAccess.ReadWrite))
                        {
                            document.Save(outputStreamX);
                            await outputStreamX.FlushAsync();
                        }

                        var pages = new List<PdfFixedDocument>();

                        var counter = 0;

                        // This default instance only supplies field names for empty slots. T needs
                        // a public parameterless constructor; otherwise this throws, the catch
                        // records the error and the method returns null.
                        var nullRecord = Activator.CreateInstance<T>();

                        var pageCounter = 0;

                        while (pageCounter < estPages)
                        {
                            // Reopening the scratch file gives each page a fresh, independent
                            // template instance.
                            await using (var inputStreamX = await tempOutputFileX.OpenAsync(FileAccess.Read))
                            {
                                var document1 = new PdfFixedDocument(inputStreamX);
                                for (int i = 0; i < countPerPage; i++)
                                {
                                    if (counter < records.Count)
                                    {
                                        foreach (var templateField in templateMappings.Create(records[counter]))
                                        {
                                            // Slots are numbered from 1, so i = 0 with output
                                            // "Name" looks for the field "Name_1".
                                            var taskFieldname = $"{templateField.Output}_{i + 1}";

                                            // Takes the first field whose mapping name, name or
                                            // alternate name matches exactly and case-sensitively.
                                            // A mapping with no matching field is skipped without
                                            // a notification.
                                            var field = document1.Form.Fields.FirstOrDefault(x =>
                                                ValueEqual(x.MappingName, taskFieldname) ||
                                                ValueEqual(x.Name, taskFieldname) ||
                                                ValueEqual(x.AlternateName, taskFieldname));
                                            if (field != null)
                                            {
                                                PdfPluginPlatformExtensions.FillField(templateField, field, results);
                                            }
                                        }
                                        // counter advances only when a record is used, so it
                                        // carries on from one page to the next.
                                        counter++;
                                    }
                                    else
                                    {
                                        // Slots left over after the last record are flattened
                                        // rather than filled. With 7 records and 3 slots, page 3
                                        // fills slot 1 with record 7 and flattens slots 2 and 3.
                                        foreach (var templateField in templateMappings.Create(nullRecord))
                                        {
                                            var taskFieldname = $"{templateField.Output}_{i + 1}";

                                            var field = document1.Form.Fields.FirstOrDefault(x =>
                                                ValueEqual(x.MappingName, taskFieldname) ||
                                                ValueEqual(x.Name, taskFieldname) ||
                                                ValueEqual(x.AlternateName, taskFieldname));
                                            if (field != null)
                                            {
                                                document1.Form.FlattenField(field);
                                            }
                                        }
                                    }
                                }
                                pages.Add(document1);
                            }
                            pageCounter++;
                        }

                        // Pages are appended in the order they were built, so the record order is
                        // kept.
                        var combined = new PdfFixedDocument();

                        foreach (var pdfDoc in pages)
                        {

                            foreach (var page in pdfDoc.Pages)
                            {
                                combined.Pages.Add(page);
                            }
                        }

                        // Everything in results so far, including warnings added by FillField, is
                        // logged.
                        foreach (var notification in results)
                        {
                            Logger.Warn($"{this.GetType().Name}: {0}", notification.ToString());
                        }

                        // Flattening happens on the merged document before it is written out.
                        if (options.FlattenFields)
                        {
                            Logger.Info($"{this.GetType().Name}: Flattening Pdf fields...");
                            combined.FlattenFormFields();
                        }

                        tempOutputFile = await CreateTemporaryFileAsync();
                        await using (var outputStream = await tempOutputFile.OpenAsync(FileAccess.ReadWrite))
                        {
                            // When security options are set, SecurePdf writes the output instead
                            // of a plain Save.
                            if (options.SecurityOptions != null)
                            {
                                Logger.Info($"{this.GetType().Name}: Securing Pdf...");
                                combined.SecurePdf(options.SecurityOptions, outputStream);
                            }
                            else
                            {
                                combined.Save(outputStream);
                            }
                            await outputStream.FlushAsync();
                        }

                        Logger.Info($"{this.GetType().Name}: Autofill PDF document - Done");
                    }
                }
                catch (Exception ex)
                {
                    // The failure message goes to the caller's results. The partial output file is
                    // deleted and cleared, so the method returns null.
                    results.Add(new NotificationItem(ex.Message));
                    Logger.Error(ex, $"{this.GetType().Name}: Autofill PDF document - FAILED");
                    if (tempOutputFile != null)
                    {
                        await tempOutputFile.DeleteAsync();
                        tempOutputFile = null;
                    }
                }
                finally
                {
                    // The scratch template copy is deleted on success and on failure alike.
                    if (tempOutputFileX != null)
                    {
                        await tempOutputFileX.DeleteAsync();
                    }
                }

                if (tempOutputFile != null)
                {
                    return tempOutputFile;
                }
                return null;

            }).ConfigureAwait(false);
        }

        protected bool ValueContains(string propertyValue, string someValue)
        {
            // Null or empty property values never match, in this method and in the two helpers
            // below.
            if (string.IsNullOrEmpty(propertyValue)) return false;
            return propertyValue.Contains(someValue);
        }

        protected bool StartsWith(string propertyValue, string someValue)
        {
            if (string.IsNullOrEmpty(propertyValue)) return false;
            // This match ignores case under the current culture. The counting uses it, while the
            // slot lookup uses exact case.
            return propertyValue.StartsWith(someValue, StringComparison.CurrentCultureIgnoreCase);
        }

        protected bool ValueEqual(string propertyValue, string someValue)
        {
            if (string.IsNullOrEmpty(propertyValue)) return false;
            // string.Equals without a comparison argument is an ordinal, case-sensitive match.
            return propertyValue.Equals(someValue);
        }

        protected int CountRecordsPerPage(PdfFixedDocument document, List<T> records, ITemplateMappings<T> templateMappings)
        {
            var count = 0;

            if (records.Count > 0)
            {
                // Only the first record's mappings decide which output names are counted.
                foreach (var templateField in templateMappings.Create(records.First()))
                {
                    var templateFieldMapping = $"{templateField.Output}_";
                    // Any field whose name starts with the prefix counts, in any of its three
                    // names. For example, "Name_1" to "Name_3" give 3 for the prefix "Name_", and
                    // the largest count over all mappings wins.
                    var result = document.Form.Fields.Count(@field => StartsWith(@field.MappingName, templateFieldMapping) || StartsWith(@field.Name, templateFieldMapping) || StartsWith(@field.AlternateName, templateFieldMapping));
                    if (result > count)
                    {
                        count = result;
                    }
                }
            }

            return count;
        }

        protected async Task<IFile> CreateTemporaryFileAsync()
        {
            // A new GUID as the file name gives each call a distinct file inside the shared "Temp"
            // folder.
            var fileGuid = Guid.NewGuid();
            var tempFolder = await Platform.FileSystem.LocalStorage.CreateFolderAsync("Temp", CreationCollisionOption.OpenIfExists);
            var file = await tempFolder.CreateFileAsync(fileGuid.ToString(), CreationCollisionOption.ReplaceExisting);
            return file;
        }
    }
}
