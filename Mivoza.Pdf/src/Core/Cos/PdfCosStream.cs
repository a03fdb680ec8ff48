/*
 * Pairs a stream dictionary with its raw data, held in a PdfStream. Callers set the data through
 * Stream or InternalStream. DecodedStream clones the data, turns /Filter and /DecodeParms into
 * parallel arrays and runs StreamFilters.Decode on them. Save decides whether the object needs
 * writing, and WriteNoCheck encrypts the data, refreshes /Length, records the xref offset and
 * writes the object.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.NetStandard;
using System.ComponentModel;
using System.IO;

namespace Mivoza.Pdf.Core.Cos
{
	/// <summary>
	/// Represents a PDF stream object.
	/// </summary>
	public class PdfCosStream : PdfCosDictionaryContainer
	{
		#region Private fields

		private bool _handled;
        private bool _isDisposed;

        private bool _isChanged;
        private long _value;

        private PdfStream _rawStream;

		#endregion

		#region Public constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PdfCosStream"/> class.
		/// </summary>
		public PdfCosStream()
		{
			
		}

        internal PdfCosStream(Dictionary<PdfCosName, PdfCosObject> dictionary)
            : base(dictionary)
		{
		}

		#endregion

		#region Internal properties

        internal bool AllowProcessing
		{
			get
			{
				return _handled;
			}

			set
			{
				_handled = value;
			}
		}
        internal bool Buffered
        {
            set 
            {
                _isDisposed = value;
            }
        }

        internal long Id
        {
            get
            {
                return _value;
            }

            set
            {
                _value = value;
            }
        }
		#endregion

		#region Public properties

		/// <summary>
		/// Gets or sets the parser stream.
		/// </summary>
		/// <value>The parser stream.</value>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public PdfStream InternalStream
        {
            get
            {
                return _rawStream;
            }
            set
            {
                _rawStream = value;
            }
        }

		/// <summary>
		/// Gets the cloned decoded stream.
		/// </summary>
		/// <value>The cloned decoded stream.</value>
		public PdfStream DecodedStream
		{
			get
			{
                if (_rawStream == null)
				{
					return null;
				}

                // Decoding reads a clone, so the stored stream is left alone except for the
                // position copy-back when _isChanged is set.
                PdfStream stream = _rawStream.Clone();

				// Without _isChanged, decoding starts from the first byte; with it, the clone
				// later takes over the raw stream's current position.
				if (!_isChanged)
				{
					stream.Position = 0;
				}

				// /Filter may be a single name or an array; both become an array, and a missing
				// filter gives an empty array, which means no decoding step.
				PdfCosArray filter = this[PdfNames.Filter] as PdfCosArray;
				if (filter == null)
				{
					filter = new PdfCosArray();
                    PdfCosName filterName = this[PdfNames.Filter] as PdfCosName;
					if (filterName != null)
					{
						filter.Add(filterName);
					}
				}

				PdfCosArray decodeParms = this[PdfNames.DecodeParms] as PdfCosArray;
				if (decodeParms == null)
				{
                    PdfCosDictionary decodeParmsDictionary = this[PdfNames.DecodeParms] as PdfCosDictionary;
					if (decodeParmsDictionary != null)
					{
						decodeParms = new PdfCosArray();
						decodeParms.Add(decodeParmsDictionary);
					}
				}
				else
				{
					// The array is copied so that the padding added below never changes the
					// stream's stored /DecodeParms; the copy keeps the same entries.
					PdfCosArray decodeParmsCopy = new PdfCosArray();
					for (int i = 0; i < decodeParms.Length; i++)
					{
                        decodeParmsCopy.Add(decodeParms[i]);
					}
					decodeParms = decodeParmsCopy;
				}

				if (decodeParms == null)
				{
					decodeParms = new PdfCosArray();
				}

				// Appending one null per filter ensures every filter index has a slot. For
				// example, two filters and no parameters give [null, null].
				for (int i = 0; i < filter.Length; i++)
				{
                    decodeParms.Add(PdfCosNull.Instance);
				}

				for (int i = 0; i < filter.Length; i++)
				{
                    string filterName = (filter[i] as PdfCosName).Value;
					if (filterName == "/DCTDecode" || filterName == "/DCT")
					{
						// DCT filters receive the stream dictionary itself in place of a parameter
						// entry.
						decodeParms[i] = this;
					}

					if (filterName == "/CCITTFaxDecode" || filterName == "/CCF")
					{
                        // For CCITT filters, /Height from the stream dictionary is copied into
                        // that filter's parameter dictionary when one exists.
                        PdfCosDictionary temp = decodeParms[i] as PdfCosDictionary;

						if (temp != null)
						{
							temp[PdfNames.Height] = this[PdfNames.Height];
						}
					}
				}

                if (_isChanged)
				{
                    stream.Position = _rawStream.Position;
				}

				PdfBlockStream decodedStream = new PdfBlockStream();
				int sourceByteCount = 0;
				int destinationByteCount = 0;
				// The byte counters and the _isChanged flag are passed by the caller's choice and
				// are not read afterwards.
				StreamFilters.Decode(stream, filter, decodeParms, true, _isChanged, ref decodedStream, ref sourceByteCount, ref destinationByteCount);

                if (_isChanged)
				{
                    // Copies back how far decoding read, so the next decode with _isChanged set
                    // continues from there.
                    _rawStream.Position = stream.Position;
				}

				return decodedStream;
			}
		}

		/// <summary>
		/// Sets the stream data.
		/// </summary>
		/// <value>The stream data.</value>
        public byte[] Stream
        {
            set
            {
                // The bytes are copied into a new block stream; null removes the data.
                if (value != null)
                {
                    this._rawStream = new PdfBlockStream();
                    this._rawStream.Write(value, 0, value.Length);
                }
                else
                {
                    this._rawStream = null;
                }
            }
        }

		#endregion

		#region Public methods

		/// <summary>
		/// Returns a String that represents the current Object.
		/// </summary>
		/// <returns>
		/// A String that represents the current Object.
		/// </returns>
		public override string ToString()
		{
			// A readable summary only: the stream data is shown as "..." rather than written out.
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} {1} obj\r\n{2}\r\nstream\r\n...\r\nendstream\r\nendobj", 
				this.AssignedNumber, 
				this.IncreaseConfig, 
				base.ToString()
				);
		}
		#endregion

		#region PdfCosObject overrides

		internal override void Save(SaveContext saveContext, long objectNumber)
		{
			// The object is written when it is modified, when the save is not incremental, or when
			// its loaded number differs from its assigned number.
			if (this.IsModified || !(saveContext.IsIncremental && !(this.LoadedNumber != this.AssignedNumber)))
			{
				// Skips an object that already carries this save's id, so it is written once per
				// save.
				if (saveContext.SaveId != this.saveContextID)
				{
					this.WriteNoCheck(saveContext, objectNumber);
				}
			}
		}

		#endregion

        #region ICosObject methods

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void WriteNoCheck(object saveContextObj, long objectNumber)
        {
            SaveContext saveContext = saveContextObj as SaveContext;

            this.saveContextID = saveContext.SaveId;

            // The local refers to _rawStream itself, so resetting its position here moves the
            // stored stream.
            PdfStream clonedRawStream = _rawStream;

            if (clonedRawStream != null)
            {
                clonedRawStream.Position = 0;

                // Encryption is keyed by the assigned object number with generation 0, and the
                // result replaces the local reference.
                clonedRawStream = saveContext.SecurityHandler.Encrypt(clonedRawStream, (int)this.AssignedNumber, 0) as PdfStream;

                // /Length is set from the encrypted length before the dictionary is written, so it
                // matches the bytes that follow.
                this["/Length"] = new PdfCosNumber(clonedRawStream.Length);
            }

            // The xref offset must be taken before the object number is written, because it marks
            // where the object begins.
            saveContext.XrefOffsets[this.AssignedNumber] = saveContext.OutputStream.Position;

            TokenWriter.WriteIntegers(saveContext.OutputStream, new long[] { this.AssignedNumber });
            saveContext.OutputStream.Write(ObjectHeader, 0, ObjectHeaderLength);
            WriteDictionary(saveContext, this.AssignedNumber);

            if (clonedRawStream != null)
            {
                saveContext.OutputStream.Write(StreamHeader, 0, StreamHeaderLength);
                clonedRawStream.WriteTo(saveContext.OutputStream);
                saveContext.OutputStream.Write(StreamFooter, 0, StreamFooterLength);
            }

            saveContext.OutputStream.Write(ObjectFooter, 0, ObjectFooterLength);
        }

        #endregion
	}
}
