/*
 * Wraps a DeviceN array, reading colorant names, alternate space, tint function and an optional
 * attributes dictionary from fixed positions when constructed.
 */
using System.Collections.Generic;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.PdfFunctions;

namespace Mivoza.Pdf.Graphics
{
	/// <summary>
	/// Represents the DeviceN color space.
	/// </summary>
	public class PdfDeviceNColorSpace : PdfColorSpace
	{
		private PdfFunction _function;
		private PdfDeviceNColorantNameCollection _colorantNames;
		private PdfColorSpace _alternateColorSpace;
		private PdfDeviceNAttributes _attributes;

		private Dictionary<double, byte[]> _cachedColors;

		internal PdfDeviceNColorSpace(PdfCosArray cosArray)
			: base(cosArray)
		{
			// The layout is [/DeviceN names alternate function attributes]; the colorant
			// collection keeps this names array and mirrors later edits into it.
			PdfCosArray colorantNames = this.CosArray[1] as PdfCosArray;
			this._colorantNames = new PdfDeviceNColorantNameCollection(colorantNames);
			PdfCosObject alternateColorSpace = this.CosArray.GetElement(2);
			this._alternateColorSpace = PdfColorSpace.CreateFromCosColorSpace(alternateColorSpace);
			// An element that is not a PdfCosDictionary leaves _function null.
			PdfCosDictionary function = this.CosArray[3] as PdfCosDictionary;
			if(function != null)
			{
				this._function = PdfFunction.CreateFromCosFunction(function);
			}
			// The attributes entry is optional, so a four-element array leaves _attributes null.
			if(this.CosArray.Length > 4)
			{
				PdfCosDictionary attributes = this.CosArray[4] as PdfCosDictionary;
				if(attributes != null)
				{
					this._attributes = new PdfDeviceNAttributes(attributes);
				}
			}
			this.type = PdfColorSpaceType.DeviceN;
			this.strokeOperator = "SCN";
			this.fillOperator = "scn";
			this._cachedColors = new Dictionary<double, byte[]>();
		}

		new internal PdfCosArray CosArray
		{
			get { return base.CosColorSpace as PdfCosArray; }
		}

#region PdfColorSpace Members
		/// <summary>
		/// Gets a number of color components in this color space.
		/// </summary>
		public override int ColorComponentCount
		{
			// Counts only the name elements of the colorant array, so [/Cyan /Spot1] gives 2.
			get { return _colorantNames.Count; }
		}
#endregion
	}
}
