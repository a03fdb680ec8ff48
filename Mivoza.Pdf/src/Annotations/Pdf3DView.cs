/*
 * Wraps one 3D view dictionary. The constructor keeps the dictionary and always builds wrappers
 * for its cross sections and nodes. It builds the projection, background, rendering mode and
 * lighting scheme wrappers only when the /P, /BG, /RM and /LS entries are dictionaries. The
 * dictionary is exposed internally so that a view collection can keep its backing array in step.
 */
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Contains views of a 3D annotation.
	/// </summary>
	public class Pdf3DView
	{
		/// <summary>
		/// The source dictionary, shared with the wrappers built from it rather than copied.
		/// </summary>
		private PdfCosDictionary viewDictionary;

		private Pdf3DProjection projection;
		private Pdf3DBackground background;
		private Pdf3DRendering renderingMode;
		private Pdf3DLightingScheme lightingScheme;
		private Pdf3DCrossSectionCollection crossSections;
		private Pdf3DNodeCollection nodes;

		internal Pdf3DView(PdfCosDictionary viewDictionary)
		{
			this.viewDictionary = viewDictionary;

			this.crossSections = new Pdf3DCrossSectionCollection(viewDictionary);
			this.nodes = new Pdf3DNodeCollection(viewDictionary);

			// A missing entry, or one that is not a dictionary, leaves the matching field null
			// instead of throwing.
			PdfCosDictionary viewProjectionDictionary = this.viewDictionary[PdfNames.P] as PdfCosDictionary;
			if (viewProjectionDictionary != null)
			{
				this.projection = new Pdf3DProjection(viewProjectionDictionary);
			}

			PdfCosDictionary viewBGDictionary = this.viewDictionary[PdfNames.BG] as PdfCosDictionary;
			if (viewBGDictionary != null)
			{
				this.background = new Pdf3DBackground(viewBGDictionary);
			}

			PdfCosDictionary viewRMDictionary = this.viewDictionary[PdfNames.RM] as PdfCosDictionary;
			if (viewRMDictionary != null)
			{
				this.renderingMode = new Pdf3DRendering(viewRMDictionary);
			}

			PdfCosDictionary viewLSDictionary = this.viewDictionary[PdfNames.LS] as PdfCosDictionary;
			if (viewLSDictionary != null)
			{
				this.lightingScheme = new Pdf3DLightingScheme(viewLSDictionary);
			}
		}

		internal PdfCosDictionary ViewDictionary
		{
			get { return this.viewDictionary; }
		}
	}
}
