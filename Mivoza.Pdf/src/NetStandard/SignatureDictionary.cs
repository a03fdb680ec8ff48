/*
 * Writes a digital signature's dictionary during a save with fixed placeholders for Contents and
 * ByteRange, and records where they land in the output stream; it also walks the document's object
 * graph from the catalog to gather indirect objects. The constructor deep-copies a source
 * dictionary and Save hands over to WriteNoCheck. ContentsStart, ContentsEnd and ByteRangePosition
 * hold real stream positions only after WriteNoCheck has run. CatalogDictionary offers two
 * stack-based walks: one consults the save context through ProcessObject and returns objects in
 * the order they were first processed, and the other ignores the context and tracks visited
 * objects in a dictionary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.NetStandard
{
    internal class SignatureDictionary : PdfCosDictionaryContainer
    {
        private Mivoza.Pdf.DigitalSignatures.PdfBaseDigitalSignature signature;
        /// <summary>
        /// Stream positions filled in by WriteNoCheck. They stay zero until it runs and are
        /// replaced on each later write.
        /// </summary>
        private long contentsStart;
        private long contentsEnd;
        private long byteRangePosition;

        internal SignatureDictionary (PdfCosDictionary dictionary, Mivoza.Pdf.DigitalSignatures.PdfBaseDigitalSignature signature)
        {
            this.signature = signature;
            foreach (string key in dictionary.Keys)
            {
                // Copies each value with DeepCopy, so the signature dictionary keeps its own
                // values.
                this[key] = dictionary[key].DeepCopy();
            }

            // When the source Contents is a PdfCosString, its BinaryValue is turned into hex text
            // with StringHelper.ToHexString and stored as a PdfCosRawString in place of the deep
            // copy. Any other Contents value keeps its copy.
            if (dictionary[PdfNames.Contents] is PdfCosString pdfCosString)
            {
                string binaryValue = StringHelper.ToHexString(pdfCosString.BinaryValue);
                this[PdfNames.Contents] = new PdfCosRawString(binaryValue);
            }
        }

        internal long ContentsStart => contentsStart;

        internal long ContentsEnd => contentsEnd;

        internal long ByteRangePosition => byteRangePosition;

        /// <summary>
        /// Every save of this object goes through WriteNoCheck, so the placeholders and recorded
        /// positions are refreshed each time.
        /// </summary>
        internal override void Save(SaveContext saveContext, long objectNumber)
        {
            WriteNoCheck(saveContext, objectNumber);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void WriteNoCheck (object saveContextObj, long objectNumber)
        {
            // len is the byte length reserved for the signature; Contents becomes that many zero
            // bytes so the real value can be written over it later.
            int len = signature.GetReservedContentsLength();
            // saveContextObj must be a SaveContext; any other object makes saveContext null, and
            // the write that follows throws.
            SaveContext saveContext = saveContextObj as SaveContext;

            // Write object to PDF.
            String hexZeroes = StringHelper.ToHexString(new byte[len]);
            // Replacing Contents here discards whatever value the constructor stored, so the
            // written Contents depends only on len.
            this[PdfNames.Contents] = new PdfCosRawString(hexZeroes);
            // Reserves fixed space for ByteRange, to be overwritten in place after the offsets are
            // known.
            this[PdfNames.ByteRange] = new PdfCosRawString("[                                ]");

            // Writes without the checks in the base Save, so the signature dictionary is written
            // on every save.
            saveContext.XrefOffsets[this.AssignedNumber] = saveContext.OutputStream.Position;
            // The offset stored just before this is taken ahead of the header, so the xref entry
            // for AssignedNumber points at the "0 obj" line. XrefOffsets must already have a slot
            // at AssignedNumber, or that store throws.
            TokenWriter.WriteIntegers(saveContext.OutputStream, this.AssignedNumber);
            TokenWriter.WriteText(saveContext.OutputStream, "0 obj\n");
            TokenWriter.WriteText(saveContext.OutputStream, "<<\n");

            // Keys and values are written on the same line, separated by one space.
            foreach (KeyValuePair<PdfCosName, PdfCosObject> keyValuePair in Items)
            {
                // A value that is itself a PdfCosDictionaryContainer is written as an indirect
                // reference, its AssignedNumber followed by "0 R", not inline.
                if (keyValuePair.Value is PdfCosDictionaryContainer pdfCosContainer)
                {
                    TokenWriter.WriteText(saveContext.OutputStream, keyValuePair.Key.Value + " ");
                    TokenWriter.WriteIntegers(saveContext.OutputStream, pdfCosContainer.AssignedNumber);
                    TokenWriter.WriteText(saveContext.OutputStream, "0 R\n");
                    continue;
                }

                TokenWriter.WriteText(saveContext.OutputStream, keyValuePair.Key.Value + " ");

                if( keyValuePair.Key.Equals( PdfNames.ByteRange ) )
                {
                    // The position is taken after the key and its space, so it is the start of the
                    // value placeholder.
                    this.byteRangePosition = saveContext.OutputStream.Position;
                }
                if( keyValuePair.Key.Equals( PdfNames.Contents ) )
                {
                    // contentsStart and contentsEnd enclose exactly the written Contents value.
                    this.contentsStart = saveContext.OutputStream.Position;
                }

                // Each inline value writes itself through its own Save and receives the
                // objectNumber this method was given.
                keyValuePair.Value.Save(saveContext, objectNumber);

                // contentsEnd is read after the value's Save returns, so ContentsEnd minus
                // ContentsStart is the written length of the Contents value. For example, a value
                // starting at 2000 that writes 514 bytes gives a ContentsEnd of 2514.
                if( keyValuePair.Key.Equals( PdfNames.Contents ) )
                {
                    this.contentsEnd = saveContext.OutputStream.Position;
                }
            }

            // Closes the dictionary and the object. The endobj line ends with CR LF, while the
            // earlier lines end with LF alone.
            TokenWriter.WriteText(saveContext.OutputStream, ">>");
            TokenWriter.WriteText(saveContext.OutputStream, "\nendobj\r\n");
        }
    }

    internal class CatalogDictionary : PdfCosDictionaryContainer
    {
        internal CatalogDictionary() : base () { }

        internal CatalogDictionary(PdfCosDictionary dictionary) : base(dictionary) { }

        /// <summary>
        /// Collects every indirect object reachable from this one that is first processed in this
        /// context, using a stack instead of recursion.
        /// </summary>
        internal LinkedList<IIndirectObject> CollectIndirectObjects (SaveContext saveContext)
        {
            // The walk is depth-first. Because the stack is last-in first-out, values pushed last
            // are visited first, so the order of cosList follows the walk, not the order in which
            // keys appear in a dictionary.
            Stack<PdfCosObject> cosStack = new Stack<PdfCosObject>();
            cosStack.Push(this);
            LinkedList<IIndirectObject> cosList = new LinkedList<IIndirectObject>();

            while (cosStack.Count > 0)
            {
                // Pop the next item from the stack.
                PdfCosObject cosObject = cosStack.Pop();
                // Skips containers that were already processed in this context, which also stops
                // cycles.
                if (cosObject.Type == PdfCosObjectType.Cos && (cosObject as PdfCosDictionaryContainer).IsProcessedInContext(saveContext.SaveId))
                {
                    continue;
                }

                // Values of any other type, such as numbers or names, are leaves and are never
                // pushed.
                switch (cosObject.Type)
                {
                    // An IndirectCosObject is added when its ProcessObject returns true, but
                    // nothing inside it is pushed, so the walk stops there.
                    case PdfCosObjectType.CosContainer:

                        IndirectCosObject pdfCosContainer = cosObject as IndirectCosObject;
                        if (pdfCosContainer.ProcessObject(saveContext))
                        {
                            cosList.AddLast(pdfCosContainer);
                        }

                        break;

                    case PdfCosObjectType.Cos:

                        PdfCosDictionaryContainer dictionaryContainer = cosObject as PdfCosDictionaryContainer;
                        // Only a container whose ProcessObject returns true is added and has its
                        // values pushed. When it returns false, the container adds nothing and is
                        // not descended into.
                        if (dictionaryContainer.ProcessObject(saveContext))
                        {
                            _ = cosList.AddLast(dictionaryContainer);
                            foreach (KeyValuePair<PdfCosName, PdfCosObject> keyValuePair in dictionaryContainer.Items)
                            {
                                cosObject = keyValuePair.Value;
                                PdfCosObjectType cosObjectType = cosObject.Type;
                                if (cosObjectType == PdfCosObjectType.Array || cosObjectType == PdfCosObjectType.CosContainer || cosObjectType == PdfCosObjectType.Cos || cosObjectType == PdfCosObjectType.Dictionary)
                                {
                                    cosStack.Push(cosObject);
                                }
                            }
                        }
                        break;

                    // Plain dictionaries and arrays are never added to cosList. Only their values
                    // are walked, and they are pushed and walked again each time they are reached.
                    case PdfCosObjectType.Dictionary:

                        foreach (KeyValuePair<PdfCosName, PdfCosObject> keyValuePair in (cosObject as PdfCosDictionary).Items)
                        {
                            cosObject = keyValuePair.Value;
                            PdfCosObjectType cosObjectType = cosObject.Type;
                            if (cosObjectType == PdfCosObjectType.Array || cosObjectType == PdfCosObjectType.CosContainer || cosObjectType == PdfCosObjectType.Cos || cosObjectType == PdfCosObjectType.Dictionary)
                            {
                                cosStack.Push(cosObject);
                            }
                        }

                        break;

                    case PdfCosObjectType.Array:

                        PdfCosArray pdfCosArray = cosObject as PdfCosArray;
                        for (int i = 0; i < pdfCosArray.Length; i++)
                        {
                            cosObject = pdfCosArray[i];
                            PdfCosObjectType cosObjectType = cosObject.Type;
                            if (cosObjectType == PdfCosObjectType.Array || cosObjectType == PdfCosObjectType.CosContainer || cosObjectType == PdfCosObjectType.Cos || cosObjectType == PdfCosObjectType.Dictionary)
                            {
                                cosStack.Push(cosObject);
                            }
                        }

                        break;
                }
            }

            return cosList;
        }

        /// <summary>
        /// Collects every reachable indirect object, ignoring the save context; the dictionary keys
        /// remove duplicates and stop cycles.
        /// </summary>
        internal Dictionary<IIndirectObject, bool> CollectIndirectObjects ()
        {
            // Performs the same walk without a save context. The result holds every CosContainer
            // and Cos object reached, each as a key, and no plain dictionaries or arrays.
            Stack<PdfCosObject> cosStack = new Stack<PdfCosObject>();
            cosStack.Push(this);
            Dictionary<IIndirectObject, bool> cosDictionary = new Dictionary<IIndirectObject, bool>();

            while (cosStack.Count > 0)
            {
                // Pop the next item from the stack.
                PdfCosObject cosObject = cosStack.Pop();

                switch (cosObject.Type)
                {
                    case PdfCosObjectType.CosContainer:

                        IndirectCosObject pdfCosContainer = cosObject as IndirectCosObject;
                        // A CosContainer that is reached again is ignored, and, as in the first
                        // walk, nothing inside it is pushed.
                        if (!cosDictionary.ContainsKey(pdfCosContainer))
                        {
                            cosDictionary[pdfCosContainer] = true;
                        }

                        break;

                    case PdfCosObjectType.Cos:

                        PdfCosDictionaryContainer dictionaryContainer = cosObject as PdfCosDictionaryContainer;
                        if (!cosDictionary.ContainsKey(dictionaryContainer))
                        {
                            cosDictionary[dictionaryContainer] = true;

                            string[] containerKeys = dictionaryContainer.Keys;
                            for (int i = 0; i < containerKeys.Length; i++)
                            {
                                cosObject = dictionaryContainer[containerKeys[i]];
                                PdfCosObjectType cosObjectType = cosObject.Type;
                                // Arrays, plain dictionaries and CosContainers are always pushed,
                                // and only Cos values are filtered against the collected set here.
                                // A Cos pushed twice before it was collected is caught by the
                                // ContainsKey check after it is popped.
                                if (cosObjectType == PdfCosObjectType.Array || cosObjectType == PdfCosObjectType.CosContainer || cosObjectType == PdfCosObjectType.Dictionary)
                                {
                                    cosStack.Push(cosObject);
                                    continue;
                                }

                                // An already collected container is not pushed again, which keeps
                                // cycles from looping.
                                if (cosObjectType == PdfCosObjectType.Cos && !cosDictionary.ContainsKey(cosObject as PdfCosDictionaryContainer))
                                {
                                    cosStack.Push(cosObject);
                                }
                            }
                        }
                        break;

                    case PdfCosObjectType.Dictionary:

                        PdfCosDictionary pdfCosDictionary = cosObject as PdfCosDictionary;

                        // Plain dictionaries follow the same rule as containers: Keys is read
                        // once, and each value is looked up by its key.
                        string[] ck = pdfCosDictionary.Keys;
                        for (int i = 0; i < ck.Length; i++)
                        {
                            cosObject = pdfCosDictionary[ck[i]];
                            PdfCosObjectType cosObjectType = cosObject.Type;
                            if (cosObjectType == PdfCosObjectType.Array || cosObjectType == PdfCosObjectType.CosContainer || cosObjectType == PdfCosObjectType.Dictionary)
                            {
                                cosStack.Push(cosObject);
                                continue;
                            }

                            if (cosObjectType == PdfCosObjectType.Cos && !cosDictionary.ContainsKey(cosObject as PdfCosDictionaryContainer))
                            {
                                cosStack.Push(cosObject);
                            }
                        }

                        break;

                    case PdfCosObjectType.Array:

                        PdfCosArray pdfCosArray = cosObject as PdfCosArray;
                        for (int i = 0; i < pdfCosArray.Length; i++)
                        {
                            cosObject = pdfCosArray[i];
                            PdfCosObjectType cosObjectType = cosObject.Type;
                            if (cosObjectType == PdfCosObjectType.Array || cosObjectType == PdfCosObjectType.CosContainer || cosObjectType == PdfCosObjectType.Dictionary)
                            {
                                cosStack.Push(cosObject);
                                continue;
                            }


                            // Array items follow the same rule, visited by index up to Length.
                            if (cosObjectType == PdfCosObjectType.Cos)
                            {
                                if (!cosDictionary.ContainsKey(cosObject as PdfCosDictionaryContainer))
                                {
                                    cosStack.Push(cosObject);
                                }
                            }
                        }
                        break;
                }
            }

            // The values carry nothing beyond membership, and every one stored is true.
            return cosDictionary;
        }
    }
}
