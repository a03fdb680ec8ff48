/*
 * Wraps a signature form field's dictionary, exposing its lock dictionary and signature value. The
 * constructor reads /Lock and /V before creating widgets. Signature is non-null only when /V is a
 * dictionary whose /SubFilter is one of the three names checked; an unsigned field or any other
 * subfilter leaves it null.
 */
using System;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.DigitalSignatures;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Forms
{
	/// <summary>
	/// Provides interface to work with signature digital certificate.
	/// </summary>
	public class PdfSignatureField : PdfField
	{
		#region private fields
		PdfBaseDigitalSignature valueDictionary;
		PdfSignatureLockFieldAction fieldAction;
		#endregion

		#region constructors
		internal PdfSignatureField(string name, PdfCosDictionary fieldDictionary, bool fieldCanHaveKids) : base(name)
		{
			Type = PdfFieldType.Signature;
			CosDictionary = fieldDictionary;

			// get signature lock dictionary
			var signatureLockDictionary = CosDictionary[PdfNames.Lock] as PdfCosDictionary;
			if (signatureLockDictionary != null)
			{
				fieldAction = new PdfSignatureLockFieldAction(signatureLockDictionary);
			}

			if (fieldCanHaveKids)
			{
				ParentCosDictionary = FormFieldHelper.CreateParentFields(CosDictionary);
			}

			// get signature value dictionary
			var valueDict = CosDictionary[PdfNames.V] as PdfCosDictionary;
			if (valueDict != null)
			{
				var filterName = valueDict.GetKeyValueAsString(PdfNames.SubFilter, "");
				// Subfilter names are compared exactly, including the leading slash and case.
				if ((filterName == "/adbe.pkcs7.detached") ||
					(filterName == "/adbe.pkcs7.sha1") ||
					(filterName == "/ETSI.CAdES.detached"))
				{
					this.valueDictionary = new PdfComputedDigitalSignature(valueDict);
				}
			}

			AddWidgets();
		}
		#endregion

		#region public properties

		/// <summary>
		/// Gets the digital signature.
		/// </summary>
		public PdfBaseDigitalSignature Signature
		{
			get
			{
				return valueDictionary;
			}
		}
		#endregion
	}

	#region internal classes

	/// <summary>
	/// Holds the signature lock dictionary of a signature field.
	/// </summary>
	public class PdfSignatureLockFieldAction
	{
		/// <summary>
		/// Only keeps the /Lock dictionary passed in by the signature field; nothing else is
		/// exposed.
		/// </summary>
		private PdfCosDictionary dictionary;
		#region constructors
		internal PdfSignatureLockFieldAction(PdfCosDictionary dictionary)
		{
			this.dictionary = dictionary;
		}
		#endregion
	}
	#endregion
}
