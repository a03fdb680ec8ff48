/*
 * Parses a PDF file on demand from a seekable stream. It first builds an array of cross-reference
 * entries indexed by object number, either by following startxref through the chain of xref tables
 * and streams or, with RebuildXref, by scanning every object header in the file. Each entry caches
 * its parsed object, which ResolveReference fills on first use. The steps build on one another:
 * the xref comes first, SetUpDecryption installs the handler that later reads pass along,
 * ReadCatalog precedes every catalog method, and ReadPageTreeRoot precedes the page methods.
 * Loaders write resolved objects back into their parents and then clear IsModified.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Mivoza.Pdf;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Security;
using Mivoza.Pdf.Core.Exceptions;

namespace Mivoza.Pdf.NetStandard
{
    internal class DocumentReader
    {
        /// <summary>
        /// Every read in this class, including the parser's, goes through this one buffered stream,
        /// so a Seek here decides where the next parse starts. Nested resolutions move it, which is
        /// why the code seeks again before each read.
        /// </summary>
        private BufferedReadStream source;
        private ObjectParser parser;
        private PdfSecurityHandler securityHandler;
        /// <summary>
        /// Set by ReadHeader to the three bytes that follow the five-byte signature, decoded as
        /// text.
        /// </summary>
        private string version;
        private long startXrefOffset;
        /// <summary>
        /// The first section read, the one startxref points to, fixes usesXrefStream. Sections
        /// reached later through /XRefStm or /Prev don't change it, so a file whose newest section
        /// is a stream and whose older one is a table still reports true. RebuildXref sets neither
        /// field.
        /// </summary>
        private bool xrefKindKnown;
        private bool usesXrefStream;
        /// <summary>
        /// One 1 MiB scratch array shared by the header check, the tokenizer and every ReadObject
        /// and ReadStream call. Its contents hold only until the next parse step, and ReadHeader
        /// and RebuildXref search it straight after reading into it.
        /// </summary>
        private byte[] buffer = new byte[1048576];
        /// <summary>
        /// Trailer dictionaries, held as streams so that xref streams and classic trailers share
        /// one type. ReadXrefChain appends them newest first, so trailers[0] is the section at
        /// startxref. RebuildXref inserts at the front, so after a rebuild trailers[0] is the last
        /// trailer found in the file. SetUpDecryption, ReadCatalog and ReadInfo read only
        /// trailers[0].
        /// </summary>
        private List<PdfCosStream> trailers;
        private CatalogDictionary catalog;
        private PdfCosDictionary ocProperties;
        private PdfCosDictionary acroForm;
        private PdfCosDictionaryContainer info;
        /// <summary>
        /// Indexed by object number; a null slot means no section described that number. Each entry
        /// carries the letter n, o or f, a file offset or the number of the containing object
        /// stream, and StreamReference, the cached parsed object that ResolveReference fills and
        /// that later methods read and replace.
        /// </summary>
        private XrefEntry[] xrefEntries;
        /// <summary>
        /// CollectPages fills this with the leaf page dictionaries in document order and puts each
        /// leaf's original object number into pageObjectNumbers in the same order; GetPageIndex
        /// searches the number list.
        /// </summary>
        private List<PdfCosObject> pageList;
        private List<long> pageObjectNumbers;
        /// <summary>
        /// Taken from the root /Count in ReadPageTreeRoot, it bounds FindPage and LoadPage; until
        /// that call it is 0, and every page request throws.
        /// </summary>
        private int pageCount;

        internal DocumentReader(Stream stream)
        {
            this.source = new BufferedReadStream(stream);
            parser = new ObjectParser(this.source);

            trailers = new List<PdfCosStream>();
            pageList = new List<PdfCosObject>();
            pageObjectNumbers = new List<long>();
        }

        internal void SetUpDecryption(string password)
        {
            // Starts with the null handler, so the encryption dictionary itself, and any document
            // without an indirect /Encrypt entry, is read without decryption. The parser's handler
            // is replaced only when an encryption dictionary resolves.
            securityHandler = new NullSecurityHandler();

            PdfCosIndirectReference openParameters = trailers[0]["/Encrypt"] as PdfCosIndirectReference;
            if (openParameters != null)
            {
                PdfCosDictionaryContainer encryptDict = ResolveReference(openParameters, securityHandler) as PdfCosDictionaryContainer;
                if (encryptDict != null)
                {
                    // Inlines the indirect values inside the encryption dictionary, without
                    // renumbering, so the handler factory sees only direct objects.
                    ResolveNestedReferences(encryptDict, false);
                    byte[] documentId = null;

                    PdfCosArray idArray = trailers[0]["/ID"] as PdfCosArray;
                    if (idArray != null)
                    {
                        // Only the first /ID string is used; documentId stays null when the
                        // trailer has no /ID array.
                        documentId = (idArray[0] as PdfCosString).BinaryValue;
                    }

                    securityHandler = PdfStandardSecurityHandler.Create(encryptDict, documentId, password);
                    // The parser uses the new handler for objects it reads from now on; objects
                    // already cached in xrefEntries, the encryption dictionary among them, were
                    // parsed before this point.
                    parser.SecurityHandler = securityHandler;
                }
            }
        }

        internal void ReadCatalog()
        {
            // The root must be an indirect reference in the newest trailer; a missing key, a
            // direct value, or a reference that doesn't resolve to a container all throw.
            PdfCosIndirectReference rootReference = trailers[0][PdfNames.Root] as PdfCosIndirectReference;
            if (rootReference == null)
            {
                throw new PdfInvalidDataException("Root entry is missing in file trailer.");
            }

            PdfCosDictionaryContainer rootDict = ResolveReference(rootReference, securityHandler) as PdfCosDictionaryContainer;
            if (rootDict == null)
            {
                throw new PdfInvalidDataException("Root object is missing in Pdf file.");
            }

            // Wrapping the root in CatalogDictionary and storing the wrapper in its xref entry
            // makes every later resolution of the root reference return this same instance instead
            // of the plain container.
            catalog = new CatalogDictionary(rootDict);
            catalog.LoadedNumber = rootDict.LoadedNumber;
            catalog.OriginalObjectNumber = rootDict.LoadedNumber;
            xrefEntries[rootDict.LoadedNumber].StreamReference = catalog;
        }

        internal void ReadOCProperties()
        {
            // Each level below follows one pattern: use the value if it is already direct,
            // otherwise resolve its reference. Resolved /D, /ON, /OFF and /Locked values are
            // written back into their parent so later readers find objects, not references. The
            // resolved /OCProperties itself is kept only in the field.
            ocProperties = catalog[PdfNames.OCProperties] as PdfCosDictionary;
            if (ocProperties == null)
            {
                PdfCosIndirectReference ocReference = catalog[PdfNames.OCProperties] as PdfCosIndirectReference;
                if (ocReference != null)
                {
                    ocProperties = ResolveReference(ocReference, securityHandler) as PdfCosDictionary;
                }
            }

            if (ocProperties != null)
            {
                PdfCosDictionary defaultDict = ocProperties[PdfNames.D] as PdfCosDictionary;
                if (defaultDict == null)
                {
                    PdfCosIndirectReference defaultReference = ocProperties[PdfNames.D] as PdfCosIndirectReference;
                    if (defaultReference != null)
                    {
                        defaultDict = ResolveReference(defaultReference, securityHandler) as PdfCosDictionary;
                        if (defaultDict != null)
                        {
                            ocProperties[PdfNames.D] = defaultDict;
                        }
                    }
                }

                if (defaultDict != null)
                {
                    PdfCosArray onArray = defaultDict[PdfNames.ON] as PdfCosArray;
                    if (onArray == null)
                    {
                        PdfCosIndirectReference onReference = defaultDict[PdfNames.ON] as PdfCosIndirectReference;
                        if (onReference != null)
                        {
                            onArray = ResolveReference(onReference, securityHandler) as PdfCosArray;
                            if (onArray != null)
                            {
                                defaultDict[PdfNames.ON] = onArray;
                            }
                        }
                    }

                    PdfCosArray offArray = defaultDict[PdfNames.OFF] as PdfCosArray;
                    if (offArray == null)
                    {
                        PdfCosIndirectReference offReference = defaultDict[PdfNames.OFF] as PdfCosIndirectReference;
                        if (offReference != null)
                        {
                            offArray = ResolveReference(offReference, securityHandler) as PdfCosArray;
                            if (offArray != null)
                            {
                                defaultDict[PdfNames.OFF] = offArray;
                            }
                        }
                    }

                    PdfCosArray lockedArray = defaultDict[PdfNames.Locked] as PdfCosArray;
                    if (lockedArray == null)
                    {
                        PdfCosIndirectReference lockedReference = defaultDict[PdfNames.Locked] as PdfCosIndirectReference;
                        if (lockedReference != null)
                        {
                            lockedArray = ResolveReference(lockedReference, securityHandler) as PdfCosArray;
                            if (lockedArray != null)
                            {
                                defaultDict[PdfNames.Locked] = lockedArray;
                            }
                        }
                    }

                }
            }
        }

        internal void ReadAcroForm()
        {
            // Same pattern as ReadOCProperties. /DR and its /Font are written back once resolved,
            // and then every indirect value under /Font is inlined without renumbering, so the
            // form's default fonts become a tree of direct objects.
            acroForm = catalog[PdfNames.AcroForm] as PdfCosDictionary;
            if (acroForm == null)
            {
                PdfCosIndirectReference formReference = catalog[PdfNames.AcroForm] as PdfCosIndirectReference;
                if (formReference != null)
                {
                    acroForm = ResolveReference(formReference, securityHandler) as PdfCosDictionary;
                }
            }

            if (acroForm != null)
            {
                PdfCosDictionary drictionary = acroForm[PdfNames.DR] as PdfCosDictionary;
                if (drictionary == null)
                {
                    PdfCosIndirectReference drReference = acroForm[PdfNames.DR] as PdfCosIndirectReference;
                    if (drReference != null)
                    {
                        drictionary = ResolveReference(drReference, securityHandler) as PdfCosDictionary;
                        if (drictionary != null)
                        {
                            acroForm[PdfNames.DR] = drictionary;
                        }
                    }
                }

                if (drictionary != null)
                {
                    PdfCosDictionary fontDict = drictionary[PdfNames.Font] as PdfCosDictionary;
                    if (fontDict == null)
                    {
                        PdfCosIndirectReference fontReference = drictionary[PdfNames.Font] as PdfCosIndirectReference;
                        if (fontReference != null)
                        {
                            fontDict = ResolveReference(fontReference, securityHandler) as PdfCosDictionary;
                            if (fontDict != null)
                            {
                                drictionary[PdfNames.Font] = fontDict;
                            }
                        }
                    }

                    if (fontDict != null)
                    {
                        ResolveNestedReferences(fontDict, false);
                    }
                }
            }
        }

        internal void ReadInfo()
        {
            // Only an indirect /Info counts; a direct dictionary, or an object that isn't a
            // container, leaves info null.
            PdfCosIndirectReference infoReference = trailers[0][PdfNames.Info] as PdfCosIndirectReference;
            if (infoReference != null)
            {
                info = ResolveReference(infoReference, securityHandler) as PdfCosDictionaryContainer;
            }
        }

        internal void LoadPages()
        {
            // Reads /Pages as a dictionary, so ReadPageTreeRoot must already have replaced the
            // reference stored there.
            PdfCosDictionary pages = catalog[PdfNames.Pages] as PdfCosDictionary;

            ResolvePageTree(pages);
            // ResolvePageTree may append kids to pageList when a node's kid count equals its
            // /Count. Clearing here discards those, so only CollectPages decides the final list
            // and its order.
            pageList.Clear();
            CollectPages(pages);
        }

        internal PdfCosDictionary ReadPageTreeRoot()
        {
            // This expects /Pages to still be a reference. A second call, made after the entry has
            // been replaced by a dictionary, therefore throws.
            PdfCosIndirectReference pagesReference = catalog[PdfNames.Pages] as PdfCosIndirectReference;
            if (pagesReference == null)
            {
                throw new PdfInvalidDataException("Pages entry is missing in document catalog.");
            }

            PdfCosDictionaryContainer pagesDict = null;
            PdfCosObject pagesObject = ResolveReference(pagesReference, securityHandler);
            if (pagesObject == null || (pagesObject.Type != PdfCosObjectType.Dictionary && pagesObject.Type != PdfCosObjectType.Cos))
            {
                throw new PdfInvalidDataException("Pages object is missing in Pdf file.");
            }

            // A plain dictionary is wrapped in a container that takes its object number from the
            // reference; a Cos value is already such a container and is used as it is. Either way
            // it replaces the reference in the catalog.
            if (pagesObject.Type == PdfCosObjectType.Dictionary)
            {
                pagesDict = new PdfCosDictionaryContainer(pagesObject as PdfCosDictionary);
                pagesDict.LoadedNumber = pagesReference.ObjectNumber;
                pagesDict.OriginalObjectNumber = pagesReference.ObjectNumber;
            }
            else
            {
                pagesDict = pagesObject as PdfCosDictionaryContainer;
            }

            catalog[PdfNames.Pages] = pagesDict;

            if (pagesDict[PdfNames.Count] != null)
            {
                // An indirect /Count is resolved and stored back so that GetKeyValueAsInt below
                // reads a number; a missing /Count leaves pageCount at 0.
                if (pagesDict[PdfNames.Count].Type == PdfCosObjectType.IndirectReference)
                {
                    PdfCosObject countObject = ResolveReference(pagesDict[PdfNames.Count] as PdfCosIndirectReference, securityHandler);
                    pagesDict[PdfNames.Count] = countObject;
                }
            }

            pageCount = pagesDict.GetKeyValueAsInt("/Count", 0);

            return pagesDict;
        }

        private void ResolvePageTree(PdfCosDictionary treeNode)
        {
            // The temporary /Visited key marks the nodes on the current path. It is set on entry
            // and removed on exit, so a node reachable from its own subtree returns at once
            // instead of recursing forever, while a node reached again through another branch
            // after it finished is walked again. Resetting IsModified at the end hides these
            // edits.
            if (treeNode["/Visited"] != null)
                return; //already processed [possible circular referencing]

            treeNode["/Visited"] = PdfCosNull.Instance; //mark as alerady processed

            PdfCosArray kidsArray = treeNode[PdfNames.Kids] as PdfCosArray;
            if (kidsArray == null)
            {
                PdfCosIndirectReference kidsReference = treeNode[PdfNames.Kids] as PdfCosIndirectReference;
                if (kidsReference != null)
                {
                    kidsArray = ResolveReference(kidsReference, securityHandler) as PdfCosArray;
                }
            }


            int count = treeNode.GetKeyValueAsInt(PdfNames.Count, 0);

            if (kidsArray != null)
            {
                // A node whose kid count differs from its /Count is treated as holding subtrees:
                // each indirect kid is resolved, replaces its reference and is walked. When the
                // counts match, the kids are taken to be pages and appended to pageList
                // unresolved. For /Count 10 with 2 kids, both are walked; for /Count 3 with 3
                // kids, the three entries are appended as they are.
                if (kidsArray.Length != count)
                {
                    for (int index = 0; index < kidsArray.Length; index++)
                    {
                        PdfCosIndirectReference kidReference = kidsArray[index] as PdfCosIndirectReference;
                        if (kidReference != null)
                        {
                            PdfCosObject kidObject = ResolveReference(kidReference, securityHandler);
                            if (kidObject != null)
                            {
                                kidsArray[index] = kidObject; //replace reference with dictionary
                                ResolvePageTree(kidObject as PdfCosDictionaryContainer);
                            }
                        }
                    }
                    kidsArray.IsModified = false;
                }
                else
                {
                    for (int index = 0; index < kidsArray.Length; index++)
                    {
                        pageList.Add(kidsArray[index]);
                    }
                }
            }
            treeNode.RemoveKey("/Visited");
            treeNode.IsModified = false;
        }

        /// <summary>
        /// Depth-first walk in /Kids order. A node without a usable /Kids array is a leaf and is
        /// appended together with its original object number, so pageList ends up in reading order.
        /// Along the way every kid reference and the node's /Parent are replaced by their resolved
        /// objects, which lets the repair loop below climb through parent dictionaries.
        /// </summary>
        private void CollectPages(PdfCosDictionary treeNode)
        {
            if (treeNode["/Visited"] != null)
                return; //already processed [possible circular referencing]

            treeNode["/Visited"] = PdfCosNull.Instance; //mark as alerady processed

            PdfCosArray kidsArray = treeNode[PdfNames.Kids] as PdfCosArray;
            if (kidsArray == null)
            {
                PdfCosIndirectReference kidsReference = treeNode[PdfNames.Kids] as PdfCosIndirectReference;
                if (kidsReference != null)
                {
                    kidsArray = ResolveReference(kidsReference, securityHandler) as PdfCosArray;
                }
            }

            PdfCosIndirectReference parentReference = treeNode[PdfNames.Parent] as PdfCosIndirectReference;
            if (parentReference != null)
            {
                treeNode[PdfNames.Parent] = ResolveReference(parentReference, securityHandler);
            }

            if (kidsArray != null)
            {
                for (int index = 0; index < kidsArray.Length; index++)
                {
                    PdfCosDictionary kidDict = kidsArray[index] as PdfCosDictionary;
                    if (kidDict == null)
                    {
                        PdfCosIndirectReference kidReference = kidsArray[index] as PdfCosIndirectReference;
                        if (kidReference != null)
                        {
                            kidDict = ResolveReference(kidReference, securityHandler) as PdfCosDictionary;
                        }
                    }

                    if (kidDict != null)
                    {
                        kidsArray[index] = kidDict; //replace reference with dictionary
                        CollectPages(kidDict as PdfCosDictionaryContainer);
                    }
                    else
                    {
                        // A kid that doesn't resolve to a dictionary is removed. The index steps
                        // back so the kid that shifted into this slot is still checked, and every
                        // ancestor's nonzero /Count drops by one. With a root /Count of 5 over an
                        // intermediate node of /Count 3 that holds one broken kid, the counts
                        // become 4 and 2.
                        kidsArray.RemoveAt(index);
                        index--;
                        PdfCosDictionary node = treeNode;
                        while (node != null)
                        {
                            int count = node.GetKeyValueAsInt(PdfNames.Count, 0);
                            if (count != 0)
                            {
                                count -= 1;
                                node[PdfNames.Count] = new PdfCosNumber(count);
                            }
                            PdfCosDictionary parentDict = node[PdfNames.Parent] as PdfCosDictionary;
                            if (parentDict == null)
                            {
                                PdfCosIndirectReference nodeReference = node[PdfNames.Parent] as PdfCosIndirectReference;
                                if (nodeReference != null)
                                {
                                    parentDict = ResolveReference(nodeReference, securityHandler) as PdfCosDictionary;
                                }
                            }
                            node = parentDict;
                        }
                    }
                }

                kidsArray.IsModified = false;
            }
            else
            {
                pageList.Add(treeNode);
                pageObjectNumbers.Add((treeNode as PdfCosDictionaryContainer).OriginalObjectNumber);
            }

            treeNode.RemoveKey("/Visited");
            treeNode.IsModified = false;
        }

        internal void CollectPageObjectNumbers()
        {
            PdfCosDictionary pages = catalog[PdfNames.Pages] as PdfCosDictionary;
            CollectPageObjectNumbers(pages);
        }

        /// <summary>
        /// Same walk as CollectPages, but it only appends leaf object numbers. Broken kids are
        /// skipped rather than removed, /Count and /Parent stay as they are, and pageList is
        /// untouched.
        /// </summary>
        private void CollectPageObjectNumbers(PdfCosDictionary treeNode)
        {
            if (treeNode["/Visited"] != null)
                return; //already processed [possible circular referencing]

            treeNode["/Visited"] = PdfCosNull.Instance; //mark as alerady processed

            PdfCosArray kidsArray = treeNode[PdfNames.Kids] as PdfCosArray;
            if (kidsArray == null)
            {
                PdfCosIndirectReference kidsReference = treeNode[PdfNames.Kids] as PdfCosIndirectReference;
                if (kidsReference != null)
                {
                    kidsArray = ResolveReference(kidsReference, securityHandler) as PdfCosArray;
                }
            }

            if (kidsArray != null)
            {
                for (int index = 0; index < kidsArray.Length; index++)
                {
                    PdfCosDictionary kidDict = kidsArray[index] as PdfCosDictionary;
                    if (kidDict == null)
                    {
                        PdfCosIndirectReference kidReference = kidsArray[index] as PdfCosIndirectReference;
                        if (kidReference != null)
                            kidDict = ResolveReference(kidReference, securityHandler) as PdfCosDictionary;
                    }

                    if (kidDict != null)
                    {
                        kidsArray[index] = kidDict; //replace reference with dictionary
                        CollectPageObjectNumbers(kidDict as PdfCosDictionaryContainer);
                    }
                }

                kidsArray.IsModified = false;
            }
            else
            {
                pageObjectNumbers.Add((treeNode as PdfCosDictionaryContainer).OriginalObjectNumber);
            }

            treeNode.RemoveKey("/Visited");
            treeNode.IsModified = false;
        }

        /// <summary>
        /// Visits every entry not yet cached. In-use objects are parsed at their file offset,
        /// objects inside an object stream are loaded through their container, and free entries are
        /// cached as the null object.
        /// </summary>
        internal void LoadAllObjects()
        {
            for (int index = 0; index < xrefEntries.Length; index++)
            {
                if (xrefEntries[index] != null && xrefEntries[index].StreamReference == null)
                {
                    switch (xrefEntries[index].Letter)
                    {
                        case 'n': // in-use
                            {
                                long seekPos = source.Seek(xrefEntries[index].StreamOffset, SeekOrigin.Begin);
                                xrefEntries[index].StreamReference = parser.ReadObject(buffer, true);

                                PdfCosStream stream = xrefEntries[index].StreamReference as PdfCosStream;
                                if (stream != null && stream.Id > 0)
                                {
                                    if (stream.InternalStream == null)
                                    {
                                        // A stream with no data yet and an indirect /Length gets
                                        // its length resolved here. Resolving moves the shared
                                        // source, so the data is then read after a fresh seek to
                                        // stream.Id.
                                        PdfCosIndirectReference lengthReference = stream[PdfNames.Length] as PdfCosIndirectReference;
                                        if (lengthReference != null)
                                        {
                                            PdfCosNumber lengthNumber = ResolveReference(lengthReference, securityHandler) as PdfCosNumber;
                                            if (lengthNumber == null)
                                            {
                                                // When the length reference doesn't yield a number,
                                                // the size is estimated as Width * Height * 3: a 100
                                                // by 50 image gives 15000 bytes, and without those
                                                // keys the estimate is 0.
                                                int width = stream.GetKeyValueAsInt(PdfNames.Width, 0);
                                                int height = stream.GetKeyValueAsInt(PdfNames.Height, 0);
                                                lengthNumber = new PdfCosNumber(width * height * 3);
                                            }
                                            if (lengthNumber != null)
                                            {
                                                seekPos = source.Seek(stream.Id, SeekOrigin.Begin);
                                                stream.InternalStream = parser.ReadStream((int)lengthNumber.Value, (int)stream.LoadedNumber, (int)stream.IncreaseConfig, securityHandler, buffer);
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        case 'o': // in compressed object stream
                            {
                                // For an o entry, StreamOffset holds the object number of the
                                // containing object stream, which is resolved with generation 0
                                // and then unpacked. Only objects whose own entry names this
                                // container receive a cached value.
                                PdfCosIndirectReference streamReference = new PdfCosIndirectReference((int)xrefEntries[index].StreamOffset, 0);
                                PdfCosStream objectStream = ResolveReference(streamReference, securityHandler) as PdfCosStream;
                                if (objectStream != null)
                                {
                                    LoadObjectStream(objectStream, index);
                                }
                            }
                            break;
                        case 'f': // free object
                            xrefEntries[index].StreamReference = PdfCosNull.Instance;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Looks the key up in the catalog first and, when it is absent there, in the /Names
        /// dictionary, which is resolved and stored back. The resolved value is written into
        /// whichever dictionary held it, and dictionaries, containers and arrays then have their
        /// nested references inlined without renumbering.
        /// </summary>
        internal void LoadCatalogEntry(string key)
        {
            PdfCosDictionary nodeDict = catalog;
            PdfCosObject valueObject = nodeDict[key];
            if (valueObject == null)
            {
                PdfCosDictionary namesDict = catalog[PdfNames.Names] as PdfCosDictionary;
                if (namesDict == null)
                {
                    PdfCosIndirectReference namesReference = catalog[PdfNames.Names] as PdfCosIndirectReference;
                    if (namesReference != null)
                    {
                        namesDict = ResolveReference(namesReference, securityHandler) as PdfCosDictionary;
                        if (namesDict != null)
                        {
                            catalog[PdfNames.Names] = namesDict;
                        }
                    }
                }

                if (namesDict != null)
                {
                    nodeDict = namesDict;
                    valueObject = nodeDict[key];
                }
            }


            if (valueObject != null)
            {
                if (valueObject.Type == PdfCosObjectType.IndirectReference)
                {
                    valueObject = ResolveReference(valueObject as PdfCosIndirectReference, securityHandler);
                }

                if (valueObject != null)
                {
                    nodeDict[key] = valueObject;
                    if (valueObject.Type == PdfCosObjectType.Dictionary || valueObject.Type == PdfCosObjectType.Array || valueObject.Type == PdfCosObjectType.Cos)
                    {
                        ResolveNestedReferences(valueObject, false);
                    }
                }
            }
        }

        internal PdfCosDictionary LoadOutlines()
        {
            // The page tree is resolved first, which reads /Pages as a dictionary, so
            // ReadPageTreeRoot must have run. The outline tree is then inlined with renumbering,
            // which sets LoadedNumber to 0 on every Cos container reached. The resolved outline
            // root is returned but not stored in the catalog.
            ResolvePageTree(catalog[PdfNames.Pages] as PdfCosDictionary);

            PdfCosDictionary outlines = catalog[PdfNames.Outlines] as PdfCosDictionary;
            if (outlines == null)
            {
                PdfCosIndirectReference outlinesReference = catalog[PdfNames.Outlines] as PdfCosIndirectReference;
                if (outlinesReference != null)
                {
                    outlines = ResolveReference(outlinesReference, securityHandler) as PdfCosDictionary;
                }
            }

            if (outlines != null)
            {
                ResolveNestedReferences(outlines, true);
            }

            return outlines;
        }

        internal void LoadJavaScriptNames()
        {
            // The first half is the same as in LoadEmbeddedFiles, LoadDestinations and
            // LoadCatalogEntry: /Names is resolved and written back into the catalog. Then the
            // /JavaScript name tree is written back into /Names and inlined with renumbering.
            PdfCosDictionary namesDict = catalog[PdfNames.Names] as PdfCosDictionary;
            if (namesDict == null)
            {
                PdfCosIndirectReference namesReference = catalog[PdfNames.Names] as PdfCosIndirectReference;
                if (namesReference != null)
                {
                    namesDict = ResolveReference(namesReference, securityHandler) as PdfCosDictionary;
                    if (namesDict != null)
                    {
                        catalog[PdfNames.Names] = namesDict;
                    }
                }
            }

            if (namesDict != null)
            {
                PdfCosDictionary jsDict = namesDict[PdfNames.JavaScript] as PdfCosDictionary;
                if (jsDict == null)
                {
                    PdfCosIndirectReference jsReference = namesDict[PdfNames.JavaScript] as PdfCosIndirectReference;
                    if (jsReference != null)
                    {
                        jsDict = ResolveReference(jsReference, securityHandler) as PdfCosDictionary;
                    }
                }

                if (jsDict != null)
                {
                    namesDict[PdfNames.JavaScript] = jsDict;
                    ResolveNestedReferences(jsDict, true);
                }
            }
        }

        internal void LoadEmbeddedFiles()
        {
            // Same steps for the /EmbeddedFiles name tree; after renumbering, each inlined
            // container has LoadedNumber 0.
            PdfCosDictionary namesDict = catalog[PdfNames.Names] as PdfCosDictionary;
            if (namesDict == null)
            {
                PdfCosIndirectReference namesReference = catalog[PdfNames.Names] as PdfCosIndirectReference;
                if (namesReference != null)
                {
                    namesDict = ResolveReference(namesReference, securityHandler) as PdfCosDictionary;
                    if (namesDict != null)
                    {
                        catalog[PdfNames.Names] = namesDict;
                    }
                }
            }

            if (namesDict != null)
            {
                PdfCosDictionary filesDict = namesDict[PdfNames.EmbeddedFiles] as PdfCosDictionary;
                if (filesDict == null)
                {
                    PdfCosIndirectReference filesReference = namesDict[PdfNames.EmbeddedFiles] as PdfCosIndirectReference;
                    if (filesReference != null)
                    {
                        filesDict = ResolveReference(filesReference, securityHandler) as PdfCosDictionary;
                    }
                }

                if (filesDict != null)
                {
                    namesDict[PdfNames.EmbeddedFiles] = filesDict;
                    ResolveNestedReferences(filesDict, true);
                }
            }
        }

        internal void LoadDestinations()
        {
            // Same steps for /Dests. Array entries that lead to a /Page object stay references,
            // because ResolveNestedReferences doesn't inline pages inside arrays.
            PdfCosDictionary namesDict = catalog[PdfNames.Names] as PdfCosDictionary;
            if (namesDict == null)
            {
                PdfCosIndirectReference namesReference = catalog[PdfNames.Names] as PdfCosIndirectReference;
                if (namesReference != null)
                {
                    namesDict = ResolveReference(namesReference, securityHandler) as PdfCosDictionary;
                    if (namesDict != null)
                    {
                        catalog[PdfNames.Names] = namesDict;
                    }
                }
            }

            if (namesDict != null)
            {
                PdfCosDictionary destsDict = namesDict[PdfNames.Dests] as PdfCosDictionary;
                if (destsDict == null)
                {
                    PdfCosIndirectReference destsReference = namesDict[PdfNames.Dests] as PdfCosIndirectReference;
                    if (destsReference != null)
                    {
                        destsDict = ResolveReference(destsReference, securityHandler) as PdfCosDictionary;
                    }
                }

                if (destsDict != null)
                {
                    namesDict[PdfNames.Dests] = destsDict;
                    ResolveNestedReferences(destsDict, true);
                }
            }
        }

        internal PdfCosDictionary LoadPage(int pageNumber, bool loadAnnotations, bool wrapContents)
        {
            // pageNumber is zero-based and checked against pageCount, so ReadPageTreeRoot must
            // have run; FindPage repeats the same check.
            if (pageNumber < 0 || pageNumber >= pageCount)
                throw new ArgumentOutOfRangeException("pageNumber");

            PdfCosDictionary pageDict = FindPage(pageNumber);

            foreach (string key in pageDict.Keys)
            {
                // Annotations are inlined, without renumbering, only on request; otherwise /Annots
                // keeps whatever form it had.
                if (key == "/Annots")
                {
                    if (loadAnnotations)
                    {
                        ResolveNestedReferences(pageDict[PdfNames.Annots], false);
                    }
                }
                else if (key == "/Contents")
                {
                    if (wrapContents)
                    {
                        PdfCosObject contents = pageDict[PdfNames.Contents];
                        // A /Contents that is a single indirect object resolving to a Cos
                        // container is replaced by an array holding the original reference. That
                        // object's cached copy in its xref entry is dropped, so the next
                        // ResolveReference parses it again. An indirect array, or a direct value,
                        // is left as it was.
                        if (contents.Type == PdfCosObjectType.IndirectReference)
                        {
                            PdfCosIndirectReference streams = contents as PdfCosIndirectReference;
                            long objectNumber = streams.ObjectNumber;
                            contents = ResolveReference(streams, this.securityHandler);
                            if (contents.Type == PdfCosObjectType.Cos)
                            {
                                xrefEntries[objectNumber].StreamReference = null;
                                PdfCosArray streamArray = new PdfCosArray();
                                streamArray.Add(streams);
                                pageDict[PdfNames.Contents] = streamArray;
                            }
                        }
                    }
                }
                else if (key == "/Resources")
                {
                    // The resources dictionary is resolved and stored on the page, and so is each
                    // of the six listed subentries, but only one level down: references inside
                    // those subdictionaries remain.
                    PdfCosObject resourcesObject = pageDict[PdfNames.Resources];
                    if (resourcesObject.Type == PdfCosObjectType.IndirectReference)
                    {
                        resourcesObject = ResolveReference(resourcesObject as PdfCosIndirectReference, this.securityHandler);
                    }

                    if (resourcesObject != null)
                    {
                        pageDict[PdfNames.Resources] = resourcesObject;
                        PdfCosDictionary resourcesDict = resourcesObject as PdfCosDictionary;
                        PdfCosIndirectReference fonts = resourcesDict[PdfNames.Font] as PdfCosIndirectReference;
                        if (fonts != null)
                        {
                            resourcesDict[PdfNames.Font] = ResolveReference(fonts, this.securityHandler);
                        }
                        PdfCosIndirectReference xobjects = resourcesDict[PdfNames.XObject] as PdfCosIndirectReference;
                        if (xobjects != null)
                        {
                            resourcesDict[PdfNames.XObject] = ResolveReference(xobjects, this.securityHandler);
                        }
                        PdfCosIndirectReference colorSpaces = resourcesDict[PdfNames.ColorSpace] as PdfCosIndirectReference;
                        if (colorSpaces != null)
                        {
                            resourcesDict[PdfNames.ColorSpace] = ResolveReference(colorSpaces, this.securityHandler);
                        }
                        PdfCosIndirectReference patterns = resourcesDict[PdfNames.Pattern] as PdfCosIndirectReference;
                        if (patterns != null)
                        {
                            resourcesDict[PdfNames.Pattern] = ResolveReference(patterns, this.securityHandler);
                        }
                        PdfCosIndirectReference shadings = resourcesDict[PdfNames.Shading] as PdfCosIndirectReference;
                        if (shadings != null)
                        {
                            resourcesDict[PdfNames.Shading] = ResolveReference(shadings, this.securityHandler);
                        }
                        PdfCosIndirectReference properties = resourcesDict[PdfNames.Properties] as PdfCosIndirectReference;
                        if (properties != null)
                        {
                            resourcesDict[PdfNames.Properties] = ResolveReference(properties, this.securityHandler);
                        }

                        resourcesDict.IsModified = false;
                    }
                }
                else
                {
                    // Any other indirect value on the page, /Parent included, is replaced by the
                    // object it resolves to.
                    PdfCosObject valueObject = pageDict[key];
                    if (valueObject.Type == PdfCosObjectType.IndirectReference)
                    {
                        valueObject = ResolveReference(valueObject as PdfCosIndirectReference, this.securityHandler);
                        pageDict[key] = valueObject;
                    }
                }
            }

            pageDict.IsModified = false;

            return pageDict;
        }

        internal PdfCosDictionary[] ExtractPages(int[] pageNumbers, bool copy, bool shareXrefTable)
        {
            // When copying without sharing, lookups during the loop go through a fresh array of
            // new XrefEntry objects built from the current ones. The field is restored after the
            // loop, so objects cached during extraction stay in the discarded entries and the
            // reader's own entries don't receive them.
            XrefEntry[] storeOffset = xrefEntries;

            if (copy == true)
            {
                if (shareXrefTable == false)
                {
                    XrefEntry[] cloneOffset = new XrefEntry[xrefEntries.Length];

                    for (int index = 0; index < cloneOffset.Length; index++)
                    {
                        if (xrefEntries[index] != null)
                        {
                            cloneOffset[index] = new XrefEntry(xrefEntries[index]);
                        }
                    }

                    xrefEntries = cloneOffset;
                }
            }

            PdfCosDictionary[] pageDictEntrys = new PdfCosDictionary[pageNumbers.Length];

            for (int pageIndex = 0; pageIndex < pageNumbers.Length; pageIndex++)
            {
                PdfCosDictionary pageDict = FindPage(pageNumbers[pageIndex]);

                // Resources are inherited before cloning, so the copy carries them. Boxes and
                // /Rotate are inherited afterwards, so they are written onto the copy when copying
                // and onto the source page otherwise.
                InheritResources(pageDict);

                if (copy == true)
                {
                    long objectNumber = (pageDict as PdfCosDictionaryContainer).OriginalObjectNumber;

                    // The clone receives the source page's original object number, and then its
                    // references are inlined with renumbering. /Annots gets a new array holding
                    // the same annotation objects, so adding or removing annotations on the copy
                    // leaves the source array alone.
                    pageDict = PageDictionaryCloner.ClonePageDictionary(pageDict);

                    (pageDict as PdfCosDictionaryContainer).OriginalObjectNumber = objectNumber;
                    ResolveNestedReferences(pageDict, true);
                    PdfCosArray annotsArray = pageDict[PdfNames.Annots] as PdfCosArray;
                    if (annotsArray != null)
                    {
                        PdfCosArray cloneArray = new PdfCosArray();
                        for (int annotsArrayIndex = 0; annotsArrayIndex < annotsArray.Length; annotsArrayIndex++)
                        {
                            cloneArray.Add(annotsArray[annotsArrayIndex]);
                        }
                        pageDict[PdfNames.Annots] = cloneArray;
                    }

                }

                InheritBox(pageDict, PdfNames.MediaBox);
                InheritBox(pageDict, PdfNames.CropBox);
                InheritBox(pageDict, PdfNames.TrimBox);
                InheritBox(pageDict, PdfNames.BleedBox);
                InheritBox(pageDict, PdfNames.ArtBox);
                InheritRotate(pageDict);

                pageDictEntrys[pageIndex] = pageDict;
            }

            xrefEntries = storeOffset;

            return pageDictEntrys;
        }

        /// <summary>
        /// Fills a missing box from the nearest ancestor that has one. Which loop runs depends on
        /// the page's /Parent. A reference is followed through cached xref objects only, stopping
        /// at the first entry that is absent or not yet parsed. A direct dictionary, as
        /// CollectPages leaves it, is climbed directly, and an indirect box found there is resolved
        /// and cached in its entry. If parent 5 0 R lacks /MediaBox and grandparent 3 0 R has one,
        /// the grandparent's array goes onto the page.
        /// </summary>
        private void InheritBox(PdfCosDictionary page, PdfCosName boxName)
        {
            if (page[boxName] == null)
            {
                PdfCosArray valueArray = null;

                if (page[PdfNames.Parent] != null)
                {
                    PdfCosIndirectReference parentReference = page[PdfNames.Parent] as PdfCosIndirectReference;
                    while (parentReference != null)
                    {
                        XrefEntry nodeToken = xrefEntries[parentReference.ObjectNumber];
                        if (nodeToken == null)
                            break;

                        PdfCosDictionary nodeDict = nodeToken.StreamReference as PdfCosDictionary;
                        if (nodeDict == null)
                            break;

                        valueArray = nodeDict[boxName] as PdfCosArray;
                        if (valueArray != null)
                            break;

                        parentReference = nodeDict[PdfNames.Parent] as PdfCosIndirectReference;
                    }

                    PdfCosDictionary node = page[PdfNames.Parent] as PdfCosDictionary;
                    while (node != null)
                    {
                        valueArray = node[boxName] as PdfCosArray;
                        if (valueArray == null)
                        {
                            PdfCosIndirectReference valueReference = node[boxName] as PdfCosIndirectReference;
                            if (valueReference != null)
                            {
                                XrefEntry valueToken = xrefEntries[valueReference.ObjectNumber];
                                if (valueToken == null)
                                    break;

                                if (valueToken.StreamReference == null)
                                {
                                    valueToken.StreamReference = ResolveReference(valueReference, securityHandler) as PdfCosArray;
                                }

                                valueArray = valueToken.StreamReference as PdfCosArray;
                            }
                        }

                        if (valueArray != null)
                            break;

                        node = node[PdfNames.Parent] as PdfCosDictionary;
                    }
                }

                if (valueArray != null)
                {
                    page[boxName] = valueArray; //inherit value from parent
                }
            }
        }

        /// <summary>
        /// Same two-way climb as InheritBox, applied to /Rotate and taking the first number found
        /// directly on an ancestor.
        /// </summary>
        private void InheritRotate(PdfCosDictionary page)
        {
            if (page[PdfNames.Rotate] == null)
            {
                PdfCosNumber valueNumber = null;

                if (page[PdfNames.Parent] != null)
                {
                    PdfCosIndirectReference parentReference = page[PdfNames.Parent] as PdfCosIndirectReference;
                    while (parentReference != null)
                    {
                        XrefEntry nodeToken = xrefEntries[parentReference.ObjectNumber];
                        if (nodeToken == null)
                            break;

                        PdfCosDictionary nodeDict = nodeToken.StreamReference as PdfCosDictionary;
                        if (nodeDict == null)
                            break;

                        valueNumber = nodeDict[PdfNames.Rotate] as PdfCosNumber;
                        if (valueNumber != null)
                            break;

                        parentReference = nodeDict[PdfNames.Parent] as PdfCosIndirectReference;
                    }

                    PdfCosDictionary node = page[PdfNames.Parent] as PdfCosDictionary;
                    while (node != null)
                    {
                        valueNumber = node[PdfNames.Rotate] as PdfCosNumber;
                        if (valueNumber == null)
                        {
                            PdfCosIndirectReference valueReference = node[PdfNames.Rotate] as PdfCosIndirectReference;
                            if (valueReference != null)
                            {
                                XrefEntry valueToken = xrefEntries[valueReference.ObjectNumber];
                                if (valueToken == null)
                                    break;

                                if (valueToken.StreamReference == null)
                                {
                                    valueToken.StreamReference = ResolveReference(valueReference, securityHandler) as PdfCosArray;
                                }

                                valueNumber = valueToken.StreamReference as PdfCosNumber;
                            }
                        }

                        if (valueNumber != null)
                            break;

                        node = node[PdfNames.Parent] as PdfCosDictionary;
                    }
                }

                if (valueNumber != null)
                {
                    page[PdfNames.Rotate] = valueNumber; //inherit value from parent
                }
            }
        }

        /// <summary>
        /// Same climb for /Resources. In the direct-parent loop, an indirect /Resources on an
        /// ancestor is put on the page as the reference and the climb goes on; a direct dictionary
        /// found on that node or a higher one then replaces it.
        /// </summary>
        private void InheritResources(PdfCosDictionary page)
        {
            if (page[PdfNames.Resources] == null) //try resolve recursive "Resources"
            {
                PdfCosDictionary resourcesDict = null;

                if (page[PdfNames.Parent] != null)
                {
                    PdfCosIndirectReference parentReference = page[PdfNames.Parent] as PdfCosIndirectReference;
                    while (parentReference != null)
                    {
                        XrefEntry nodeToken = xrefEntries[parentReference.ObjectNumber];
                        if (nodeToken == null)
                            break;

                        PdfCosDictionary nodeDict = nodeToken.StreamReference as PdfCosDictionary;
                        if (nodeDict == null)
                            break;

                        resourcesDict = nodeDict[PdfNames.Resources] as PdfCosDictionary;
                        if (resourcesDict != null)
                            break;

                        parentReference = nodeDict[PdfNames.Parent] as PdfCosIndirectReference;
                    }

                    PdfCosDictionary node = page[PdfNames.Parent] as PdfCosDictionary;
                    while (node != null)
                    {
                        resourcesDict = node[PdfNames.Resources] as PdfCosDictionary;
                        if (resourcesDict == null)
                        {
                            PdfCosIndirectReference resourceReference = node[PdfNames.Resources] as PdfCosIndirectReference;
                            if (resourceReference != null)
                            {
                                page[PdfNames.Resources] = resourceReference;
                            }
                        }
                        if (resourcesDict != null)
                            break;

                        node = node[PdfNames.Parent] as PdfCosDictionary;
                    }
                }

                if (resourcesDict != null)
                {
                    page[PdfNames.Resources] = resourcesDict; //inherit resources dictionary from parent
                }
            }
        }

        internal PdfSecurityHandler SecurityHandler
        {
            get { return securityHandler; }
        }

        /// <summary>
        /// -1 when ReadXref found no pointer near the file end, and 0 until ReadXref runs.
        /// </summary>
        internal long StartXrefOffset
        {
            get { return startXrefOffset; }
        }

        /// <summary>
        /// True when the section at startxref was a stream; it stays false after RebuildXref or
        /// when no section was read.
        /// </summary>
        internal bool UsesXrefStream
        {
            get { return usesXrefStream; }
        }

        internal CatalogDictionary Catalog
        {
            get { return catalog; }
        }

        internal PdfCosDictionary OCProperties
        {
            get { return ocProperties; }
        }

        internal PdfCosDictionary AcroForm
        {
            get { return acroForm; }
        }

        internal PdfCosDictionaryContainer Info
        {
            get { return info; }
        }

        internal XrefEntry[] XrefEntries
        {
            get { return xrefEntries; }
        }

        internal List<PdfCosObject> Pages
        {
            get { return pageList; }
        }

        internal int PageCount
        {
            get { return pageCount; }
        }

        /// <summary>
        /// The table only grows, so this is one more than the largest object number that any
        /// section declared or used.
        /// </summary>
        internal long XrefSize
        {
            get { return xrefEntries.Length; }
        }

        /// <summary>
        /// Succeeds only when the header signature, a positive startxref offset and the whole
        /// section chain all read, and every in-use entry points inside the file. An offset of 5000
        /// in a 4000-byte file makes the result false, even though the entries stay loaded.
        /// </summary>
        internal bool ReadXref()
        {
            bool result = false;

            if (ReadHeader())
            {
                startXrefOffset = FindStartXref();

                if (startXrefOffset > 0)
                {
                    if (ReadXrefChain(buffer, startXrefOffset))
                    {
                        result = true;

                        //check in-use entries point inside the file
                        for (int index = 0; index < xrefEntries.Length; index++)
                        {
                            if (xrefEntries[index] != null)
                            {
                                if (xrefEntries[index].Letter == 'n')
                                {
                                    if (xrefEntries[index].StreamOffset < 0 || xrefEntries[index].StreamOffset >= source.Length)
                                    {
                                        result = false;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Grows the table to size, copying the existing entries. It never shrinks, so a later
        /// section with a smaller /Size keeps the larger table. From 10 slots, a request for 25
        /// gives 25 slots with the first 10 kept.
        /// </summary>
        private void EnsureXrefSize(long size)
        {
            if (xrefEntries == null)
            {
                xrefEntries = new XrefEntry[size];
            }
            else
            {
                if (size > xrefEntries.Length)
                {
                    XrefEntry[] temp = new XrefEntry[size];
                    Array.Copy(xrefEntries, 0, temp, 0, xrefEntries.Length);
                    xrefEntries = temp;
                }
            }
        }

        /// <summary>
        /// Looks for the five-byte signature among the bytes read from the file start, so bytes
        /// before it are tolerated, and keeps the three bytes after it as the version.
        /// </summary>
        internal bool ReadHeader()
        {
            //read pdf file signature
            long fileOffset = source.Seek(0, SeekOrigin.Begin);
            int readLength = source.Read(buffer, 0, 1024);

            byte[] signature = new byte[] { 0x25, 0x50, 0x44, 0x46, 0x2D };
            int signatureOffset = SyntaxHelper.IndexOf(buffer, 0, signature);
            if (signatureOffset >= 0)
            {
                version = WinAnsiTableEncoding.Instance.GetString(buffer, signatureOffset + 5, 3);
            }

            return signatureOffset >= 0;
        }

        internal long FindStartXref()
        {
            // Reads the last 4096 bytes, or the whole file if it is shorter, and scans backwards
            // for the nine-byte keyword, so the last occurrence wins. After skipping the keyword
            // and any whitespace, the run of digits is parsed: a tail holding the keyword, a
            // newline and 1234 yields 1234. Without the keyword the result is -1.
            byte[] chunk = new byte[4096];
            long xrefOffset = -1;

            long fileOffset = source.Length < chunk.Length ? 0 : source.Length - chunk.Length;
            long seekResult = source.Seek(fileOffset, SeekOrigin.Begin);
            int readLength = source.Read(chunk, 0, chunk.Length);
            if (readLength > 0)
            {
                byte[] startXrefKey = new byte[] { 0x73, 0x74, 0x61, 0x72, 0x74, 0x78, 0x72, 0x65, 0x66 };

                for (int chunkIndex = readLength - startXrefKey.Length; chunkIndex >= 0; chunkIndex--)
                {
                    if (SyntaxHelper.BytesEqual(chunk, chunkIndex, startXrefKey, 0, startXrefKey.Length))
                    {
                        chunkIndex += 9;
                        while (chunkIndex < readLength && SyntaxHelper.IsWhiteSpace(chunk[chunkIndex]))
                        {
                            chunkIndex++;
                        }

                        int number = chunkIndex;
                        while (chunkIndex < readLength && chunk[chunkIndex] >= 0x30 && chunk[chunkIndex] <= 0x39)
                        {
                            chunkIndex++;
                        }

                        xrefOffset = (long)StringHelper.ParseNumber(chunk, number, chunkIndex - number);
                        break;
                    }
                }
            }

            return xrefOffset;
        }

        internal bool ReadXrefChain(byte[] buffer, long offset)
        {
            return ReadXrefChain(buffer, offset, new HashSet<long>());
        }

        /// <summary>
        /// Reads one section, then follows its trailer's /XRefStm before /Prev, so a hybrid file's
        /// stream fills slots before older sections do. Each reader fills only empty slots, so
        /// whatever is read first wins. A /Prev pointing to an offset already read ends the chain
        /// with false: if A's /Prev is B and B's is A, reading B returns false.
        /// </summary>
        private bool ReadXrefChain(byte[] buffer, long offset, HashSet<long> visitedOffsets)
        {
            visitedOffsets.Add(offset);
            if (ReadXrefSection(buffer, offset))
            {
                // ReadXrefSection has just appended this section's trailer, so the last element is
                // the one to follow.
                PdfCosStream trailer = trailers[trailers.Count - 1];
                long xrefStreamOffset = (long)trailer.GetKeyValueAsDouble("/XRefStm", -1);
                if (xrefStreamOffset > 0)
                {
                    if (!ReadXrefChain(buffer, xrefStreamOffset, visitedOffsets))
                        return false;
                }

                long previousOffset = (long)trailer.GetKeyValueAsDouble("/Prev", -1);
                if (previousOffset > 0)
                {
                    if (visitedOffsets.Contains(previousOffset)) //next already read
                        return false;

                    if (!ReadXrefChain(buffer, previousOffset, visitedOffsets))
                        return false;
                }

                return true;
            }

            return false;
        }

        internal bool ReadXrefSection(byte[] buffer, long offset)
        {
            bool result = false;

            // Leading whitespace is skipped, and the source then steps back one byte so the parser
            // starts on the first non-space byte. That byte picks the reader: the table marker's
            // first byte means a classic table, a digit means an indirect stream object, and
            // anything else returns false.
            this.source.Seek(offset, SeekOrigin.Begin);

            int b = this.source.ReadByte();

            while (SyntaxHelper.IsWhiteSpace(b))
            {
                b = this.source.ReadByte();
            }

            long curContext = this.source.Seek(-1, SeekOrigin.Current);

            if (b == 0x78)
            {
                if (xrefKindKnown == false)
                {
                    xrefKindKnown = true;
                    usesXrefStream = false;
                }
                result = ReadXrefTable(buffer);
            }
            else if (b >= 0x30 && b <= 0x39)
            {
                if (xrefKindKnown == false)
                {
                    xrefKindKnown = true;
                    usesXrefStream = true;
                }
                result = ReadXrefStream(buffer);
            }

            return result;
        }

        private bool ReadXrefTable(byte[] buffer)
        {
            byte[] xref = new byte[] { 0x78, 0x72, 0x65, 0x66 };

            // The first line must contain the four-byte table marker. After it come subsections,
            // each a start number and a count followed by count entries of offset, generation and
            // type letter, until the next non-space byte isn't a digit.
            int length = this.source.ReadLine(buffer);

            if (SyntaxHelper.IndexOf(buffer, 0, xref) == -1)
                return false;

            int nextChar;
            TokenType tokenType;

            while (true)
            {
                parser.Tokenizer.SkipWhiteSpace();
                nextChar = this.source.Peek();

                if (nextChar < 0x30 || nextChar > 0x39)
                    break;

                length = parser.Tokenizer.ReadToken(buffer, out tokenType);

                // Token type 0 is the kind that every check here then parses as a number; any
                // other kind ends the read with false.
                if (tokenType != 0)
                    return false;

                int startObjNumber = (int)StringHelper.ParseNumber(buffer, 0, length);

                length = parser.Tokenizer.ReadToken(buffer, out tokenType);

                if (tokenType != 0)
                    return false;

                int lastObjNumber = (int)StringHelper.ParseNumber(buffer, 0, length);

                // Negative values, and a start plus count beyond int.MaxValue, are rejected before
                // the table grows to start + count.
                if (startObjNumber < 0 || lastObjNumber < 0 || (long)startObjNumber + lastObjNumber > int.MaxValue)
                    return false;

                EnsureXrefSize(startObjNumber + lastObjNumber);

                for (int objectNumber = startObjNumber; objectNumber < startObjNumber + lastObjNumber; objectNumber++)
                {
                    //read object offset in file
                    length = parser.Tokenizer.ReadToken(buffer, out tokenType);

                    if (tokenType != 0)
                        return false;

                    long objectOffset = (long)StringHelper.ParseNumber(buffer, 0, length);

                    //read generation number
                    length = parser.Tokenizer.ReadToken(buffer, out tokenType);

                    if (tokenType != 0)
                        return false;

                    int genNumber = (int)StringHelper.ParseNumber(buffer, 0, length);

                    //read in-use keyword
                    length = parser.Tokenizer.ReadToken(buffer, out tokenType);
                    char objectType = (char)buffer[0];

                    // An entry of offset 0, generation 65535 and letter f at object 1 is moved to
                    // object 0. Since the loop continues from 1, the entries after it shift down
                    // as well: for a subsection of 1 3 listing that free entry, then A, then B,
                    // object 0 is free, object 1 gets A and object 2 gets B.
                    if (objectOffset == 0 && genNumber == 65535 && objectType == 'f' && objectNumber == 1) //bad offset=0 in /Prev
                        objectNumber = 0; //first free object

                    // Only empty slots are filled, so the newest section, which is read first,
                    // keeps its entries over older ones with the same number.
                    if (xrefEntries[objectNumber] == null)
                    {
                        xrefEntries[objectNumber] = new XrefEntry(objectOffset, genNumber, objectType); //offset in file
                    }
                }
            }

            // After the subsections, the trailer keyword and a dictionary must follow; the
            // dictionary, turned into a stream object, joins trailers.
            length = parser.Tokenizer.ReadToken(buffer, out tokenType);

            if (tokenType != TokenType.Trailer)
                return false;

            length = parser.Tokenizer.ReadToken(buffer, out tokenType);

            if (tokenType != TokenType.DictionaryStart)
                return false;

            PdfCosDictionary toUserDictionary = parser.ReadDictionary(buffer, 0, 0);

            if (toUserDictionary == null)
                return false;

            PdfCosStream trailerStream = toUserDictionary.AsStream();

            trailers.Add(trailerStream);

            return true;
        }

        internal bool ReadXrefStream(byte[] buffer)
        {
            bool result = false;

            // The stream object itself serves as the trailer and joins trailers before any check,
            // so it remains there even if the entries fail to read.
            PdfCosStream xrefStream = parser.ReadObject(buffer, true) as PdfCosStream;
            if (xrefStream != null)
            {
                trailers.Add(xrefStream);

                int size = xrefStream.GetKeyValueAsInt("/Size", 0);
                if (size < 0)
                    return false;

                EnsureXrefSize(size);

                // The table also grows to take in the stream's own object number when /Size
                // doesn't cover it.
                if (xrefStream.LoadedNumber >= xrefEntries.Length)
                {
                    EnsureXrefSize(xrefStream.LoadedNumber + 1);
                }

                PdfCosArray wArray = xrefStream["/W"] as PdfCosArray;
                if (wArray != null)
                {
                    int typeFieldSize = wArray.GetElementAsInt(0);
                    int field21Size = wArray.GetElementAsInt(1);
                    int field22Size = wArray.GetElementAsInt(2);

                    PdfBlockStream decodedStream = xrefStream.DecodedStream as PdfBlockStream;
                    // /Index lists pairs of start and count; without it, one subsection covers 0
                    // to /Size - 1. With several pairs, only the last call's result is returned.
                    // Without /W, no entries are read and the result stays false.
                    PdfCosArray indexArray = xrefStream["/Index"] as PdfCosArray;
                    if (indexArray == null)
                    {
                        result = ReadXrefStreamEntries(decodedStream, 0, size, typeFieldSize, field21Size, field22Size);
                    }
                    else
                    {
                        for (int index = 0; index < indexArray.Length; index += 2)
                        {
                            int start = indexArray.GetElementAsInt(index);
                            int count = indexArray.GetElementAsInt(index + 1);

                            result = ReadXrefStreamEntries(decodedStream, start, count, typeFieldSize, field21Size, field22Size);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Each entry is three big-endian fields whose byte widths come from /W. With W = [1 2 1]
        /// and the bytes 01 00 0F 00, the type is 1, the second field is 15 and the third is 0,
        /// which gives an in-use entry at offset 15. For type 2, the second field is the containing
        /// stream's object number and the third is the index within it.
        /// </summary>
        internal bool ReadXrefStreamEntries(PdfBlockStream stream, int firstObjectNumber, int count, int typeFieldSize, int field21Size, int field22Size)
        {
            int pieceType = 0;
            int field21 = 0;
            int field22 = 0;

            for (int objectNumber = firstObjectNumber; objectNumber < firstObjectNumber + count; objectNumber++)
            {
                field22 = field21 = pieceType = 0;
                for (int index = 0; index < typeFieldSize; index++)
                {
                    pieceType = (pieceType << 8) + stream.ReadByte();
                }

                for (int index = 0; index < field21Size; index++)
                {
                    field21 = (field21 << 8) + stream.ReadByte();
                }

                for (int index = 0; index < field22Size; index++)
                {
                    field22 = (field22 << 8) + stream.ReadByte();
                }

                // The bytes are consumed before this check, so entries outside the table, or
                // already filled by a newer section, are skipped without losing alignment with the
                // next entry.
                if (objectNumber >= 0 && objectNumber < xrefEntries.Length && xrefEntries[objectNumber] == null)
                {
                    // A zero-width type field makes every entry type 1. Unknown types get the
                    // letter 0, which none of the switches in this class handle.
                    int pieceTypeNumber = typeFieldSize != 0 ? pieceType : 1;
                    char objectType;
                    switch (pieceTypeNumber)
                    {
                        case 2:
                            objectType = 'o';
                            break;
                        case 1:
                            objectType = 'n';
                            break;
                        case 0:
                            objectType = 'f';
                            break;
                        default:
                            objectType = (char)0x00;
                            break;
                    }

                    long field21Number = field21Size != 0 ? field21 : 0;
                    int field22Number = field22Size != 0 ? field22 : 0;

                    xrefEntries[objectNumber] = new XrefEntry(field21Number, field22Number, objectType); //offset in stream
                }
            }

            return true;
        }

        /// <summary>
        /// Returns null for object number 0, for a number outside the table and for an empty slot.
        /// A cached object is returned as it is, except for a stream with AllowProcessing set when
        /// stream data is wanted, which is parsed again. Whatever the switch produces, null
        /// included, is stored back in the entry.
        /// </summary>
        internal PdfCosObject ResolveReference(PdfCosIndirectReference reference, PdfSecurityHandler securityHandler, bool loadStreamData = true)
        {
            PdfCosObject result = null;

            long objectNumber = reference.ObjectNumber;
            if (objectNumber <= 0 || objectNumber >= xrefEntries.Length)
                return null;

            XrefEntry nodeToken = xrefEntries[objectNumber];
            if (nodeToken == null)
                return null;

            result = nodeToken.StreamReference;
            bool notComplete = (result as PdfCosStream != null && (result as PdfCosStream).AllowProcessing) && loadStreamData;
            if (result == null || notComplete)
            {
                switch (nodeToken.Letter)
                {
                    case 'n': // in-use
                        {
                            long filePos = this.source.Seek(nodeToken.StreamOffset, SeekOrigin.Begin);
                            result = this.parser.ReadObject(buffer, loadStreamData);

                            PdfCosStream stream = result as PdfCosStream;
                            if (stream != null && stream.Id > 0 && stream.InternalStream == null && loadStreamData == true)
                            {
                                // A stream whose /Length is indirect comes back without data.
                                // Resolving the length moves the shared source, so the code seeks
                                // back to stream.Id before reading the data with the given
                                // handler.
                                var lengthReference = stream[PdfNames.Length] as PdfCosIndirectReference;
                                if (lengthReference != null)
                                {
                                    var lengthStreamSize = ResolveReference(lengthReference, securityHandler) as PdfCosNumber;
                                    if (lengthStreamSize != null)
                                    {
                                        this.source.Seek(stream.Id, SeekOrigin.Begin);
                                        stream.InternalStream = this.parser.ReadStream((int)lengthStreamSize.Value, (int)stream.LoadedNumber, (int)stream.IncreaseConfig, securityHandler, buffer);
                                    }
                                }
                            }
                        }
                        break;
                    case 'o': // in compressed object stream
                        {
                            // The container is resolved recursively and unpacked. A dictionary
                            // result is then wrapped in a container carrying the object number,
                            // and the wrapper replaces the plain dictionary in the cache.
                            var streamReference = new PdfCosIndirectReference((int)nodeToken.StreamOffset, 0);
                            var objectStream = ResolveReference(streamReference, securityHandler) as PdfCosStream;
                            if (objectStream != null)
                            {
                                LoadObjectStream(objectStream, (int)objectNumber);
                                result = xrefEntries[objectNumber].StreamReference;
                                var dictResult = result as PdfCosDictionary;
                                if (dictResult != null)
                                {
                                    var dictContainer = new PdfCosDictionaryContainer(dictResult);
                                    dictContainer.LoadedNumber = objectNumber;
                                    dictContainer.OriginalObjectNumber = objectNumber;
                                    xrefEntries[objectNumber].StreamReference = dictContainer;
                                    result = dictContainer;
                                }
                            }
                        }
                        break;
                    case 'f': // free object
                        result = PdfCosNull.Instance;
                        break;
                }

                nodeToken.StreamReference = result;
            }

            return result;
        }

        /// <summary>
        /// The decoded stream starts with /N pairs of object number and offset, the offsets counted
        /// from /First: with /First 20 and the pair 12 35, object 12 is parsed at decoded position
        /// 55. Every call parses all N objects with its own parser over the decoded data. An entry
        /// receives its object only when its letter is o and it names this container, so an object
        /// that a newer section places elsewhere isn't replaced.
        /// </summary>
        private void LoadObjectStream(PdfCosStream objectStream, int objectNumber)
        {
            int count = objectStream.GetKeyValueAsInt("/N", 0);
            int first = objectStream.GetKeyValueAsInt("/First", 0);

            int[] objectNumbers = new int[count];
            int[] objectOffsets = new int[count];

            PdfBlockStream decodedStream = (objectStream.DecodedStream as PdfBlockStream);

            TokenType tokenType = TokenType.Null;
            ObjectParser tokenizer = new ObjectParser(decodedStream);
            for (int index = 0; index < count; index++)
            {
                int length = tokenizer.Tokenizer.ReadToken(buffer, out tokenType);
                if (tokenType == 0)
                    objectNumbers[index] = (int)StringHelper.ParseNumber(buffer, 0, length);

                length = tokenizer.Tokenizer.ReadToken(buffer, out tokenType);
                if (tokenType == 0)
                    objectOffsets[index] = (int)StringHelper.ParseNumber(buffer, 0, length);
            }

            for (int index = 0; index < count; index++)
            {
                // An object number outside 1 to the table size minus 1 throws, which stops the
                // whole load.
                if (objectNumbers[index] < 1 || objectNumbers[index] >= xrefEntries.Length)
                    throw new PdfInvalidDataException(string.Format("Object {0} is out of range (1..{1})", objectNumbers[index], xrefEntries.Length - 1));

                long segmOffset = decodedStream.Seek(first + objectOffsets[index], SeekOrigin.Begin);

                var cosObject = tokenizer.ReadValue(buffer, objectNumbers[index]);
                if (xrefEntries[objectNumbers[index]].Letter == 'o')
                {
                    if (xrefEntries[objectNumbers[index]].StreamOffset == objectStream.LoadedNumber)
                    {
                        xrefEntries[objectNumbers[index]].StreamReference = cosObject;
                    }
                }
            }
        }

        /// <summary>
        /// For every cached dictionary, container or array, each indirect value is replaced by the
        /// object it resolves to, or by the null object when it doesn't resolve. Only direct
        /// subdictionaries and subarrays are descended. A value resolved here isn't walked; its
        /// references are handled when the loop reaches its own entry, provided it was cached by
        /// then.
        /// </summary>
        internal void ResolveAllReferences()
        {
            for (int index = 0; index < xrefEntries.Length; index++)
            {
                if (xrefEntries[index] != null)
                {
                    if (xrefEntries[index].StreamReference != null)
                    {
                        PdfCosObjectType enumera = xrefEntries[index].StreamReference.Type;
                        if (((enumera == PdfCosObjectType.Dictionary || enumera == PdfCosObjectType.Cos)))
                        {
                            ResolveDictionaryReferences(xrefEntries[index].StreamReference as PdfCosDictionary);
                        }
                        else if (enumera == PdfCosObjectType.Array)
                        {
                            ResolveArrayReferences(xrefEntries[index].StreamReference as PdfCosArray);
                        }
                    }
                }
            }
        }

        private void ResolveDictionaryReferences(PdfCosDictionary dictionary)
        {
            foreach (string key in dictionary.Keys)
            {
                var enumerator = dictionary[key].Type;
                if (enumerator == PdfCosObjectType.IndirectReference)
                {
                    PdfCosObject swap = ResolveReference(dictionary[key] as PdfCosIndirectReference, securityHandler);
                    if (swap == null)
                    {
                        swap = PdfCosNull.Instance;
                    }
                    dictionary[key] = swap;
                }
                else if (enumerator == PdfCosObjectType.Dictionary)
                {
                    ResolveDictionaryReferences(dictionary[key] as PdfCosDictionary);
                }
                else if (enumerator == PdfCosObjectType.Array)
                {
                    ResolveArrayReferences(dictionary[key] as PdfCosArray);
                }

            }
        }

        private void ResolveArrayReferences(PdfCosArray array)
        {
            for (int index = 0; index < array.Length; index++)
            {
                var enumerator = array[index].Type;
                if (enumerator == PdfCosObjectType.IndirectReference)
                {
                    PdfCosObject seg = ResolveReference(array[index] as PdfCosIndirectReference, securityHandler);
                    if (seg == null)
                    {
                        seg = PdfCosNull.Instance;
                    }
                    array[index] = seg;
                }
                else if (enumerator == PdfCosObjectType.Dictionary)
                {
                    ResolveDictionaryReferences(array[index] as PdfCosDictionary);
                }
                else if (enumerator == PdfCosObjectType.Array)
                {
                    ResolveArrayReferences(array[index] as PdfCosArray);
                }
            }
        }

        /// <summary>
        /// Returns -1 for a number that wasn't collected; indexes follow the order in which
        /// CollectPages or CollectPageObjectNumbers added the numbers.
        /// </summary>
        internal int GetPageIndex(long objectNumber)
        {
            return pageObjectNumbers.IndexOf(objectNumber);
        }

        internal PdfCosDictionary FindPage(int pageNumber)
        {
            if (pageNumber < 0 || pageNumber >= pageCount)
                throw new ArgumentOutOfRangeException("pageNumber");

            PdfCosDictionary rootDict = catalog[PdfNames.Pages] as PdfCosDictionary;
            PdfCosArray rootKidsArray = new PdfCosArray();
            rootKidsArray.Add(rootDict);

            int pagesCount = 0;
            return FindPage(rootDict, pageNumber, ref pagesCount);
        }

        /// <summary>
        /// Counts leaves in order, with pagesCount as the running total. A node counts as a page
        /// when its /Type is /Page or it has no /Kids. Otherwise /Count, 1 by default, decides
        /// whether the target lies inside the subtree or whether the whole subtree is skipped by
        /// adding its count. Under a root with kids A of /Count 3 and B of /Count 2, page 4 skips A
        /// (total 3), enters B, passes B's first leaf (total 4) and returns the second.
        /// </summary>
        private PdfCosDictionary FindPage(PdfCosDictionary node, int pageNumber, ref int pagesCount)
        {
            if (node.GetKeyValueAsString(PdfNames.Type, "") == "/Page"
                || node[PdfNames.Kids] == null)
            {
                if (pageNumber == pagesCount)
                    return node;
            }

            int count = node.GetKeyValueAsInt(PdfNames.Count, 1);

            if (pageNumber >= pagesCount && pageNumber < pagesCount + count)
            {
                PdfCosArray kidsArray = node[PdfNames.Kids] as PdfCosArray;
                if (kidsArray == null)
                {
                    PdfCosIndirectReference kidsReference = node[PdfNames.Kids] as PdfCosIndirectReference;
                    if (kidsReference != null)
                    {
                        kidsArray = ResolveReference(kidsReference, this.securityHandler) as PdfCosArray;
                    }
                }

                if (kidsArray == null)
                    return null;

                PdfCosDictionary kidDict = null;
                for (int index = 0; index < kidsArray.Length; index++)
                {
                    kidDict = kidsArray[index] as PdfCosDictionary;

                    if (kidDict == null)
                    {
                        PdfCosIndirectReference kidReference = kidsArray[index] as PdfCosIndirectReference;
                        if (kidReference != null)
                        {
                            kidDict = ResolveReference(kidReference, this.securityHandler) as PdfCosDictionary;
                        }
                    }

                    kidDict = FindPage(kidDict, pageNumber, ref pagesCount);
                    if (kidDict != null)
                        return kidDict;
                }
            }
            else
            {
                pagesCount = pagesCount + count;
            }

            return null;
        }

        /// <summary>
        /// Walks from root with an explicit stack rather than recursion, replacing indirect values
        /// by their resolved objects and pushing new dictionaries and arrays to walk. In
        /// dictionaries, a reference that leads to a /Page or /Pages container is put back and not
        /// walked, which keeps links into the page tree from pulling the tree in; in arrays, only
        /// /Page containers stay as references. A value that is already a direct Cos container
        /// isn't pushed, and a reference that doesn't resolve stays as it is.
        /// </summary>
        private void ResolveNestedReferences(PdfCosObject root, bool renumber)
        {
            Stack<PdfCosObject> stack = new Stack<PdfCosObject>();
            stack.Push(root);

            while (stack.Count > 0)
            {
                PdfCosObject cosObject = stack.Pop();

                PdfCosObjectType objectType = cosObject.Type;
                if (objectType == PdfCosObjectType.Dictionary || objectType == PdfCosObjectType.Cos)
                {
                    // With renumber set, every Cos container reached has its LoadedNumber cleared
                    // to 0.
                    if (cosObject.Type == PdfCosObjectType.Cos && renumber == true)
                    {
                        (cosObject as PdfCosDictionaryContainer).LoadedNumber = 0;
                        (cosObject as PdfCosDictionaryContainer).IsModified = true;
                    }

                    PdfCosDictionary dictObject = cosObject as PdfCosDictionary;
                    string[] dictKeys = dictObject.Keys;

                    for (int keyIndex = 0; keyIndex < dictKeys.Length; keyIndex++)
                    {
                        cosObject = dictObject[dictKeys[keyIndex]];
                        objectType = cosObject.Type;
                        if (objectType == PdfCosObjectType.IndirectReference)
                        {
                            cosObject = ResolveReference(cosObject as PdfCosIndirectReference, securityHandler);
                            if (cosObject != null)
                            {
                                PdfCosObject tempObject = dictObject[dictKeys[keyIndex]];
                                objectType = cosObject.Type;
                                dictObject[dictKeys[keyIndex]] = cosObject;

                                if (cosObject.Type == PdfCosObjectType.Cos)
                                {
                                    cosObject = cosObject as PdfCosDictionaryContainer;
                                    objectType = PdfCosObjectType.Dictionary;

                                    string type = (cosObject as PdfCosDictionary).GetKeyValueAsString(PdfNames.Type, "");
                                    if (type == "/Page" || type == "/Pages")
                                    {
                                        //this is one way of solving circular referencing
                                        objectType = PdfCosObjectType.IndirectReference;
                                        dictObject[dictKeys[keyIndex]] = tempObject;
                                    }
                                }
                            }


                        }

                        if (objectType == PdfCosObjectType.Array || objectType == PdfCosObjectType.Dictionary)
                        {
                            stack.Push(cosObject);
                        }
                    }

                    dictObject.IsModified = false;
                }
                else if (objectType == PdfCosObjectType.Array)
                {
                    PdfCosArray arrObject = cosObject as PdfCosArray;
                    for (int index = 0; index < arrObject.Length; index++)
                    {
                        cosObject = arrObject[index];
                        objectType = cosObject.Type;

                        if (objectType == PdfCosObjectType.IndirectReference)
                        {
                            cosObject = ResolveReference(cosObject as PdfCosIndirectReference, securityHandler);
                            if (cosObject != null)
                            {
                                if (cosObject.Type == PdfCosObjectType.Cos)
                                {
                                    string type = (cosObject as PdfCosDictionary).GetKeyValueAsString(PdfNames.Type, "");
                                    if (type != "/Page")
                                    {
                                        arrObject[index] = cosObject;
                                        objectType = PdfCosObjectType.Dictionary;
                                    }
                                }
                                else
                                {
                                    objectType = cosObject.Type;
                                    arrObject[index] = cosObject;
                                }
                            }

                        }

                        if (objectType == PdfCosObjectType.Array || objectType == PdfCosObjectType.Dictionary)
                        {
                            stack.Push(cosObject);
                        }
                    }

                    arrObject.IsModified = false;
                }
            }
        }

        /// <summary>
        /// Rebuilds the table by tokenizing the file from startPosition to the end, without using
        /// any xref data. Scanning starts 8 bytes past the signature when the signature lies in the
        /// first 1024 bytes read, which passes its five bytes and the three version bytes. Each obj
        /// keyword is paired with the two numbers before it, and dictionaries outside object bodies
        /// and /XRef stream dictionaries are merged into synthetic trailers. Every recorded object
        /// then becomes an in-use entry.
        /// </summary>
        internal bool RebuildXref(long startPosition)
        {
            long fileOffset, signatureOffset;
            int chunkLength;

            //peek xref or stream object
            this.source.Position = startPosition;

            fileOffset = this.source.Position;
            chunkLength = this.source.Read(buffer, 0, 1024);

            //parse file signature header, because stream offsets are relative to signature
            this.source.Position = fileOffset;

            byte[] mpdfHeader = new byte[] { 0x25, 0x50, 0x44, 0x46, 0x2D };

            signatureOffset = SyntaxHelper.IndexOf(buffer, 0, mpdfHeader);
            if (signatureOffset >= 0)
            {
                this.source.Position = fileOffset + signatureOffset + 8;
            }

            PdfCosObject fileId = null;
            PdfCosObject fileEncryptDict = null;
            PdfCosObject rootDict = null;
            PdfCosObject infoDict = null;
            PdfCosObject fileprev = null;

            long objOffset = 0;
            long objNumber = 0;
            long objGenNumber = 0;
            long objOffsetLast = 0;
            long objectMinNumber = 0;
            List<long[]> lista = new List<long[]>();
            int length;
            TokenType enumTokenType;
            do
            {
                long objOffsetPrev = this.source.Position;

                length = parser.Tokenizer.ReadToken(buffer, out enumTokenType);
                if (enumTokenType == 0)
                {
                    // The last two numbers seen are kept together with their offsets. For 12 0 obj
                    // with 12 at offset 500, reading 12 sets objGenNumber to 12 and objOffsetLast
                    // to 500; reading 0 shifts those into objNumber 12 and objOffset 500; obj then
                    // records 12, 0, 500.
                    objOffset = objOffsetLast;
                    objNumber = objGenNumber;

                    objOffsetLast = objOffsetPrev;
                    objGenNumber = (int)StringHelper.ParseNumber(buffer, 0, length);
                }

                if (enumTokenType == TokenType.Obj)
                {
                    long[] berpo = new long[] { objNumber, objGenNumber, objOffset };

                    if (objNumber >= 0)
                        lista.Add(berpo);

                    // objectMinNumber holds the largest object number seen so far; it sizes the
                    // table and each synthetic trailer's /Size.
                    if (objNumber > objectMinNumber)
                    {
                        objectMinNumber = objNumber;
                    }

                    // ReadObjectDictionary consumes the object body up to its stream or endobj, so
                    // the scan resumes after it and dictionaries inside the body never reach the
                    // branch below.
                    PdfCosDictionary xrefDictionary = ReadObjectDictionary(ref fileEncryptDict, ref fileId);

                    if (xrefDictionary != null)
                    {
                        if (xrefDictionary.GetKeyValueAsString(PdfNames.Type, "") == "/XRef")
                        {
                            if (xrefDictionary[PdfNames.Encrypt] != null)
                                fileEncryptDict = xrefDictionary[PdfNames.Encrypt];
                            if (xrefDictionary[PdfNames.ID] != null)
                                fileId = xrefDictionary[PdfNames.ID];
                            if (xrefDictionary[PdfNames.Root] != null)
                                rootDict = xrefDictionary[PdfNames.Root];
                            if (xrefDictionary[PdfNames.Info] != null)
                                infoDict = xrefDictionary[PdfNames.Info];
                            if (xrefDictionary[PdfNames.Prev] != null)
                                fileprev = xrefDictionary[PdfNames.Prev];

                            PdfCosStream streamTrailer = new PdfCosStream();
                            streamTrailer[PdfNames.Size] = new PdfCosNumber(objectMinNumber + 1);
                            streamTrailer[PdfNames.Root] = rootDict;
                            streamTrailer[PdfNames.Encrypt] = fileEncryptDict;
                            streamTrailer[PdfNames.Info] = infoDict;
                            streamTrailer[PdfNames.Prev] = fileprev;
                            streamTrailer[PdfNames.ID] = fileId;

                            // Each synthetic trailer carries the latest non-null values seen so
                            // far and goes to the front. After the scan, trailers[0] is therefore
                            // the last one in the file, with /Size one above the largest object
                            // number read up to that point.
                            trailers.Insert(0, streamTrailer);
                        }
                    }
                }

                // A dictionary met outside any object body, such as the one after the trailer
                // keyword, is merged the same way; an unparsable one becomes empty and adds
                // nothing beyond the values already gathered.
                if (enumTokenType == TokenType.DictionaryStart)
                {
                    var trailer = parser.ReadDictionary(buffer, 0, 0) ?? new PdfCosDictionary();

                    if (trailer[PdfNames.Encrypt] != null)
                        fileEncryptDict = trailer[PdfNames.Encrypt];
                    if (trailer[PdfNames.ID] != null)
                        fileId = trailer[PdfNames.ID];
                    if (trailer[PdfNames.Root] != null)
                        rootDict = trailer[PdfNames.Root];
                    if (trailer[PdfNames.Info] != null)
                        infoDict = trailer[PdfNames.Info];
                    if (trailer[PdfNames.Prev] != null)
                        fileprev = trailer[PdfNames.Prev];

                    var streamTrailer2 = new PdfCosStream();
                    streamTrailer2[PdfNames.Size] = new PdfCosNumber(objectMinNumber + 1);
                    streamTrailer2[PdfNames.Root] = rootDict;
                    streamTrailer2[PdfNames.Encrypt] = fileEncryptDict;
                    streamTrailer2[PdfNames.Info] = infoDict;
                    streamTrailer2[PdfNames.Prev] = fileprev;
                    streamTrailer2[PdfNames.ID] = fileId;

                    trailers.Insert(0, streamTrailer2);

                }

                if (enumTokenType == TokenType.Error)
                {
                    // An error token skips one byte so the scan moves past the bad input.
                    this.source.ReadByte();
                }
            } while (enumTokenType != TokenType.EndOfFile);

            //realloc xreftable
            EnsureXrefSize(objectMinNumber + 1);

            for (int index = 0; index < lista.Count; index++)
            {
                var nodeKey = lista[index];

                objNumber = nodeKey[0];
                objGenNumber = nodeKey[1];
                objOffset = nodeKey[2];

                // Entries are assigned unconditionally, so when an object appears more than once,
                // the last definition in the file wins. Afterwards entry 0 is set as a free entry,
                // replacing anything recorded for object 0.
                xrefEntries[objNumber] = new XrefEntry(objOffset, (int)objGenNumber, 'n'); //offset in file
            }

            //create default empty object
            xrefEntries[0] = new XrefEntry(0, 65536, 'f');

            return true;
        }

        /// <summary>
        /// Reads the body of an object whose header was just consumed. It parses the dictionary if
        /// the body starts with one, throwing when it can't, then skips tokens until stream,
        /// endobj, an error or the end of the file. For a stream, it leaves the source past the
        /// stream data, so the caller's scan continues after it.
        /// </summary>
        private PdfCosDictionary ReadObjectDictionary(ref PdfCosObject encrypt, ref PdfCosObject id)
        {
            long streamLength = 0;
            long streamPos = 0;
            PdfCosDictionary xrefDictionary = null;

            //read xref table or stream
            TokenType enumTokenType;
            int length = this.parser.Tokenizer.ReadToken(buffer, out enumTokenType);

            if (enumTokenType == TokenType.DictionaryStart)
            {
                //read stream dictionary
                xrefDictionary = this.parser.ReadDictionary(buffer, 0, 0);
                if (xrefDictionary == null)
                    throw new PdfInvalidDataException("Cannot parse dictionary.");

                if (xrefDictionary.GetKeyValueAsString(PdfNames.Type, "") == "/XRef")
                {
                    if (xrefDictionary[PdfNames.Encrypt] != null)
                        encrypt = xrefDictionary[PdfNames.Encrypt];
                    if (xrefDictionary[PdfNames.ID] != null)
                        id = xrefDictionary[PdfNames.ID];
                }

                // When /Length is a reference and gives 0, bumping it to 1 sends the code through
                // the end check below. That check then fails, and the keyword scan takes over,
                // unless the stream data is a single byte.
                streamLength = xrefDictionary.GetKeyValueAsInt(PdfNames.Length, 0);
                //ignore stream length errors and parse until specified keyword is found
                if (streamLength == 0 && xrefDictionary[PdfNames.Length] is PdfCosIndirectReference)
                    streamLength++;
            }

            while (enumTokenType != TokenType.Stream && enumTokenType != TokenType.EndObj && (enumTokenType != TokenType.Error && enumTokenType != TokenType.EndOfFile))
            {
                length = this.parser.Tokenizer.ReadToken(buffer, out enumTokenType);
            }

            if (enumTokenType == TokenType.Stream) //stream keyword
            {
                //cross-reference table stream
                int nextChar = this.source.ReadByte();
                // After the stream keyword, one end-of-line byte is consumed, plus a line feed
                // that follows a carriage return, so streamPos is the first data byte.
                if (nextChar == 0x0D) //EOL marker
                {
                    nextChar = this.source.Peek();
                    if (nextChar == 0x0A)
                        this.source.ReadByte();
                }

                streamPos = this.source.Position;

                if (streamLength > 0)
                {
                    //move file position to next known keyword or object
                    this.source.Position = streamPos + streamLength;

                    //check if stream is terminated
                    length = this.parser.Tokenizer.ReadToken(buffer, out enumTokenType);
                    // If the declared length doesn't land on the end keyword, a six-byte window
                    // slides from the data start until it matches the start of either end keyword
                    // or the file ends. The window is as long as the shorter keyword, so the
                    // longer one matches on its first six bytes. The source is left just after the
                    // matched window.
                    if (enumTokenType != TokenType.EndStream)
                    {
                        //declared stream length is false so parse until "endstream" or "endobj" is found
                        this.source.Position = streamPos;
                        byte[] streamKeyword = new byte[] { 0x65, 0x6E, 0x64, 0x73, 0x74, 0x72, 0x65, 0x61, 0x6D };
                        byte[] objectKeyword = new byte[] { 0x65, 0x6E, 0x64, 0x6F, 0x62, 0x6A };
                        int keywordLength = objectKeyword.Length;

                        int bytesRead = this.source.Read(buffer, 0, keywordLength);

                        while (!SyntaxHelper.BytesEqual(buffer, 0, streamKeyword, 0, keywordLength) && !SyntaxHelper.BytesEqual(buffer, 0, objectKeyword, 0, keywordLength))
                        {
                            nextChar = this.source.ReadByte();
                            if (nextChar == -1)
                                break;

                            for (int index = 0; index < keywordLength - 1; index++)
                            {
                                buffer[index] = buffer[index + 1];
                            }
                            buffer[keywordLength - 1] = (byte)nextChar;
                        }

                        streamLength = this.source.Position - streamPos - keywordLength;
                    }
                }
            }

            return xrefDictionary;
        }
    }
}
