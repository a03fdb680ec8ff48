/*
 * Fills a PDF form template with a list of records, repeating the template page as often as needed
 * so that every record gets a numbered slot. Slot fields are named after a mapping's Output plus
 * "_" and a 1-based slot number, and the slots per page are taken from the largest such field
 * group. Each page is reloaded from a saved copy of the template, filled, then saved to its own
 * temp file. The pages are then appended into one result document, which can be flattened and
 * secured before it is written to a temp file. Errors go into the caller's Notification, and the
 * intermediate temp files are deleted in the finally block.
 */
using VelnoVel.Core;
using static VelnoVel.Mobile.Core.Mxp;
using VelnoVel.Mobile.Core.Platform;
using VelnoVel.Mobile.Plugins.Pdf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Mivoza.Pdf;

namespace VelnoVel.Mobile.WorkManager.Pdf
{
    public abstract class PdfTemplateListRendererBaseUpdated<T> : IPdfTemplateListRenderer<T> where T : class
    {
        /// <summary>
        /// Returns false for a null or empty value; otherwise it is a case-sensitive ordinal
        /// substring test.
        /// </summary>
        protected bool ValueContains(string propertyValue, string someValue)
        {
            return !string.IsNullOrEmpty(propertyValue) && propertyValue.Contains(someValue);
        }

        /// <summary>
        /// Matches the prefix ignoring case, while ValueEqual below compares with case, so slot
        /// counting is more lenient than slot filling.
        /// </summary>
        private bool StartsWith(string propertyValue, string someValue)
        {
            return !string.IsNullOrEmpty(propertyValue) && propertyValue.StartsWith(someValue, StringComparison.OrdinalIgnoreCase);
        }

        private bool ValueEqual(string propertyValue, string someValue)
        {
            return !string.IsNullOrEmpty(propertyValue) && propertyValue.Equals(someValue);
        }

        /// <summary>
        /// Builds mappings from the first record only and returns the largest number of form fields
        /// sharing any one Output + "_" prefix, e.g. fields Name_1, Name_2, Name_3 and Date_1,
        /// Date_2 give 3; an empty list gives 0. A field is counted once even if several of its
        /// names match.
        /// </summary>
        private int CountRecordsPerPage(PdfFixedDocument document, List<T> records, ITemplateMappings<T> templateMappings)
        {
            int counter = 0;

            if (records.Count > 0)
            {
                foreach(var templateField in templateMappings.Create(records.First()))
                {
                    var templateFieldMapping = templateField.Output + "_";

                    var count = document.Form.Fields.Count(field => StartsWith(field.MappingName, templateFieldMapping)
                        || StartsWith(field.Name, templateFieldMapping)
                        || StartsWith(field.AlternateName, templateFieldMapping));

                    if (count > counter)
                    {
                        counter = count;
                    }
                }
            }

            return counter;
        }

        /// <summary>
        /// Opens or creates the local "Temp" folder and creates a file there named by a new GUID,
        /// renamed by GenerateUniqueName if the name already exists.
        /// </summary>
        protected async Task<IFile> CreateTemporaryFileAsync()
        {
            var outputFileName = Guid.NewGuid();
            var outputFolder = await global::VelnoVel.Mobile.Core.Mxp.Platform.FileSystem.LocalStorage.CreateFolderAsync("Temp", CreationCollisionOption.OpenIfExists);
            return await outputFolder.CreateFileAsync(outputFileName.ToString(), CreationCollisionOption.GenerateUniqueName);
        }

        /// <summary>
        /// Does all work on a thread-pool task and returns null when the template has no slot
        /// fields or there are no records, since the main branch is then skipped.
        /// </summary>
        public virtual async Task<IFile> RenderAsync(System.IO.Stream inputStream, List<T> records, ITemplateMappings<T> templateMappings, PdfTemplateRenderOptions options, Notification results)
        {
            return await Task.Run(async () =>
            {
                IFile mainTempFile = null;
                IFile resultTempFile = null;

                var tempFiles = new List<IFile>();
                try
                {
                    Logger.Info($"{GetType().Name}: Autofill PDF document - Started");

                    var mainDocument = new PdfFixedDocument(inputStream);

                    // Kept as a double so the division below is not integer division: 7 records
                    // with 3 slots gives Math.Ceiling(2.33) = 3 pages.
                    double recordsPerPage = CountRecordsPerPage(mainDocument, records, templateMappings);

                    var pageCounter = Math.Ceiling(records.Count / recordsPerPage);

                    // With no slots the division yields NaN (0/0) or infinity, so both conditions
                    // are checked before any page is built.
                    if (recordsPerPage > 0 && pageCounter > 0)
                    {
                        // The input stream is read only once; saving the template here lets each
                        // page be reopened as an independent copy.
                        var mainTempOutputFile = await CreateTemporaryFileAsync();
                        mainTempFile = mainTempOutputFile;
                        await using (var mainOutputFileStream = await mainTempFile.OpenAsync(System.IO.FileAccess.ReadWrite))
                        {
                            mainDocument.Save(mainOutputFileStream);
                            await mainOutputFileStream.FlushAsync();
                        }

                        var documents = new List<PdfFixedDocument>();
                        var startingRecord = 0;
                        // Requires T to have a public parameterless constructor; otherwise the
                        // exception is caught below and reported through results.
                        var emptyRecord = Activator.CreateInstance<T>();
                        for (int i = 0; i < pageCounter; i++)
                        {
                            await using (var stream = await mainTempFile.OpenAsync(System.IO.FileAccess.Read))
                            {
                                var document = new PdfFixedDocument(stream);
                                // startingRecord carries across pages, so with 3 slots the first
                                // slot of page 2 takes record index 3.
                                for (int j = 0; j < recordsPerPage; j++)
                                {
                                    if (startingRecord < records.Count)
                                    {
                                        foreach (var templateField in templateMappings.Create(records[startingRecord]))
                                        {
                                            // Slot j = 1 and Output "Name" give the field name
                                            // "Name_2".
                                            var taskFieldname = string.Format("{0}_{1}", templateField.Output, j + 1);
                                            var targetField = document.Form.Fields.FirstOrDefault(x => ValueEqual(x.MappingName, taskFieldname) || ValueEqual(x.Name, taskFieldname) || ValueEqual(x.AlternateName, taskFieldname));
                                            if (targetField != null)
                                            {
                                                templateField.FillField(targetField, results);
                                            }
                                        }
                                        startingRecord++;
                                    }
                                    else
                                    {
                                        // Mappings from the blank instance are used only for their
                                        // Output names, so the unused slots on the last page are
                                        // flattened rather than filled.
                                        foreach (var templateField in templateMappings.Create(emptyRecord))
                                        {
                                            var taskFieldname = string.Format("{0}_{1}", templateField.Output, j + 1);
                                            var targetField = document.Form.Fields.FirstOrDefault(x => ValueEqual(x.MappingName, taskFieldname) || ValueEqual(x.Name, taskFieldname) || ValueEqual(x.AlternateName, taskFieldname));
                                            if (targetField != null)
                                            {
                                                document.Form.FlattenField(targetField);
                                            }
                                        }
                                    }
                                }
                                // Every page stays in memory until all pages are built, and only
                                // then is each one saved.
                                documents.Add(document);
                            }
                        }

                        // Each filled page goes to its own temp file, because the result document
                        // is assembled by appending these files from streams.
                        foreach (var document in documents)
                        {
                            var tempOutputFile = await CreateTemporaryFileAsync();
                            await using (var outputFileStream = await tempOutputFile.OpenAsync(System.IO.FileAccess.ReadWrite))
                            {
                                document.Save(outputFileStream);
                                await outputFileStream.FlushAsync();
                            }
                            tempFiles.Add(tempOutputFile);
                        }

                        var resultDocument = new PdfFixedDocument();
                        foreach (var tempFile in tempFiles)
                        {
                            await using (var stream = await tempFile.OpenAsync(System.IO.FileAccess.Read))
                            {
                                resultDocument.AppendFile(stream);
                            }
                        }

                        // Logs each item in results as a warning, including items added by
                        // FillField and any items that were already in the list when the method
                        // was called.
                        foreach (var item in results)
                        {
                            global::VelnoVel.Mobile.Core.Mxp.Logger.Warn($"{GetType().Name}: {{0}}", item.ToString());
                        }

                        // Flattening is applied to the merged document, so it covers the fields on
                        // every page at once.
                        if (options.FlattenFields)
                        {
                            Logger.Info($"{GetType().Name}: Flattening Pdf fields...");
                            resultDocument.FlattenFormFields();
                        }

                        resultTempFile = await CreateTemporaryFileAsync();
                        await using (var outputFileStream = await resultTempFile.OpenAsync(System.IO.FileAccess.ReadWrite))
                        {
                            // When security options are set, SecurePdf writes the output stream
                            // instead of a plain Save.
                            if (options.SecurityOptions != null)
                            {
                                Logger.Info($"{GetType().Name}: Securing Pdf...");
                                resultDocument.SecurePdf(options.SecurityOptions, outputFileStream);
                            }
                            else
                            {
                                resultDocument.Save(outputFileStream);
                            }

                            await outputFileStream.FlushAsync();
                        }

                        Logger.Info($"{GetType().Name}: Autofill PDF document - Done");
                    }
                }
                catch (Exception ex)
                {
                    // The failure is reported through the caller's Notification rather than
                    // rethrown, and a partly written result file is deleted.
                    results.Add(new NotificationItem(ex.Message));
                    Logger.Error(ex, $"{GetType().Name}: Autofill PDF document - FAILED");

                    if (resultTempFile != null)
                    {
                        await resultTempFile.DeleteAsync();
                    }
                }
                finally
                {
                    // Runs whether rendering succeeded or failed, removing the per-page files and
                    // the template copy.
                    foreach (var tempFile in tempFiles)
                    {
                        await tempFile.DeleteAsync();
                    }

                    if (mainTempFile != null)
                    {
                        await mainTempFile.DeleteAsync();
                    }
                }

                // Returns the result file, or null when no pages were rendered.
                return resultTempFile;
            }).ConfigureAwait(false);
        }
    }
}
