/*
 * Keeps the resource dictionary of a content-stream owner and hands out the names under which
 * fonts, form XObjects, colour spaces, extended graphic states and patterns are listed there. Each
 * name lookup first resolves the resources through GetResources, which climbs the Parent chain. It
 * then creates the resources dictionary and the per-category subdictionary if they are missing. If
 * an entry already holds the same object, its name is reused; otherwise the object is registered
 * under the first free numbered name. A separate method records marked-content identifier and
 * structure element pairs in an array kept on the same dictionary.
 */
using System;
using System.ComponentModel;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Holds no state of its own beyond the wrapped dictionary, so every change it makes is seen by
	/// any other holder of that dictionary.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class PdfContentStreamContainer
	{
		#region Protected Fields

		/// <summary>
		/// The dictionary that all methods read from and write into; it is stored as given, and no
		/// method checks it for null.
		/// </summary>
		protected PdfCosDictionaryContainer contentStreamContainer;

		#endregion

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfContentStreamContainer(PdfCosDictionaryContainer contentStreamContainer)
		{
			this.contentStreamContainer = contentStreamContainer;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public PdfCosDictionaryContainer ContentStreamContainer
		{
			get
			{
				return contentStreamContainer;
			}
		}

		/// <summary>
		/// Because GetResources may return a dictionary found on an ancestor, a new entry can land
		/// in that shared ancestor dictionary rather than on this container.
		/// </summary>
		internal string GetXObjectResourceName(PdfCosDictionary formXObject)
		{
			var resources = GetResources();

			// A new dictionary is attached only when neither this container nor any ancestor has
			// resources, and it always goes on this container itself.
			if (resources == null)
			{
				resources = new PdfCosDictionary();
				contentStreamContainer[PdfNames.Resources] = resources;
			}

			// A category value that is not a dictionary is treated as absent and is overwritten by
			// a new empty one.
			var xObject = resources[PdfNames.XObject] as PdfCosDictionary;

			if (xObject == null)
			{
				xObject = new PdfCosDictionary();
				resources[PdfNames.XObject] = xObject;
			}

            // An empty string means no existing entry matched; a match replaces it with that
            // entry's key.
            var pdfName = "";

			foreach (var element in xObject.Items)
			{
				if (element.Value == formXObject)
				{
                    pdfName = element.Key.Value;
					break;
				}
			}

            // Probes numbered names upward from zero until one is unused. For example, with /XO0
            // and /XO1 taken, the loop stores the object under /XO2. Gaps are filled first, so
            // with /XO0 and /XO2 taken the next name is /XO1.
            if(pdfName.Length == 0)
            {
                int index = 0;
                pdfName = string.Format("/XO{0}", index);

                while (xObject[pdfName] != null)
                {
                    index++;
                    pdfName = string.Format("/XO{0}", index);
                }

                xObject[pdfName] = formXObject;
            }

			return pdfName;
		}

        internal string GetColorSpaceResourceName(PdfColorSpace pdfColorSpace)
        {
            // Rgb, Cmyk and Gray spaces return their own name and are never added to the
            // resources. Every other type gets a /CS name by the same scheme as the other
            // categories.
            if (pdfColorSpace.Type == PdfColorSpaceType.Rgb || pdfColorSpace.Type == PdfColorSpaceType.Cmyk || pdfColorSpace.Type == PdfColorSpaceType.Gray)
                return pdfColorSpace.Name;

            var resources = GetResources();

            if (resources == null)
            {
                resources = new PdfCosDictionary();
                contentStreamContainer[PdfNames.Resources] = resources;
            }

            var colorSpace = resources[PdfNames.ColorSpace] as PdfCosDictionary;

            if (colorSpace == null)
            {
                colorSpace = new PdfCosDictionary();
                resources[PdfNames.ColorSpace] = colorSpace;
            }

            var pdfName = "";

            foreach (var element in colorSpace.Items)
            {
                // The identity check runs against the object from CosColorSpace, which is also the
                // value stored under a new name below. Both must refer to the same instance for a
                // later call to find the existing name.
                if (element.Value == pdfColorSpace.CosColorSpace)
                {
                    pdfName = element.Key.Value;
                    break;
                }
            }


            if (pdfName.Length == 0)
            {
                int index = 0;
                pdfName = string.Format("/CS{0}", index);

                while (colorSpace[pdfName] != null)
                {
                    index++;
                    pdfName = string.Format("/CS{0}", index);
                }

                colorSpace[pdfName] = pdfColorSpace.CosColorSpace;
            }

            return pdfName;
        }

        /// <summary>
        /// Uses the same lookup-or-register scheme, matching on the font's FontDictionary and
        /// naming new entries /F0, /F1 and so on.
        /// </summary>
        internal string GetFontResourceName(PdfFont font)
        {
            var resources = GetResources();

            if (resources == null)
            {
                resources = new PdfCosDictionary();
                contentStreamContainer[PdfNames.Resources] = resources;
            }

            var fonts = resources[PdfNames.Font] as PdfCosDictionary;

            if (fonts == null)
            {
                fonts = new PdfCosDictionary();
                resources[PdfNames.Font] = fonts;
            }

            var pdfName = "";

            foreach (var element in fonts.Items)
            {
                if (element.Value == font.FontDictionary)
                {
                    pdfName = element.Key.Value;
                    break;
                }
            }

            if(pdfName.Length == 0)
            {
                int index = 0;
                pdfName = string.Format("/F{0}", index);

                while (fonts[pdfName] != null)
                {
                    index++;
                    pdfName = string.Format("/F{0}", index);
                }

                fonts[pdfName] = font.FontDictionary;
            }    
            
            return pdfName;
        }

        /// <summary>
        /// Uses the same scheme for extended graphic states, with names /GS0, /GS1 and so on.
        /// </summary>
        internal string GetExtGStateResourceName(PdfExtendedGraphicState graphicState)
        {
            var resources = GetResources();

            if (resources == null)
            {
                resources = new PdfCosDictionary();
                contentStreamContainer[PdfNames.Resources] = resources;
            }

            var exGraphicStates = resources[PdfNames.ExtGState] as PdfCosDictionary;

            if (exGraphicStates == null)
            {
                exGraphicStates = new PdfCosDictionary();
                resources[PdfNames.ExtGState] = exGraphicStates;
            }

            var pdfName = "";

            foreach (var element in exGraphicStates.Items)
            {
                // Graphic states and patterns are matched by reference to the object from
                // CosDictionary or CosPattern, the same value that is stored under a new name.
                if (element.Value == graphicState.CosDictionary)
                {
                    pdfName = element.Key.Value;
                    break;
                }
            }

            if(pdfName.Length == 0)
            {
                int index = 0;
                pdfName = string.Format("/GS{0}", index);

                while (exGraphicStates[pdfName] != null)
                {
                    index++;
                    pdfName = string.Format("/GS{0}", index);
                }

                exGraphicStates[pdfName] = graphicState.CosDictionary;
            }

            return pdfName;
        }

        /// <summary>
        /// Uses the same scheme for patterns, with names /PAT0, /PAT1 and so on.
        /// </summary>
        internal string GetPatternResourceName(PdfPattern pattern)
        {
            var resources = GetResources();

            if (resources == null)
            {
                resources = new PdfCosDictionary();
                contentStreamContainer[PdfNames.Resources] = resources;
            }

            var patterns = resources[PdfNames.Pattern] as PdfCosDictionary;

            if (patterns == null)
            {
                patterns = new PdfCosDictionary();
                resources[PdfNames.Pattern] = patterns;
            }

            var pdfName = "";

            foreach (var element in patterns.Items)
            {
                if (element.Value == pattern.CosPattern)
                {
                    pdfName = element.Key.Value;
                    break;
                }
            }

            if(pdfName.Length == 0)
            {
                int index = 0;
                pdfName = string.Format("/PAT{0}", index);

                while (patterns[pdfName] != null)
                {
                    index++;
                    pdfName = string.Format("/PAT{0}", index);
                }

                patterns[pdfName] = pattern.CosPattern;
            }

            return pdfName;
        }

		/// <summary>
		/// Returns the nearest resources dictionary, checking this container first and then each
		/// Parent in turn, or null when the chain ends without one. A Resources value that is not a
		/// dictionary is skipped as if absent, and the search continues upward.
		/// </summary>
		internal PdfCosDictionary GetResources()
		{
            var resources = contentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
            PdfCosDictionary parent = contentStreamContainer;

            while (resources == null)
            {
                // The walk ends at the first dictionary whose Parent entry is missing or is not a
                // dictionary.
                parent = parent[PdfNames.Parent] as PdfCosDictionary;

                if (parent == null)
                    break;

                resources = parent[PdfNames.Resources] as PdfCosDictionary;
            }

            return resources;
		}

		/// <summary>
		/// Appends the identifier and the element's dictionary as two consecutive entries, so the
		/// array holds alternating number and dictionary items. Nothing is deduplicated: mapping
		/// the same identifier twice appends a second pair. Zero is accepted, while a negative
		/// identifier or a null element throws before anything is written.
		/// </summary>
		public void MapMarkedContentIdentifierToStructureElement(int markedContentIdentifier, PdfStructureElement structureElement)
		{
			if (markedContentIdentifier < 0)
			{
				throw new ArgumentOutOfRangeException("markedContentIdentifier cannot be negative.");
			}

			if (structureElement == null)
			{
				throw new ArgumentNullException(nameof(structureElement));
			}

			// The array is kept under the key InternalNames.rootCancel and created on first
			// use. A value of any other type under that key is replaced with a new empty array.
			var structParents = contentStreamContainer[InternalNames.StructureElements] as PdfCosArray;

			if (structParents == null)
			{
				structParents = new PdfCosArray();
				contentStreamContainer[InternalNames.StructureElements] = structParents;
			}

			// The number goes in before the dictionary so that each pair keeps its order in the
			// array.
			structParents.Add(new PdfCosNumber(markedContentIdentifier));
			structParents.Add(structureElement.CosDictionary);
		}
	}
}
