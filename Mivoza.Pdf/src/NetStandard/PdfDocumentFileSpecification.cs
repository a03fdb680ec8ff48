/*
 * Models a PDF file specification and its embedded file as three wrappers over COS objects.
 * PdfFileSpecification holds the file specification dictionary and, when /EF is a dictionary, a
 * PdfEmbeddedFilesDictionary. That wrapper in turn holds the /F stream as a PdfEmbeddedFileStream.
 * Constructors that take existing objects build a child wrapper only if the entry has the expected
 * COS type. Setters that attach a wrapper also store its COS object in the parent, so edits made
 * through the wrappers land in the dictionaries that get written.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.NetStandard
{
    /// <summary>
    /// Wraps the /EF dictionary; its /F entry is the embedded file stream.
    /// </summary>
    class PdfEmbeddedFilesDictionary
    {
        PdfCosDictionary dictionary;
        /// <summary>
        /// Stays null when /F holds anything other than a stream, until a value is assigned through
        /// Stream.
        /// </summary>
        PdfEmbeddedFileStream stream;

        internal PdfEmbeddedFilesDictionary()
        {
            this.dictionary = new PdfCosDictionary();
        }

        internal PdfEmbeddedFilesDictionary(PdfCosDictionary dictionary)
        {
            this.dictionary = dictionary;

            // A /F that is not a stream leaves stream null, and the dictionary is kept unchanged.
            PdfCosStream fileStream = dictionary[PdfNames.F] as PdfCosStream;
            if (fileStream != null)
            {
                this.stream = new PdfEmbeddedFileStream(fileStream);
            }
        }

        internal PdfCosDictionary Dictionary
        {
            get
            {
                return this.dictionary;
            }
        }

        internal PdfEmbeddedFileStream Stream
        {
            get
            {
                return this.stream;
            }
            // Assigning null also clears /F so the wrapper and the dictionary never disagree.
            set
            {
                this.stream = value;
                if (this.stream != null)
                    this.dictionary[PdfNames.F] = this.stream.FileStream;
                else
                    this.dictionary[PdfNames.F] = null;
            }
        }
    }

    class PdfEmbeddedFileStream
    {
        PdfCosStream stream;

        internal PdfEmbeddedFileStream()
        {
            // A new stream has no /Params until one of the date setters creates it.
            this.stream = new PdfCosStream();
        }

        internal PdfEmbeddedFileStream(PdfCosStream stream)
        {
            this.stream = stream;
        }

        internal PdfCosStream FileStream
        {
            get
            {
                return this.stream;
            }
        }

        /// <summary>
        /// Creates /Params on first use, then writes the date as a PDF string.
        /// </summary>
        internal DateTime CreationDate
        {
            set
            {
                PdfCosDictionary paramsDictionary = this.stream[PdfNames.Params] as PdfCosDictionary;

                if (paramsDictionary == null)
                {
                    paramsDictionary = new PdfCosDictionary();
                    // The new /Params is attached to the stream before the entry is written, so a
                    // later date setter finds it and reuses it instead of replacing it.
                    this.stream[PdfNames.Params] = paramsDictionary;
                }

                paramsDictionary[PdfNames.CreationDate] = new PdfCosString(StringHelper.FormatPdfDate(value));
            }
        }

        /// <summary>
        /// Mirrors CreationDate but writes /ModDate; both setters share one /Params dictionary, and
        /// whichever runs first creates it.
        /// </summary>
        public DateTime ModifyDate
        {
            set
            {
                PdfCosDictionary paramsDictionary = this.stream[PdfNames.Params] as PdfCosDictionary;

                if (paramsDictionary == null)
                {
                    paramsDictionary = new PdfCosDictionary();
                    this.stream[PdfNames.Params] = paramsDictionary;
                }

                paramsDictionary[PdfNames.ModDate] = new PdfCosString(StringHelper.FormatPdfDate(value));
            }
        }
    }

    /// <summary>
    /// File specification dictionary with its optional /EF part kept in sync through
    /// EmbededFileStream.
    /// </summary>
    class PdfFileSpecification
    {
        PdfCosDictionary filespecificationDictionary;
        /// <summary>
        /// Null when /EF is absent or not a dictionary; the getter below never creates one.
        /// </summary>
        PdfEmbeddedFilesDictionary embededFileStream;

        /// <summary>
        /// Chains to the dictionary constructor with a new empty container, which finds no /EF,
        /// then sets /Type to /Filespec.
        /// </summary>
        internal PdfFileSpecification()
            : this(new PdfCosDictionaryContainer()) 
        {
            this.filespecificationDictionary[PdfNames.Type] = PdfNames.Filespec;
        }

        internal PdfFileSpecification(PdfCosDictionary filespecificationDictionary)
        {
            this.filespecificationDictionary = filespecificationDictionary;
            PdfCosDictionary efDictionary = filespecificationDictionary[PdfNames.EF] as PdfCosDictionary;
            if (efDictionary != null)
            {
                this.embededFileStream = new PdfEmbeddedFilesDictionary(efDictionary);
            }
        }

        /// <summary>
        /// The same dictionary object is returned each time, so entries written through this class
        /// show up wherever that object is referenced.
        /// </summary>
        internal PdfCosDictionary FilespecificationDictionary
        {
            get
            {
                return this.filespecificationDictionary;
            }
        }

        internal string FileName
        {
            get
            {
                // The unicode name /UF is preferred; /F is the fallback, and an empty string is
                // returned when neither is set.
                string result = this.filespecificationDictionary.GetKeyValueAsString("/UF", null);

                if (result == null)
                    result = this.filespecificationDictionary.GetKeyValueAsString("/F", "");

                return result; 
            }
            set
            {
                // Empty names are rejected; both /F and /UF get the same value so either lookup
                // finds it.
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException("FileName");

                // Both entries are overwritten, so a /UF that differed from /F before is lost.
                this.filespecificationDictionary[PdfNames.F] = new PdfCosString(value);
                this.filespecificationDictionary[PdfNames.UF] = new PdfCosString(value);
            }
        }

        internal PdfEmbeddedFilesDictionary EmbededFileStream
        {
            get
            {
                return this.embededFileStream;
            }
            set
            {
                // Works like the Stream setter one level down: a wrapper's dictionary is stored
                // under /EF even when it has no stream yet, and null clears /EF.
                this.embededFileStream = value;
                if (this.embededFileStream != null)
                    this.filespecificationDictionary[PdfNames.EF] = this.embededFileStream.Dictionary;
                else
                    this.filespecificationDictionary[PdfNames.EF] = null;
            }
        }
    }
}
