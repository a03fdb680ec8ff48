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
        private BufferedReadStream rootCancel;
        private ObjectParser userDataSet;
        private PdfSecurityHandler outputCount;
        private string variableSet;
        private long lockInstance;
        private bool fontSet;
        private bool currentSyncObject;
        private byte[] pathCache = new byte[1048576];
        private List<PdfCosStream> generatorPosition;
        private CatalogDictionary optionsHeader;
        private PdfCosDictionary currentWindow;
        private PdfCosDictionary valuesAvailable;
        private PdfCosDictionaryContainer messageMap;
        private XrefEntry[] urlCollection;
        private List<PdfCosObject> activeReason;
        private List<long> propStoreAvailable;
        private int parentFont;

        internal DocumentReader(Stream rootCancel)
        {
            this.rootCancel = new BufferedReadStream(rootCancel);
            userDataSet = new ObjectParser(this.rootCancel);

            generatorPosition = new List<PdfCosStream>();
            activeReason = new List<PdfCosObject>();
            propStoreAvailable = new List<long>();
        }

        internal void FormatSolution(string rootCancel)
        {
            outputCount = new NullSecurityHandler();

            PdfCosIndirectReference openParameters = generatorPosition[0]["/Encrypt"] as PdfCosIndirectReference;
            if (openParameters != null)
            {
                PdfCosDictionaryContainer encryptDict = SelectServer(openParameters, outputCount) as PdfCosDictionaryContainer;
                if (encryptDict != null)
                {
                    OpenVector(encryptDict, false);
                    byte[] documentId = null;

                    PdfCosArray idArray = generatorPosition[0]["/ID"] as PdfCosArray;
                    if (idArray != null)
                    {
                        documentId = (idArray[0] as PdfCosString).BinaryValue;
                    }

                    outputCount = PdfStandardSecurityHandler.Create(encryptDict, documentId, rootCancel);
                    userDataSet.SecurityHandler = outputCount;
                }
            }
        }

        internal void ReplaceSelection()
        {
            PdfCosIndirectReference rootReference = generatorPosition[0][PdfNames.Root] as PdfCosIndirectReference;
            if (rootReference == null)
            {
                throw new PdfInvalidDataException("Root entry is missing in file trailer.");
            }

            PdfCosDictionaryContainer rootDict = SelectServer(rootReference, outputCount) as PdfCosDictionaryContainer;
            if (rootDict == null)
            {
                throw new PdfInvalidDataException("Root object is missing in Pdf file.");
            }

            optionsHeader = new CatalogDictionary(rootDict);
            optionsHeader.LoadedNumber = rootDict.LoadedNumber;
            optionsHeader.OriginalObjectNumber = rootDict.LoadedNumber;
            urlCollection[rootDict.LoadedNumber].StreamReference = optionsHeader;
        }

        internal void SortDockingPane()
        {
            currentWindow = optionsHeader[PdfNames.OCProperties] as PdfCosDictionary;
            if (currentWindow == null)
            {
                PdfCosIndirectReference ocReference = optionsHeader[PdfNames.OCProperties] as PdfCosIndirectReference;
                if (ocReference != null)
                {
                    currentWindow = SelectServer(ocReference, outputCount) as PdfCosDictionary;
                }
            }

            if (currentWindow != null)
            {
                PdfCosDictionary defaultDict = currentWindow[PdfNames.D] as PdfCosDictionary;
                if (defaultDict == null)
                {
                    PdfCosIndirectReference defaultReference = currentWindow[PdfNames.D] as PdfCosIndirectReference;
                    if (defaultReference != null)
                    {
                        defaultDict = SelectServer(defaultReference, outputCount) as PdfCosDictionary;
                        if (defaultDict != null)
                        {
                            currentWindow[PdfNames.D] = defaultDict;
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
                            onArray = SelectServer(onReference, outputCount) as PdfCosArray;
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
                            offArray = SelectServer(offReference, outputCount) as PdfCosArray;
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
                            lockedArray = SelectServer(lockedReference, outputCount) as PdfCosArray;
                            if (lockedArray != null)
                            {
                                defaultDict[PdfNames.Locked] = lockedArray;
                            }
                        }
                    }

                }
            }
        }

        internal void CloseTextFile()
        {
            valuesAvailable = optionsHeader[PdfNames.AcroForm] as PdfCosDictionary;
            if (valuesAvailable == null)
            {
                PdfCosIndirectReference formReference = optionsHeader[PdfNames.AcroForm] as PdfCosIndirectReference;
                if (formReference != null)
                {
                    valuesAvailable = SelectServer(formReference, outputCount) as PdfCosDictionary;
                }
            }

            if (valuesAvailable != null)
            {
                PdfCosDictionary drictionary = valuesAvailable[PdfNames.DR] as PdfCosDictionary;
                if (drictionary == null)
                {
                    PdfCosIndirectReference drReference = valuesAvailable[PdfNames.DR] as PdfCosIndirectReference;
                    if (drReference != null)
                    {
                        drictionary = SelectServer(drReference, outputCount) as PdfCosDictionary;
                        if (drictionary != null)
                        {
                            valuesAvailable[PdfNames.DR] = drictionary;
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
                            fontDict = SelectServer(fontReference, outputCount) as PdfCosDictionary;
                            if (fontDict != null)
                            {
                                drictionary[PdfNames.Font] = fontDict;
                            }
                        }
                    }

                    if (fontDict != null)
                    {
                        OpenVector(fontDict, false);
                    }
                }
            }
        }

        internal void QuotePackage()
        {
            PdfCosIndirectReference infoReference = generatorPosition[0][PdfNames.Info] as PdfCosIndirectReference;
            if (infoReference != null)
            {
                messageMap = SelectServer(infoReference, outputCount) as PdfCosDictionaryContainer;
            }
        }

        internal void AllocateTextFile()
        {
            PdfCosDictionary pages = optionsHeader[PdfNames.Pages] as PdfCosDictionary;

            JoinToolbar(pages);
            activeReason.Clear();
            GeneratePackage(pages);
        }

        internal PdfCosDictionary CopyFunction()
        {
            PdfCosIndirectReference pagesReference = optionsHeader[PdfNames.Pages] as PdfCosIndirectReference;
            if (pagesReference == null)
            {
                throw new PdfInvalidDataException("Pages entry is missing in document catalog.");
            }

            PdfCosDictionaryContainer pagesDict = null;
            PdfCosObject pagesObject = SelectServer(pagesReference, outputCount);
            if (pagesObject == null || (pagesObject.Type != PdfCosObjectType.Dictionary && pagesObject.Type != PdfCosObjectType.Cos))
            {
                throw new PdfInvalidDataException("Pages object is missing in Pdf file.");
            }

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

            optionsHeader[PdfNames.Pages] = pagesDict;

            if (pagesDict[PdfNames.Count] != null)
            {
                if (pagesDict[PdfNames.Count].Type == PdfCosObjectType.IndirectReference)
                {
                    PdfCosObject countObject = SelectServer(pagesDict[PdfNames.Count] as PdfCosIndirectReference, outputCount);
                    pagesDict[PdfNames.Count] = countObject;
                }
            }

            parentFont = pagesDict.GetKeyValueAsInt("/Count", 0);

            return pagesDict;
        }

        private void JoinToolbar(PdfCosDictionary rootCancel)
        {
            if (rootCancel["/Visited"] != null)
                return; //already processed [possible circular referencing]

            rootCancel["/Visited"] = PdfCosNull.Instance; //mark as alerady processed

            PdfCosArray kidsArray = rootCancel[PdfNames.Kids] as PdfCosArray;
            if (kidsArray == null)
            {
                PdfCosIndirectReference kidsReference = rootCancel[PdfNames.Kids] as PdfCosIndirectReference;
                if (kidsReference != null)
                {
                    kidsArray = SelectServer(kidsReference, outputCount) as PdfCosArray;
                }
            }


            int count = rootCancel.GetKeyValueAsInt(PdfNames.Count, 0);

            if (kidsArray != null)
            {
                if (kidsArray.Length != count)
                {
                    for (int index = 0; index < kidsArray.Length; index++)
                    {
                        PdfCosIndirectReference kidReference = kidsArray[index] as PdfCosIndirectReference;
                        if (kidReference != null)
                        {
                            PdfCosObject kidObject = SelectServer(kidReference, outputCount);
                            if (kidObject != null)
                            {
                                kidsArray[index] = kidObject; //replace reference with dictionary
                                JoinToolbar(kidObject as PdfCosDictionaryContainer);
                            }
                        }
                    }
                    kidsArray.IsModified = false;
                }
                else
                {
                    for (int index = 0; index < kidsArray.Length; index++)
                    {
                        activeReason.Add(kidsArray[index]);
                    }
                }
            }
            rootCancel.RemoveKey("/Visited");
            rootCancel.IsModified = false;
        }

        private void GeneratePackage(PdfCosDictionary rootCancel)
        {
            if (rootCancel["/Visited"] != null)
                return; //already processed [possible circular referencing]

            rootCancel["/Visited"] = PdfCosNull.Instance; //mark as alerady processed

            PdfCosArray kidsArray = rootCancel[PdfNames.Kids] as PdfCosArray;
            if (kidsArray == null)
            {
                PdfCosIndirectReference kidsReference = rootCancel[PdfNames.Kids] as PdfCosIndirectReference;
                if (kidsReference != null)
                {
                    kidsArray = SelectServer(kidsReference, outputCount) as PdfCosArray;
                }
            }

            PdfCosIndirectReference parentReference = rootCancel[PdfNames.Parent] as PdfCosIndirectReference;
            if (parentReference != null)
            {
                rootCancel[PdfNames.Parent] = SelectServer(parentReference, outputCount);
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
                            kidDict = SelectServer(kidReference, outputCount) as PdfCosDictionary;
                        }
                    }

                    if (kidDict != null)
                    {
                        kidsArray[index] = kidDict; //replace reference with dictionary
                        GeneratePackage(kidDict as PdfCosDictionaryContainer);
                    }
                    else
                    {
                        kidsArray.RemoveAt(index);
                        index--;
                        PdfCosDictionary node = rootCancel;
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
                                    parentDict = SelectServer(nodeReference, outputCount) as PdfCosDictionary;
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
                activeReason.Add(rootCancel);
                propStoreAvailable.Add((rootCancel as PdfCosDictionaryContainer).OriginalObjectNumber);
            }

            rootCancel.RemoveKey("/Visited");
            rootCancel.IsModified = false;
        }

        internal void ResolveXmlFile()
        {
            PdfCosDictionary pages = optionsHeader[PdfNames.Pages] as PdfCosDictionary;
            ResolveXmlFile(pages);
        }

        private void ResolveXmlFile(PdfCosDictionary rootCancel)
        {
            if (rootCancel["/Visited"] != null)
                return; //already processed [possible circular referencing]

            rootCancel["/Visited"] = PdfCosNull.Instance; //mark as alerady processed

            PdfCosArray kidsArray = rootCancel[PdfNames.Kids] as PdfCosArray;
            if (kidsArray == null)
            {
                PdfCosIndirectReference kidsReference = rootCancel[PdfNames.Kids] as PdfCosIndirectReference;
                if (kidsReference != null)
                {
                    kidsArray = SelectServer(kidsReference, outputCount) as PdfCosArray;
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
                            kidDict = SelectServer(kidReference, outputCount) as PdfCosDictionary;
                    }

                    if (kidDict != null)
                    {
                        kidsArray[index] = kidDict; //replace reference with dictionary
                        ResolveXmlFile(kidDict as PdfCosDictionaryContainer);
                    }
                }

                kidsArray.IsModified = false;
            }
            else
            {
                propStoreAvailable.Add((rootCancel as PdfCosDictionaryContainer).OriginalObjectNumber);
            }

            rootCancel.RemoveKey("/Visited");
            rootCancel.IsModified = false;
        }

        internal void DetachProject()
        {
            for (int index = 0; index < urlCollection.Length; index++)
            {
                if (urlCollection[index] != null && urlCollection[index].StreamReference == null)
                {
                    switch (urlCollection[index].Letter)
                    {
                        case 'n': // in-use
                            {
                                long seekPos = rootCancel.Seek(urlCollection[index].StreamOffset, SeekOrigin.Begin);
                                urlCollection[index].StreamReference = userDataSet.ReadObject(pathCache, true);

                                PdfCosStream stream = urlCollection[index].StreamReference as PdfCosStream;
                                if (stream != null && stream.Id > 0)
                                {
                                    if (stream.InternalStream == null)
                                    {
                                        PdfCosIndirectReference lengthReference = stream[PdfNames.Length] as PdfCosIndirectReference;
                                        if (lengthReference != null)
                                        {
                                            PdfCosNumber lengthNumber = SelectServer(lengthReference, outputCount) as PdfCosNumber;
                                            if (lengthNumber == null)
                                            {
                                                int width = stream.GetKeyValueAsInt(PdfNames.Width, 0);
                                                int height = stream.GetKeyValueAsInt(PdfNames.Height, 0);
                                                lengthNumber = new PdfCosNumber(width * height * 3);
                                            }
                                            if (lengthNumber != null)
                                            {
                                                seekPos = rootCancel.Seek(stream.Id, SeekOrigin.Begin);
                                                stream.InternalStream = userDataSet.ReadStream((int)lengthNumber.Value, (int)stream.LoadedNumber, (int)stream.IncreaseConfig, outputCount, pathCache);
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        case 'o': // in compressed object stream
                            {
                                PdfCosIndirectReference streamReference = new PdfCosIndirectReference((int)urlCollection[index].StreamOffset, 0);
                                PdfCosStream objectStream = SelectServer(streamReference, outputCount) as PdfCosStream;
                                if (objectStream != null)
                                {
                                    UncheckBitmap(objectStream, index);
                                }
                            }
                            break;
                        case 'f': // free object
                            urlCollection[index].StreamReference = PdfCosNull.Instance;
                            break;
                    }
                }
            }
        }

        internal void UncheckConnection(string rootCancel)
        {
            PdfCosDictionary nodeDict = optionsHeader;
            PdfCosObject valueObject = nodeDict[rootCancel];
            if (valueObject == null)
            {
                PdfCosDictionary namesDict = optionsHeader[PdfNames.Names] as PdfCosDictionary;
                if (namesDict == null)
                {
                    PdfCosIndirectReference namesReference = optionsHeader[PdfNames.Names] as PdfCosIndirectReference;
                    if (namesReference != null)
                    {
                        namesDict = SelectServer(namesReference, outputCount) as PdfCosDictionary;
                        if (namesDict != null)
                        {
                            optionsHeader[PdfNames.Names] = namesDict;
                        }
                    }
                }

                if (namesDict != null)
                {
                    nodeDict = namesDict;
                    valueObject = nodeDict[rootCancel];
                }
            }


            if (valueObject != null)
            {
                if (valueObject.Type == PdfCosObjectType.IndirectReference)
                {
                    valueObject = SelectServer(valueObject as PdfCosIndirectReference, outputCount);
                }

                if (valueObject != null)
                {
                    nodeDict[rootCancel] = valueObject;
                    if (valueObject.Type == PdfCosObjectType.Dictionary || valueObject.Type == PdfCosObjectType.Array || valueObject.Type == PdfCosObjectType.Cos)
                    {
                        OpenVector(valueObject, false);
                    }
                }
            }
        }

        internal PdfCosDictionary UpdateServer()
        {
            JoinToolbar(optionsHeader[PdfNames.Pages] as PdfCosDictionary);

            PdfCosDictionary outlines = optionsHeader[PdfNames.Outlines] as PdfCosDictionary;
            if (outlines == null)
            {
                PdfCosIndirectReference outlinesReference = optionsHeader[PdfNames.Outlines] as PdfCosIndirectReference;
                if (outlinesReference != null)
                {
                    outlines = SelectServer(outlinesReference, outputCount) as PdfCosDictionary;
                }
            }

            if (outlines != null)
            {
                OpenVector(outlines, true);
            }

            return outlines;
        }

        internal void PrintGroup()
        {
            PdfCosDictionary namesDict = optionsHeader[PdfNames.Names] as PdfCosDictionary;
            if (namesDict == null)
            {
                PdfCosIndirectReference namesReference = optionsHeader[PdfNames.Names] as PdfCosIndirectReference;
                if (namesReference != null)
                {
                    namesDict = SelectServer(namesReference, outputCount) as PdfCosDictionary;
                    if (namesDict != null)
                    {
                        optionsHeader[PdfNames.Names] = namesDict;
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
                        jsDict = SelectServer(jsReference, outputCount) as PdfCosDictionary;
                    }
                }

                if (jsDict != null)
                {
                    namesDict[PdfNames.JavaScript] = jsDict;
                    OpenVector(jsDict, true);
                }
            }
        }

        internal void ClearBookmark()
        {
            PdfCosDictionary namesDict = optionsHeader[PdfNames.Names] as PdfCosDictionary;
            if (namesDict == null)
            {
                PdfCosIndirectReference namesReference = optionsHeader[PdfNames.Names] as PdfCosIndirectReference;
                if (namesReference != null)
                {
                    namesDict = SelectServer(namesReference, outputCount) as PdfCosDictionary;
                    if (namesDict != null)
                    {
                        optionsHeader[PdfNames.Names] = namesDict;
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
                        filesDict = SelectServer(filesReference, outputCount) as PdfCosDictionary;
                    }
                }

                if (filesDict != null)
                {
                    namesDict[PdfNames.EmbeddedFiles] = filesDict;
                    OpenVector(filesDict, true);
                }
            }
        }

        internal void ChangeAction()
        {
            PdfCosDictionary namesDict = optionsHeader[PdfNames.Names] as PdfCosDictionary;
            if (namesDict == null)
            {
                PdfCosIndirectReference namesReference = optionsHeader[PdfNames.Names] as PdfCosIndirectReference;
                if (namesReference != null)
                {
                    namesDict = SelectServer(namesReference, outputCount) as PdfCosDictionary;
                    if (namesDict != null)
                    {
                        optionsHeader[PdfNames.Names] = namesDict;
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
                        destsDict = SelectServer(destsReference, outputCount) as PdfCosDictionary;
                    }
                }

                if (destsDict != null)
                {
                    namesDict[PdfNames.Dests] = destsDict;
                    OpenVector(destsDict, true);
                }
            }
        }

        internal PdfCosDictionary SaveWindow(int rootCancel, bool userDataSet, bool outputCount)
        {
            if (rootCancel < 0 || rootCancel >= parentFont)
                throw new ArgumentOutOfRangeException("pageNumber");

            PdfCosDictionary pageDict = CopyConnection(rootCancel);

            foreach (string key in pageDict.Keys)
            {
                if (key == "/Annots")
                {
                    if (userDataSet)
                    {
                        OpenVector(pageDict[PdfNames.Annots], false);
                    }
                }
                else if (key == "/Contents")
                {
                    if (outputCount)
                    {
                        PdfCosObject contents = pageDict[PdfNames.Contents];
                        if (contents.Type == PdfCosObjectType.IndirectReference)
                        {
                            PdfCosIndirectReference streams = contents as PdfCosIndirectReference;
                            long objectNumber = streams.ObjectNumber;
                            contents = SelectServer(streams, this.outputCount);
                            if (contents.Type == PdfCosObjectType.Cos)
                            {
                                urlCollection[objectNumber].StreamReference = null;
                                PdfCosArray streamArray = new PdfCosArray();
                                streamArray.Add(streams);
                                pageDict[PdfNames.Contents] = streamArray;
                            }
                        }
                    }
                }
                else if (key == "/Resources")
                {
                    PdfCosObject resourcesObject = pageDict[PdfNames.Resources];
                    if (resourcesObject.Type == PdfCosObjectType.IndirectReference)
                    {
                        resourcesObject = SelectServer(resourcesObject as PdfCosIndirectReference, this.outputCount);
                    }

                    if (resourcesObject != null)
                    {
                        pageDict[PdfNames.Resources] = resourcesObject;
                        PdfCosDictionary resourcesDict = resourcesObject as PdfCosDictionary;
                        PdfCosIndirectReference fonts = resourcesDict[PdfNames.Font] as PdfCosIndirectReference;
                        if (fonts != null)
                        {
                            resourcesDict[PdfNames.Font] = SelectServer(fonts, this.outputCount);
                        }
                        PdfCosIndirectReference xobjects = resourcesDict[PdfNames.XObject] as PdfCosIndirectReference;
                        if (xobjects != null)
                        {
                            resourcesDict[PdfNames.XObject] = SelectServer(xobjects, this.outputCount);
                        }
                        PdfCosIndirectReference colorSpaces = resourcesDict[PdfNames.ColorSpace] as PdfCosIndirectReference;
                        if (colorSpaces != null)
                        {
                            resourcesDict[PdfNames.ColorSpace] = SelectServer(colorSpaces, this.outputCount);
                        }
                        PdfCosIndirectReference patterns = resourcesDict[PdfNames.Pattern] as PdfCosIndirectReference;
                        if (patterns != null)
                        {
                            resourcesDict[PdfNames.Pattern] = SelectServer(patterns, this.outputCount);
                        }
                        PdfCosIndirectReference shadings = resourcesDict[PdfNames.Shading] as PdfCosIndirectReference;
                        if (shadings != null)
                        {
                            resourcesDict[PdfNames.Shading] = SelectServer(shadings, this.outputCount);
                        }
                        PdfCosIndirectReference properties = resourcesDict[PdfNames.Properties] as PdfCosIndirectReference;
                        if (properties != null)
                        {
                            resourcesDict[PdfNames.Properties] = SelectServer(properties, this.outputCount);
                        }

                        resourcesDict.IsModified = false;
                    }
                }
                else
                {
                    PdfCosObject valueObject = pageDict[key];
                    if (valueObject.Type == PdfCosObjectType.IndirectReference)
                    {
                        valueObject = SelectServer(valueObject as PdfCosIndirectReference, this.outputCount);
                        pageDict[key] = valueObject;
                    }
                }
            }

            pageDict.IsModified = false;

            return pageDict;
        }

        internal PdfCosDictionary[] AllocateMenu(int[] rootCancel, bool userDataSet, bool outputCount)
        {
            XrefEntry[] storeOffset = urlCollection;

            if (userDataSet == true)
            {
                if (outputCount == false)
                {
                    XrefEntry[] cloneOffset = new XrefEntry[urlCollection.Length];

                    for (int index = 0; index < cloneOffset.Length; index++)
                    {
                        if (urlCollection[index] != null)
                        {
                            cloneOffset[index] = new XrefEntry(urlCollection[index]);
                        }
                    }

                    urlCollection = cloneOffset;
                }
            }

            PdfCosDictionary[] pageDictEntrys = new PdfCosDictionary[rootCancel.Length];

            for (int rootCancelIndex = 0; rootCancelIndex < rootCancel.Length; rootCancelIndex++)
            {
                PdfCosDictionary pageDict = CopyConnection(rootCancel[rootCancelIndex]);

                FormatDirectory(pageDict);

                if (userDataSet == true)
                {
                    long objectNumber = (pageDict as PdfCosDictionaryContainer).OriginalObjectNumber;

                    pageDict = PageDictionaryCloner.ClonePageDictionary(pageDict);

                    (pageDict as PdfCosDictionaryContainer).OriginalObjectNumber = objectNumber;
                    OpenVector(pageDict, true);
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

                NavigateProject(pageDict, PdfNames.MediaBox);
                NavigateProject(pageDict, PdfNames.CropBox);
                NavigateProject(pageDict, PdfNames.TrimBox);
                NavigateProject(pageDict, PdfNames.BleedBox);
                NavigateProject(pageDict, PdfNames.ArtBox);
                RebuildCommand(pageDict);

                pageDictEntrys[rootCancelIndex] = pageDict;
            }

            urlCollection = storeOffset;

            return pageDictEntrys;
        }

        private void NavigateProject(PdfCosDictionary rootCancel, PdfCosName userDataSet)
        {
            if (rootCancel[userDataSet] == null)
            {
                PdfCosArray valueArray = null;

                if (rootCancel[PdfNames.Parent] != null)
                {
                    PdfCosIndirectReference parentReference = rootCancel[PdfNames.Parent] as PdfCosIndirectReference;
                    while (parentReference != null)
                    {
                        XrefEntry nodeToken = urlCollection[parentReference.ObjectNumber];
                        if (nodeToken == null)
                            break;

                        PdfCosDictionary nodeDict = nodeToken.StreamReference as PdfCosDictionary;
                        if (nodeDict == null)
                            break;

                        valueArray = nodeDict[userDataSet] as PdfCosArray;
                        if (valueArray != null)
                            break;

                        parentReference = nodeDict[PdfNames.Parent] as PdfCosIndirectReference;
                    }

                    PdfCosDictionary node = rootCancel[PdfNames.Parent] as PdfCosDictionary;
                    while (node != null)
                    {
                        valueArray = node[userDataSet] as PdfCosArray;
                        if (valueArray == null)
                        {
                            PdfCosIndirectReference valueReference = node[userDataSet] as PdfCosIndirectReference;
                            if (valueReference != null)
                            {
                                XrefEntry valueToken = urlCollection[valueReference.ObjectNumber];
                                if (valueToken == null)
                                    break;

                                if (valueToken.StreamReference == null)
                                {
                                    valueToken.StreamReference = SelectServer(valueReference, outputCount) as PdfCosArray;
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
                    rootCancel[userDataSet] = valueArray; //inherit value from parent
                }
            }
        }

        private void RebuildCommand(PdfCosDictionary rootCancel)
        {
            if (rootCancel[PdfNames.Rotate] == null)
            {
                PdfCosNumber valueNumber = null;

                if (rootCancel[PdfNames.Parent] != null)
                {
                    PdfCosIndirectReference parentReference = rootCancel[PdfNames.Parent] as PdfCosIndirectReference;
                    while (parentReference != null)
                    {
                        XrefEntry nodeToken = urlCollection[parentReference.ObjectNumber];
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

                    PdfCosDictionary node = rootCancel[PdfNames.Parent] as PdfCosDictionary;
                    while (node != null)
                    {
                        valueNumber = node[PdfNames.Rotate] as PdfCosNumber;
                        if (valueNumber == null)
                        {
                            PdfCosIndirectReference valueReference = node[PdfNames.Rotate] as PdfCosIndirectReference;
                            if (valueReference != null)
                            {
                                XrefEntry valueToken = urlCollection[valueReference.ObjectNumber];
                                if (valueToken == null)
                                    break;

                                if (valueToken.StreamReference == null)
                                {
                                    valueToken.StreamReference = SelectServer(valueReference, outputCount) as PdfCosArray;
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
                    rootCancel[PdfNames.Rotate] = valueNumber; //inherit value from parent
                }
            }
        }

        private void FormatDirectory(PdfCosDictionary rootCancel)
        {
            if (rootCancel[PdfNames.Resources] == null) //try resolve recursive "Resources"
            {
                PdfCosDictionary resourcesDict = null;

                if (rootCancel[PdfNames.Parent] != null)
                {
                    PdfCosIndirectReference parentReference = rootCancel[PdfNames.Parent] as PdfCosIndirectReference;
                    while (parentReference != null)
                    {
                        XrefEntry nodeToken = urlCollection[parentReference.ObjectNumber];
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

                    PdfCosDictionary node = rootCancel[PdfNames.Parent] as PdfCosDictionary;
                    while (node != null)
                    {
                        resourcesDict = node[PdfNames.Resources] as PdfCosDictionary;
                        if (resourcesDict == null)
                        {
                            PdfCosIndirectReference resourceReference = node[PdfNames.Resources] as PdfCosIndirectReference;
                            if (resourceReference != null)
                            {
                                rootCancel[PdfNames.Resources] = resourceReference;
                            }
                        }
                        if (resourcesDict != null)
                            break;

                        node = node[PdfNames.Parent] as PdfCosDictionary;
                    }
                }

                if (resourcesDict != null)
                {
                    rootCancel[PdfNames.Resources] = resourcesDict; //inherit resources dictionary from parent
                }
            }
        }

        internal PdfSecurityHandler RebuildFile
        {
            get { return outputCount; }
        }

        internal long PrintProcess
        {
            get { return lockInstance; }
        }

        internal bool ExitPane
        {
            get { return currentSyncObject; }
        }

        internal CatalogDictionary IncreaseConfig
        {
            get { return optionsHeader; }
        }

        internal PdfCosDictionary FormatServer
        {
            get { return currentWindow; }
        }

        internal PdfCosDictionary SearchPackage
        {
            get { return valuesAvailable; }
        }

        internal PdfCosDictionaryContainer SearchReference
        {
            get { return messageMap; }
        }

        internal XrefEntry[] SearchNode
        {
            get { return urlCollection; }
        }

        internal List<PdfCosObject> EnableEmulator
        {
            get { return activeReason; }
        }

        internal int OrderActivity
        {
            get { return parentFont; }
        }

        internal long ShowComponent
        {
            get { return urlCollection.Length; }
        }

        internal bool ViewPackage()
        {
            bool result = false;

            if (RemoveStub())
            {
                lockInstance = CleanConnection();

                if (lockInstance > 0)
                {
                    if (RemoveTextFile(pathCache, lockInstance))
                    {
                        result = true;

                        //check in-use entries point inside the file
                        for (int index = 0; index < urlCollection.Length; index++)
                        {
                            if (urlCollection[index] != null)
                            {
                                if (urlCollection[index].Letter == 'n')
                                {
                                    if (urlCollection[index].StreamOffset < 0 || urlCollection[index].StreamOffset >= rootCancel.Length)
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

        private void PrintNetwork(long rootCancel)
        {
            if (urlCollection == null)
            {
                urlCollection = new XrefEntry[rootCancel];
            }
            else
            {
                if (rootCancel > urlCollection.Length)
                {
                    XrefEntry[] temp = new XrefEntry[rootCancel];
                    Array.Copy(urlCollection, 0, temp, 0, urlCollection.Length);
                    urlCollection = temp;
                }
            }
        }

        internal bool RemoveStub()
        {
            //read pdf file signature
            long fileOffset = rootCancel.Seek(0, SeekOrigin.Begin);
            int readLength = rootCancel.Read(pathCache, 0, 1024);

            byte[] signature = new byte[] { 0x25, 0x50, 0x44, 0x46, 0x2D };
            int signatureOffset = SyntaxHelper.IndexOf(pathCache, 0, signature);
            if (signatureOffset >= 0)
            {
                variableSet = WinAnsiTableEncoding.ReplaceResource.GetString(pathCache, signatureOffset + 5, 3);
            }

            return signatureOffset >= 0;
        }

        internal long CleanConnection()
        {
            byte[] chunk = new byte[4096];
            long xrefOffset = -1;

            long fileOffset = rootCancel.Length < chunk.Length ? 0 : rootCancel.Length - chunk.Length;
            long seekResult = rootCancel.Seek(fileOffset, SeekOrigin.Begin);
            int readLength = rootCancel.Read(chunk, 0, chunk.Length);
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

        internal bool RemoveTextFile(byte[] rootCancel, long userDataSet)
        {
            return RemoveTextFile(rootCancel, userDataSet, new HashSet<long>());
        }

        private bool RemoveTextFile(byte[] rootCancel, long userDataSet, HashSet<long> visitedOffsets)
        {
            visitedOffsets.Add(userDataSet);
            if (RemoveContext(rootCancel, userDataSet))
            {
                PdfCosStream trailer = generatorPosition[generatorPosition.Count - 1];
                long xrefStreamOffset = (long)trailer.GetKeyValueAsDouble("/XRefStm", -1);
                if (xrefStreamOffset > 0)
                {
                    if (!RemoveTextFile(rootCancel, xrefStreamOffset, visitedOffsets))
                        return false;
                }

                long previousOffset = (long)trailer.GetKeyValueAsDouble("/Prev", -1);
                if (previousOffset > 0)
                {
                    if (visitedOffsets.Contains(previousOffset)) //next already read
                        return false;

                    if (!RemoveTextFile(rootCancel, previousOffset, visitedOffsets))
                        return false;
                }

                return true;
            }

            return false;
        }

        internal bool RemoveContext(byte[] rootCancel, long userDataSet)
        {
            bool result = false;

            this.rootCancel.Seek(userDataSet, SeekOrigin.Begin);

            int b = this.rootCancel.ReadByte();

            while (SyntaxHelper.IsWhiteSpace(b))
            {
                b = this.rootCancel.ReadByte();
            }

            long curContext = this.rootCancel.Seek(-1, SeekOrigin.Current);

            if (b == 0x78)
            {
                if (fontSet == false)
                {
                    fontSet = true;
                    currentSyncObject = false;
                }
                result = DisposeAssembly(rootCancel);
            }
            else if (b >= 0x30 && b <= 0x39)
            {
                if (fontSet == false)
                {
                    fontSet = true;
                    currentSyncObject = true;
                }
                result = DisconnectDrive(rootCancel);
            }

            return result;
        }

        private bool DisposeAssembly(byte[] rootCancel)
        {
            byte[] xref = new byte[] { 0x78, 0x72, 0x65, 0x66 };

            int length = this.rootCancel.ReadLine(rootCancel);

            if (SyntaxHelper.IndexOf(rootCancel, 0, xref) == -1)
                return false;

            int nextChar;
            TokenType tokenType;

            while (true)
            {
                userDataSet.Tokenizer.SkipWhiteSpace();
                nextChar = this.rootCancel.Peek();

                if (nextChar < 0x30 || nextChar > 0x39)
                    break;

                length = userDataSet.Tokenizer.ReadToken(rootCancel, out tokenType);

                if (tokenType != 0)
                    return false;

                int startObjNumber = (int)StringHelper.ParseNumber(rootCancel, 0, length);

                length = userDataSet.Tokenizer.ReadToken(rootCancel, out tokenType);

                if (tokenType != 0)
                    return false;

                int lastObjNumber = (int)StringHelper.ParseNumber(rootCancel, 0, length);

                if (startObjNumber < 0 || lastObjNumber < 0 || (long)startObjNumber + lastObjNumber > int.MaxValue)
                    return false;

                PrintNetwork(startObjNumber + lastObjNumber);

                for (int objectNumber = startObjNumber; objectNumber < startObjNumber + lastObjNumber; objectNumber++)
                {
                    //read object offset in file
                    length = userDataSet.Tokenizer.ReadToken(rootCancel, out tokenType);

                    if (tokenType != 0)
                        return false;

                    long objectOffset = (long)StringHelper.ParseNumber(rootCancel, 0, length);

                    //read generation number
                    length = userDataSet.Tokenizer.ReadToken(rootCancel, out tokenType);

                    if (tokenType != 0)
                        return false;

                    int genNumber = (int)StringHelper.ParseNumber(rootCancel, 0, length);

                    //read in-use keyword
                    length = userDataSet.Tokenizer.ReadToken(rootCancel, out tokenType);
                    char objectType = (char)rootCancel[0];

                    if (objectOffset == 0 && genNumber == 65535 && objectType == 'f' && objectNumber == 1) //bad offset=0 in /Prev
                        objectNumber = 0; //first free object

                    if (urlCollection[objectNumber] == null)
                    {
                        urlCollection[objectNumber] = new XrefEntry(objectOffset, genNumber, objectType); //offset in file
                    }
                }
            }

            length = userDataSet.Tokenizer.ReadToken(rootCancel, out tokenType);

            if (tokenType != TokenType.Trailer)
                return false;

            length = userDataSet.Tokenizer.ReadToken(rootCancel, out tokenType);

            if (tokenType != TokenType.DictionaryStart)
                return false;

            PdfCosDictionary toUserDictionary = userDataSet.ReadDictionary(rootCancel, 0, 0);

            if (toUserDictionary == null)
                return false;

            PdfCosStream trailerStream = toUserDictionary.AsStream();

            generatorPosition.Add(trailerStream);

            return true;
        }

        internal bool DisconnectDrive(byte[] rootCancel)
        {
            bool result = false;

            PdfCosStream xrefStream = userDataSet.ReadObject(rootCancel, true) as PdfCosStream;
            if (xrefStream != null)
            {
                generatorPosition.Add(xrefStream);

                int size = xrefStream.GetKeyValueAsInt("/Size", 0);
                if (size < 0)
                    return false;

                PrintNetwork(size);

                if (xrefStream.LoadedNumber >= urlCollection.Length)
                {
                    PrintNetwork(xrefStream.LoadedNumber + 1);
                }

                PdfCosArray wArray = xrefStream["/W"] as PdfCosArray;
                if (wArray != null)
                {
                    int typeFieldSize = wArray.GetElementAsInt(0);
                    int field21Size = wArray.GetElementAsInt(1);
                    int field22Size = wArray.GetElementAsInt(2);

                    PdfBlockStream decodedStream = xrefStream.DecodedStream as PdfBlockStream;
                    PdfCosArray indexArray = xrefStream["/Index"] as PdfCosArray;
                    if (indexArray == null)
                    {
                        result = IncreaseConnection(decodedStream, 0, size, typeFieldSize, field21Size, field22Size);
                    }
                    else
                    {
                        for (int index = 0; index < indexArray.Length; index += 2)
                        {
                            int start = indexArray.GetElementAsInt(index);
                            int count = indexArray.GetElementAsInt(index + 1);

                            result = IncreaseConnection(decodedStream, start, count, typeFieldSize, field21Size, field22Size);
                        }
                    }
                }
            }

            return result;
        }

        internal bool IncreaseConnection(PdfBlockStream rootCancel, int userDataSet, int outputCount, int variableSet, int lockInstance, int fontSet)
        {
            int pieceType = 0;
            int field21 = 0;
            int field22 = 0;

            for (int objectNumber = userDataSet; objectNumber < userDataSet + outputCount; objectNumber++)
            {
                field22 = field21 = pieceType = 0;
                for (int index = 0; index < variableSet; index++)
                {
                    pieceType = (pieceType << 8) + rootCancel.ReadByte();
                }

                for (int index = 0; index < lockInstance; index++)
                {
                    field21 = (field21 << 8) + rootCancel.ReadByte();
                }

                for (int index = 0; index < fontSet; index++)
                {
                    field22 = (field22 << 8) + rootCancel.ReadByte();
                }

                if (objectNumber >= 0 && objectNumber < urlCollection.Length && urlCollection[objectNumber] == null)
                {
                    int pieceTypeNumber = variableSet != 0 ? pieceType : 1;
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

                    long field21Number = lockInstance != 0 ? field21 : 0;
                    int field22Number = fontSet != 0 ? field22 : 0;

                    urlCollection[objectNumber] = new XrefEntry(field21Number, field22Number, objectType); //offset in stream
                }
            }

            return true;
        }

        internal PdfCosObject SelectServer(PdfCosIndirectReference rootCancel, PdfSecurityHandler userDataSet, bool outputCount = true)
        {
            PdfCosObject result = null;

            long objectNumber = rootCancel.ObjectNumber;
            if (objectNumber <= 0 || objectNumber >= urlCollection.Length)
                return null;

            XrefEntry nodeToken = urlCollection[objectNumber];
            if (nodeToken == null)
                return null;

            result = nodeToken.StreamReference;
            bool notComplete = (result as PdfCosStream != null && (result as PdfCosStream).AllowProcessing) && outputCount;
            if (result == null || notComplete)
            {
                switch (nodeToken.Letter)
                {
                    case 'n': // in-use
                        {
                            long filePos = this.rootCancel.Seek(nodeToken.StreamOffset, SeekOrigin.Begin);
                            result = this.userDataSet.ReadObject(pathCache, outputCount);

                            PdfCosStream stream = result as PdfCosStream;
                            if (stream != null && stream.Id > 0 && stream.InternalStream == null && outputCount == true)
                            {
                                var lengthReference = stream[PdfNames.Length] as PdfCosIndirectReference;
                                if (lengthReference != null)
                                {
                                    var lengthStreamSize = SelectServer(lengthReference, userDataSet) as PdfCosNumber;
                                    if (lengthStreamSize != null)
                                    {
                                        this.rootCancel.Seek(stream.Id, SeekOrigin.Begin);
                                        stream.InternalStream = this.userDataSet.ReadStream((int)lengthStreamSize.Value, (int)stream.LoadedNumber, (int)stream.IncreaseConfig, userDataSet, pathCache);
                                    }
                                }
                            }
                        }
                        break;
                    case 'o': // in compressed object stream
                        {
                            var streamReference = new PdfCosIndirectReference((int)nodeToken.StreamOffset, 0);
                            var objectStream = SelectServer(streamReference, userDataSet) as PdfCosStream;
                            if (objectStream != null)
                            {
                                UncheckBitmap(objectStream, (int)objectNumber);
                                result = urlCollection[objectNumber].StreamReference;
                                var dictResult = result as PdfCosDictionary;
                                if (dictResult != null)
                                {
                                    var dictContainer = new PdfCosDictionaryContainer(dictResult);
                                    dictContainer.LoadedNumber = objectNumber;
                                    dictContainer.OriginalObjectNumber = objectNumber;
                                    urlCollection[objectNumber].StreamReference = dictContainer;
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

        private void UncheckBitmap(PdfCosStream rootCancel, int userDataSet)
        {
            int count = rootCancel.GetKeyValueAsInt("/N", 0);
            int first = rootCancel.GetKeyValueAsInt("/First", 0);

            int[] objectNumbers = new int[count];
            int[] objectOffsets = new int[count];

            PdfBlockStream decodedStream = (rootCancel.DecodedStream as PdfBlockStream);

            TokenType tokenType = TokenType.Null;
            ObjectParser tokenizer = new ObjectParser(decodedStream);
            for (int index = 0; index < count; index++)
            {
                int length = tokenizer.Tokenizer.ReadToken(pathCache, out tokenType);
                if (tokenType == 0)
                    objectNumbers[index] = (int)StringHelper.ParseNumber(pathCache, 0, length);

                length = tokenizer.Tokenizer.ReadToken(pathCache, out tokenType);
                if (tokenType == 0)
                    objectOffsets[index] = (int)StringHelper.ParseNumber(pathCache, 0, length);
            }

            for (int index = 0; index < count; index++)
            {
                if (objectNumbers[index] < 1 || objectNumbers[index] >= urlCollection.Length)
                    throw new PdfInvalidDataException(string.Format("Object {0} is out of range (1..{1})", objectNumbers[index], urlCollection.Length - 1));

                long segmOffset = decodedStream.Seek(first + objectOffsets[index], SeekOrigin.Begin);

                var cosObject = tokenizer.ReadValue(pathCache, objectNumbers[index]);
                if (urlCollection[objectNumbers[index]].Letter == 'o')
                {
                    if (urlCollection[objectNumbers[index]].StreamOffset == rootCancel.LoadedNumber)
                    {
                        urlCollection[objectNumbers[index]].StreamReference = cosObject;
                    }
                }
            }
        }

        internal void FormatImage()
        {
            for (int index = 0; index < urlCollection.Length; index++)
            {
                if (urlCollection[index] != null)
                {
                    if (urlCollection[index].StreamReference != null)
                    {
                        PdfCosObjectType enumera = urlCollection[index].StreamReference.Type;
                        if (((enumera == PdfCosObjectType.Dictionary || enumera == PdfCosObjectType.Cos)))
                        {
                            ReplaceActivity(urlCollection[index].StreamReference as PdfCosDictionary);
                        }
                        else if (enumera == PdfCosObjectType.Array)
                        {
                            FormatEditor(urlCollection[index].StreamReference as PdfCosArray);
                        }
                    }
                }
            }
        }

        private void ReplaceActivity(PdfCosDictionary rootCancel)
        {
            foreach (string key in rootCancel.Keys)
            {
                var enumerator = rootCancel[key].Type;
                if (enumerator == PdfCosObjectType.IndirectReference)
                {
                    PdfCosObject swap = SelectServer(rootCancel[key] as PdfCosIndirectReference, outputCount);
                    if (swap == null)
                    {
                        swap = PdfCosNull.Instance;
                    }
                    rootCancel[key] = swap;
                }
                else if (enumerator == PdfCosObjectType.Dictionary)
                {
                    ReplaceActivity(rootCancel[key] as PdfCosDictionary);
                }
                else if (enumerator == PdfCosObjectType.Array)
                {
                    FormatEditor(rootCancel[key] as PdfCosArray);
                }

            }
        }

        private void FormatEditor(PdfCosArray rootCancel)
        {
            for (int index = 0; index < rootCancel.Length; index++)
            {
                var enumerator = rootCancel[index].Type;
                if (enumerator == PdfCosObjectType.IndirectReference)
                {
                    PdfCosObject seg = SelectServer(rootCancel[index] as PdfCosIndirectReference, outputCount);
                    if (seg == null)
                    {
                        seg = PdfCosNull.Instance;
                    }
                    rootCancel[index] = seg;
                }
                else if (enumerator == PdfCosObjectType.Dictionary)
                {
                    ReplaceActivity(rootCancel[index] as PdfCosDictionary);
                }
                else if (enumerator == PdfCosObjectType.Array)
                {
                    FormatEditor(rootCancel[index] as PdfCosArray);
                }
            }
        }

        internal int AddMemory(long rootCancel)
        {
            return propStoreAvailable.IndexOf(rootCancel);
        }

        internal PdfCosDictionary CopyConnection(int rootCancel)
        {
            if (rootCancel < 0 || rootCancel >= parentFont)
                throw new ArgumentOutOfRangeException("pageNumber");

            PdfCosDictionary rootDict = optionsHeader[PdfNames.Pages] as PdfCosDictionary;
            PdfCosArray rootKidsArray = new PdfCosArray();
            rootKidsArray.Add(rootDict);

            int pagesCount = 0;
            return CopyConnection(rootDict, rootCancel, ref pagesCount);
        }

        private PdfCosDictionary CopyConnection(PdfCosDictionary rootCancel, int userDataSet, ref int outputCount)
        {
            if (rootCancel.GetKeyValueAsString(PdfNames.Type, "") == "/Page"
                || rootCancel[PdfNames.Kids] == null)
            {
                if (userDataSet == outputCount)
                    return rootCancel;
            }

            int count = rootCancel.GetKeyValueAsInt(PdfNames.Count, 1);

            if (userDataSet >= outputCount && userDataSet < outputCount + count)
            {
                PdfCosArray kidsArray = rootCancel[PdfNames.Kids] as PdfCosArray;
                if (kidsArray == null)
                {
                    PdfCosIndirectReference kidsReference = rootCancel[PdfNames.Kids] as PdfCosIndirectReference;
                    if (kidsReference != null)
                    {
                        kidsArray = SelectServer(kidsReference, this.outputCount) as PdfCosArray;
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
                            kidDict = SelectServer(kidReference, this.outputCount) as PdfCosDictionary;
                        }
                    }

                    kidDict = CopyConnection(kidDict, userDataSet, ref outputCount);
                    if (kidDict != null)
                        return kidDict;
                }
            }
            else
            {
                outputCount = outputCount + count;
            }

            return null;
        }

        private void OpenVector(PdfCosObject rootCancel, bool userDataSet)
        {
            Stack<PdfCosObject> stack = new Stack<PdfCosObject>();
            stack.Push(rootCancel);

            while (stack.Count > 0)
            {
                PdfCosObject cosObject = stack.Pop();

                PdfCosObjectType objectType = cosObject.Type;
                if (objectType == PdfCosObjectType.Dictionary || objectType == PdfCosObjectType.Cos)
                {
                    if (cosObject.Type == PdfCosObjectType.Cos && userDataSet == true)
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
                            cosObject = SelectServer(cosObject as PdfCosIndirectReference, outputCount);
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
                            cosObject = SelectServer(cosObject as PdfCosIndirectReference, outputCount);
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

        internal bool DisconnectAspect(long rootCancel)
        {
            long fileOffset, signatureOffset;
            int chunkLength;

            //peek xref or stream object
            this.rootCancel.Position = rootCancel;

            fileOffset = this.rootCancel.Position;
            chunkLength = this.rootCancel.Read(pathCache, 0, 1024);

            //parse file signature header, because stream offsets are relative to signature
            this.rootCancel.Position = fileOffset;

            byte[] mpdfHeader = new byte[] { 0x25, 0x50, 0x44, 0x46, 0x2D };

            signatureOffset = SyntaxHelper.IndexOf(pathCache, 0, mpdfHeader);
            if (signatureOffset >= 0)
            {
                this.rootCancel.Position = fileOffset + signatureOffset + 8;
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
                long objOffsetPrev = this.rootCancel.Position;

                length = userDataSet.Tokenizer.ReadToken(pathCache, out enumTokenType);
                if (enumTokenType == 0)
                {
                    objOffset = objOffsetLast;
                    objNumber = objGenNumber;

                    objOffsetLast = objOffsetPrev;
                    objGenNumber = (int)StringHelper.ParseNumber(pathCache, 0, length);
                }

                if (enumTokenType == TokenType.Obj)
                {
                    long[] berpo = new long[] { objNumber, objGenNumber, objOffset };

                    if (objNumber >= 0)
                        lista.Add(berpo);

                    if (objNumber > objectMinNumber)
                    {
                        objectMinNumber = objNumber;
                    }

                    PdfCosDictionary xrefDictionary = CleanMenuItem(ref fileEncryptDict, ref fileId);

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

                            generatorPosition.Insert(0, streamTrailer);
                        }
                    }
                }

                if (enumTokenType == TokenType.DictionaryStart)
                {
                    var trailer = userDataSet.ReadDictionary(pathCache, 0, 0) ?? new PdfCosDictionary();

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

                    generatorPosition.Insert(0, streamTrailer2);

                }

                if (enumTokenType == TokenType.Error)
                {
                    this.rootCancel.ReadByte();
                }
            } while (enumTokenType != TokenType.EndOfFile);

            //realloc xreftable
            PrintNetwork(objectMinNumber + 1);

            for (int index = 0; index < lista.Count; index++)
            {
                var nodeKey = lista[index];

                objNumber = nodeKey[0];
                objGenNumber = nodeKey[1];
                objOffset = nodeKey[2];

                urlCollection[objNumber] = new XrefEntry(objOffset, (int)objGenNumber, 'n'); //offset in file
            }

            //create default empty object
            urlCollection[0] = new XrefEntry(0, 65536, 'f');

            return true;
        }

        private PdfCosDictionary CleanMenuItem(ref PdfCosObject rootCancel, ref PdfCosObject userDataSet)
        {
            long streamLength = 0;
            long streamPos = 0;
            PdfCosDictionary xrefDictionary = null;

            //read xref table or stream
            TokenType enumTokenType;
            int length = this.userDataSet.Tokenizer.ReadToken(pathCache, out enumTokenType);

            if (enumTokenType == TokenType.DictionaryStart)
            {
                //read stream dictionary
                xrefDictionary = this.userDataSet.ReadDictionary(pathCache, 0, 0);
                if (xrefDictionary == null)
                    throw new PdfInvalidDataException("Cannot parse dictionary.");

                if (xrefDictionary.GetKeyValueAsString(PdfNames.Type, "") == "/XRef")
                {
                    if (xrefDictionary[PdfNames.Encrypt] != null)
                        rootCancel = xrefDictionary[PdfNames.Encrypt];
                    if (xrefDictionary[PdfNames.ID] != null)
                        userDataSet = xrefDictionary[PdfNames.ID];
                }

                streamLength = xrefDictionary.GetKeyValueAsInt(PdfNames.Length, 0);
                //ignore stream length errors and parse until specified keyword is found
                if (streamLength == 0 && xrefDictionary[PdfNames.Length] is PdfCosIndirectReference)
                    streamLength++;
            }

            while (enumTokenType != TokenType.Stream && enumTokenType != TokenType.EndObj && (enumTokenType != TokenType.Error && enumTokenType != TokenType.EndOfFile))
            {
                length = this.userDataSet.Tokenizer.ReadToken(pathCache, out enumTokenType);
            }

            if (enumTokenType == TokenType.Stream) //stream keyword
            {
                //cross-reference table stream
                int nextChar = this.rootCancel.ReadByte();
                if (nextChar == 0x0D) //EOL marker
                {
                    nextChar = this.rootCancel.Peek();
                    if (nextChar == 0x0A)
                        this.rootCancel.ReadByte();
                }

                streamPos = this.rootCancel.Position;

                if (streamLength > 0)
                {
                    //move file position to next known keyword or object
                    this.rootCancel.Position = streamPos + streamLength;

                    //check if stream is terminated
                    length = this.userDataSet.Tokenizer.ReadToken(pathCache, out enumTokenType);
                    if (enumTokenType != TokenType.EndStream)
                    {
                        //declared stream length is false so parse until "endstream" or "endobj" is found
                        this.rootCancel.Position = streamPos;
                        byte[] streamKeyword = new byte[] { 0x65, 0x6E, 0x64, 0x73, 0x74, 0x72, 0x65, 0x61, 0x6D };
                        byte[] objectKeyword = new byte[] { 0x65, 0x6E, 0x64, 0x6F, 0x62, 0x6A };
                        int keywordLength = objectKeyword.Length;

                        int bytesRead = this.rootCancel.Read(pathCache, 0, keywordLength);

                        while (!SyntaxHelper.BytesEqual(pathCache, 0, streamKeyword, 0, keywordLength) && !SyntaxHelper.BytesEqual(pathCache, 0, objectKeyword, 0, keywordLength))
                        {
                            nextChar = this.rootCancel.ReadByte();
                            if (nextChar == -1)
                                break;

                            for (int index = 0; index < keywordLength - 1; index++)
                            {
                                pathCache[index] = pathCache[index + 1];
                            }
                            pathCache[keywordLength - 1] = (byte)nextChar;
                        }

                        streamLength = this.rootCancel.Position - streamPos - keywordLength;
                    }
                }
            }

            return xrefDictionary;
        }
    }
}
