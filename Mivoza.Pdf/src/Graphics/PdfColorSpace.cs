/*
 * Wraps a PDF color space around its cos object and builds the matching subclass from a parsed
 * name or array. The base constructor sets defaults that subclasses overwrite: an Unknown type, a
 * generated resource name, the SC/sc operators and a work buffer. Device subclasses override Name
 * and ColorComponentCount with fixed values, while array-based subclasses read their parameters
 * from the cos array given to this constructor.
 */
using System;
using System.ComponentModel;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents a color space.
	/// </summary>
	public class PdfColorSpace
	{
		protected byte[] workBuffer;
		protected string strokeOperator;
		protected string fillOperator;
		private PdfCosObject _colorSpaceObject;
		protected string name;
		protected PdfColorSpaceType type;

		internal PdfColorSpace(PdfCosObject cosColorSpace)
		{
			_colorSpaceObject = cosColorSpace;
			type = PdfColorSpaceType.Unknown;
			// Each instance gets its own name: "N" formatting yields 32 hex digits without
			// hyphens, so the result is /CS_ plus 32 uppercase characters.
			name = "/CS_" + Guid.NewGuid().ToString("N").ToUpper();
			// Pattern, ICC, Separation and DeviceN subclasses replace these with SCN/scn.
			strokeOperator = "SC";
			fillOperator = "sc";
			workBuffer = new byte[8];
		}

		internal string StrokeColorOperator
		{
			get { return strokeOperator; }
		}

		internal string FillColorOperator
		{
			get { return fillOperator; }
		}

		/// <summary>
		/// Gets the color space type.
		/// </summary>
		public PdfColorSpaceType Type
		{
			get { return type; }
		}

		internal PdfCosObject CosColorSpace
		{
			get { return _colorSpaceObject; }
		}

		internal virtual string Name
		{
			get { return name; }
		}

#region Virtual properties

		/// <summary>
		/// Gets a number of color components in this color space.
		/// </summary>
		public virtual int ColorComponentCount
		{
			// Fallback count, which also applies to the Unknown spaces built for unrecognized
			// array families.
			get { return 1; }
		}

#endregion

#region Static methods
		/// <summary>
		/// Creates a color space from cos color space object.
		/// </summary>
		/// <param name="cosColorSpace">Associated cos color space object.</param>
		/// <returns>A newly created color space instance.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public static PdfColorSpace CreateFromCosColorSpace(PdfCosObject cosColorSpace)
		{
			// Stays null for input that is neither a name nor an array (a null argument included),
			// for an empty array, and for an unlisted name.
			PdfColorSpace colorSpace = null;
			PdfCosName name = cosColorSpace as PdfCosName;
			if(name != null)
			{
				// Short forms are accepted only in the bare-name branch; for device families the
				// array branch checks full names alone.
				if(name.Value == "/DeviceRGB" || name.Value == "/RGB")
				{
					colorSpace = new PdfRgbColorSpace();
				}
				else if(name.Value == "/DeviceCMYK" || name.Value == "/CMYK")
				{
					colorSpace = new PdfCmykColorSpace();
				}
				else if(name.Value == "/DeviceGray" || name.Value == "/G")
				{
					colorSpace = new PdfGrayColorSpace();
				}
				else if(name.Value == "/Pattern")
				{
					colorSpace = new PdfPatternColorSpace(null);
				}
			}
			else
			{
				PdfCosArray array = cosColorSpace as PdfCosArray;
				if(array != null)
				{
					if(array.Length > 0)
					{
						// The family comes from the first element; each subclass constructor reads
						// the rest of the same array.
						string name_ = array.GetElementAsString(0);
						if(name_ == "/DeviceRGB")
						{
							colorSpace = new PdfRgbColorSpace();
						}
						else if(name_ == "/DeviceCMYK")
						{
							colorSpace = new PdfCmykColorSpace();
						}
						else if(name_ == "/DeviceGray")
						{
							colorSpace = new PdfGrayColorSpace();
						}
						else if(name_ == "/ICCBased")
						{
							colorSpace = new PdfIccColorSpace(array);
						}
						else if(name_ == "/Indexed" || name_ == "/I")
						{
							colorSpace = new PdfIndexedColorSpace(array);
						}
						else if(name_ == "/Separation")
						{
							colorSpace = new PdfSeparationColorSpace(array);
						}
						else if(name_ == "/Lab")
						{
							colorSpace = new PdfLabColorSpace(array);
						}
						else if(name_ == "/CalGray")
						{
							colorSpace = new PdfCalGrayColorSpace(array);
						}
						else if(name_ == "/CalRGB")
						{
							colorSpace = new PdfCalRgbColorSpace(array);
						}
						else if(name_ == "/DeviceN")
						{
							colorSpace = new PdfDeviceNColorSpace(array);
						}
						else if(name_ == "/Pattern")
						{
							// The underlying space of uncolored patterns, when the array names one,
							// replaces the DeviceRGB the new space records.
							colorSpace = new PdfPatternColorSpace(null);
							// A one-element [/Pattern] array keeps the DeviceRGB entry.
							if(array.Length > 1)
							{
								(colorSpace as PdfPatternColorSpace).CosArray[1] = array.GetElement(1);
							}
						}
						else
						{
							// An unrecognized family is kept with type Unknown and one component
							// rather than returning null.
							colorSpace = new PdfColorSpace(array);
						}
					}
				}
			}
			return colorSpace;
		}
#endregion
	}
}
