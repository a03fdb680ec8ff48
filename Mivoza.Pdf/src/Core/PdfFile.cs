using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Destinations;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Core
{
    /// <summary>
    /// A PDF file: its catalog, information dictionary and objects, read through the xref reader
    /// (DocumentReader) and written back with header, objects, cross-reference table and trailer.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class PdfFile
    {
        private static int savePass;

        private Stream source;
        private DocumentReader reader;
        private CatalogDictionary catalog;
        private PdfCosDictionaryContainer info;

        /// <summary>
        /// A new file: a catalog with an empty page tree.
        /// </summary>
        public PdfFile()
        {
            PdfCosDictionaryContainer pages = new PdfCosDictionaryContainer();
            pages[PdfNames.Type] = PdfNames.Pages;
            pages[PdfNames.Kids] = new PdfCosArray();
            pages[PdfNames.Count] = new PdfCosNumber(0);

            catalog = new CatalogDictionary();
            catalog[PdfNames.Type] = PdfNames.Catalog;
            catalog[PdfNames.Pages] = pages;
        }

        /// <summary>
        /// Opens a file without password.
        /// </summary>
        public PdfFile(Stream stream) : this(stream, null, null)
        {
        }

        /// <summary>
        /// Opens a file: reads the cross-reference data (rebuilding it from the objects when it is
        /// damaged), sets up decryption, loads every object and the page list.
        /// </summary>
        public PdfFile(Stream stream, string password, PdfDocumentFeatures features)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }

            source = stream;
            reader = new DocumentReader(stream);
            if (!reader.ReadXref())
            {
                reader = new DocumentReader(stream);
                if (!reader.ReadHeader() || !reader.RebuildXref(0))
                {
                    throw new Exceptions.PdfInvalidDataException("The stream does not hold a PDF file.");
                }
            }

            reader.SetUpDecryption(password);
            reader.ReadCatalog();
            reader.ReadInfo();
            reader.ReadPageTreeRoot();
            reader.LoadAllObjects();
            reader.ResolveAllReferences();
            reader.LoadPages();

            catalog = reader.Catalog;
            info = reader.Info;
        }

        /// <summary>
        /// The document catalog.
        /// </summary>
        internal CatalogDictionary Catalog => catalog;

        /// <summary>
        /// The document information dictionary, or null.
        /// </summary>
        internal PdfCosDictionaryContainer Info => info;

        /// <summary>
        /// The security handler that decrypted the file (the pass-through handler for plain files), or null for a new file.
        /// </summary>
        internal PdfSecurityHandler SecurityHandler => reader != null ? reader.SecurityHandler : null;

        /// <summary>
        /// The cross-reference reader of an opened file, or null for a new file.
        /// </summary>
        internal DocumentReader Reader => reader;

        /// <summary>
        /// Number of pages.
        /// </summary>
        internal int PageCount
        {
            get
            {
                if (reader != null)
                {
                    return reader.Pages.Count;
                }
                PdfCosDictionary pages = catalog[PdfNames.Pages] as PdfCosDictionary;
                return pages != null ? pages.GetKeyValueAsInt("/Count", 0) : 0;
            }
        }

        /// <summary>
        /// Builds detached copies of the given pages (0-based), ready to be inserted in another document.
        /// </summary>
        internal PdfPage[] ExtractPages(int[] pageNumbers, bool copy)
        {
            PdfCosDictionary[] dictionaries = reader.ExtractPages(pageNumbers, copy, false);
            PdfPage[] pages = new PdfPage[dictionaries.Length];
            for (int i = 0; i < dictionaries.Length; i++)
            {
                PdfCosDictionaryContainer container = dictionaries[i] as PdfCosDictionaryContainer ?? new PdfCosDictionaryContainer(dictionaries[i]);
                container[PdfNames.Parent] = null;
                pages[i] = new PdfPage(container, true, true, true);
            }
            return pages;
        }

        /// <summary>
        /// The outline items of the file. They are read into the children of a placeholder item,
        /// because a top-level collection links into its document's Outlines dictionary and this
        /// one has no document; inserting them into a document's Outline relinks them there.
        /// </summary>
        internal PdfOutlineItemCollection ExtractOutlines()
        {
            PdfOutlineItemCollection items = new PdfOutlineItem(new PdfCosDictionary()).Items;
            PdfCosDictionary outlines = catalog[PdfNames.Outlines] as PdfCosDictionary;
            if (outlines != null)
            {
                ReadOutlineLevel(outlines[PdfNames.First] as PdfCosDictionary, items, new HashSet<PdfCosDictionary>());
            }
            return items;
        }

        private static void ReadOutlineLevel(PdfCosDictionary item, PdfOutlineItemCollection items, HashSet<PdfCosDictionary> seen)
        {
            while (item != null && seen.Add(item))
            {
                PdfCosDictionary next = item[PdfNames.Next] as PdfCosDictionary;
                PdfOutlineItem outlineItem = new PdfOutlineItem(item);
                items.Add(outlineItem);
                ReadOutlineLevel(item[PdfNames.First] as PdfCosDictionary, outlineItem.Items, seen);
                item = next;
            }
        }

        /// <summary>
        /// The named destinations of the file.
        /// </summary>
        internal PdfNamedDestinationCollection ExtractNamedDestinations(bool isNameObject)
        {
            return new PdfNamedDestinationCollection(catalog, isNameObject);
        }

        /// <summary>
        /// The document-level JavaScript blocks of the file.
        /// </summary>
        internal PdfJavaScriptBlockCollection ExtractJavaScriptFragments()
        {
            return new PdfJavaScriptBlockCollection(catalog);
        }

        /// <summary>
        /// The embedded file attachments of the file.
        /// </summary>
        internal PdfDocumentFileAttachmentCollection ExtractFileAttachments()
        {
            return new PdfDocumentFileAttachmentCollection(catalog);
        }

        /// <summary>
        /// Writes the whole file: every object reachable from the catalog and the information
        /// dictionary gets a new number.
        /// </summary>
        internal void WriteFull(Stream stream, byte[] id, PdfSecurityHandler securityHandler, bool enableObjectCompression)
        {
            Write(stream, id, securityHandler, 1, false);
        }

        /// <summary>
        /// Incremental save: the original bytes are copied, then the objects that changed (and the
        /// new ones, numbered from objectCount on) follow with their own xref section and a trailer
        /// that points back to the original one.
        /// </summary>
        internal void WriteIncremental(Stream stream, byte[] id, PdfSecurityHandler securityHandler, long objectCount)
        {
            if (reader == null)
            {
                Write(stream, id, securityHandler, 1, false);
                return;
            }

            long position = source.Position;
            source.Position = 0;
            source.CopyTo(stream);
            source.Position = position;
            TokenWriter.WriteText(stream, "\n");
            Write(stream, id, securityHandler, objectCount, true);
        }

        private void Write(Stream stream, byte[] id, PdfSecurityHandler securityHandler, long firstNumber, bool incremental)
        {
            PdfSecurityHandler handler = securityHandler ?? new NullSecurityHandler();
            int pass = System.Threading.Interlocked.Increment(ref savePass);
            if (pass == 0)
            {
                pass = System.Threading.Interlocked.Increment(ref savePass);
            }

            SaveContext saveContext = new SaveContext(pass, stream, handler, incremental);

            List<IIndirectObject> objects = new List<IIndirectObject>(catalog.CollectIndirectObjects(saveContext));
            if (info != null && info.ProcessObject(saveContext))
            {
                objects.Add(info);
            }

            long number = firstNumber;
            foreach (IIndirectObject item in objects)
            {
                number = item.AssignObjectNumber(saveContext, number);
            }

            PdfCosDictionaryContainer encryption = securityHandler != null ? securityHandler.GetEncryptionDictionary() : null;
            if (encryption != null)
            {
                number = encryption.AssignObjectNumberNoCheck(saveContext, number);
            }

            long size = number;
            foreach (IIndirectObject item in objects)
            {
                size = Math.Max(size, item.Number + 1);
            }
            saveContext.XrefOffsets = new long[size];

            if (!incremental)
            {
                // Header; the binary comment line marks the file as binary for transfer programs.
                TokenWriter.WriteText(stream, "%PDF-1.7\n%\u00E2\u00E3\u00CF\u00D3\n");
            }

            foreach (IIndirectObject item in objects)
            {
                item.Write(saveContext, item.Number);
            }

            // The encryption dictionary and the trailer are never encrypted themselves.
            saveContext.SecurityHandler = new NullSecurityHandler();
            if (encryption != null)
            {
                encryption.WriteNoCheck(saveContext, encryption.Number);
            }

            long xrefOffset = stream.Position;
            WriteXref(stream, saveContext.XrefOffsets, incremental);

            PdfCosDictionary trailer = new PdfCosDictionary();
            trailer[PdfNames.Size] = new PdfCosNumber(incremental ? Math.Max(size, reader.XrefSize) : size);
            trailer[PdfNames.Root] = catalog;
            if (info != null)
            {
                trailer[PdfNames.Info] = info;
            }
            if (encryption != null)
            {
                trailer[PdfNames.Encrypt] = encryption;
            }
            if (incremental)
            {
                trailer[PdfNames.Prev] = new PdfCosNumber(reader.StartXrefOffset);
            }
            if (id != null)
            {
                PdfCosArray idArray = new PdfCosArray();
                idArray.Add(new PdfCosString(id));
                idArray.Add(new PdfCosString(id));
                trailer[PdfNames.ID] = idArray;
            }

            TokenWriter.WriteText(stream, "trailer\n");
            trailer.Save(saveContext, 0);
            TokenWriter.WriteText(stream, "\nstartxref\n" + xrefOffset.ToString(CultureInfo.InvariantCulture) + "\n%%EOF\n");
            saveContext.SecurityHandler = handler;
            stream.Flush();
        }

        /// <summary>
        /// Writes the cross-reference table: one 20-byte entry per object, grouped in runs of
        /// consecutive written objects (in an incremental section only written objects appear).
        /// </summary>
        private static void WriteXref(Stream stream, long[] offsets, bool incremental)
        {
            TokenWriter.WriteText(stream, "xref\n");
            if (!incremental)
            {
                TokenWriter.WriteText(stream, "0 " + offsets.Length.ToString(CultureInfo.InvariantCulture) + "\n0000000000 65535 f\r\n");
                for (int i = 1; i < offsets.Length; i++)
                {
                    TokenWriter.WriteText(stream, offsets[i] > 0 ? offsets[i].ToString("D10", CultureInfo.InvariantCulture) + " 00000 n\r\n" : "0000000000 65535 f\r\n");
                }
                return;
            }

            int start = 1;
            while (start < offsets.Length)
            {
                if (offsets[start] <= 0)
                {
                    start++;
                    continue;
                }
                int end = start;
                while (end < offsets.Length && offsets[end] > 0)
                {
                    end++;
                }
                TokenWriter.WriteText(stream, start.ToString(CultureInfo.InvariantCulture) + " " + (end - start).ToString(CultureInfo.InvariantCulture) + "\n");
                for (int i = start; i < end; i++)
                {
                    TokenWriter.WriteText(stream, offsets[i].ToString("D10", CultureInfo.InvariantCulture) + " 00000 n\r\n");
                }
                start = end;
            }
        }
    }
}
