/*
 * Wraps a PDF annotation dictionary and reads and writes its entries directly, so properties
 * reflect the dictionary at the time of the call. CreateAnnotation picks a subclass from the
 * /Subtype name, and the constructor loads the normal appearance and the actions. The Page setter,
 * called by the page's annotation collection, maps a held visual rectangle into page space and can
 * copy the page rotation. Flatten draws the normal appearance form into a shared content stream on
 * the page, registers the form as an XObject resource, and removes the annotation from the page.
 */
using System;
using System.IO;

using Mivoza.Pdf.Actions;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.LogicalStructure;
using Mivoza.Pdf.NetStandard;

namespace Mivoza.Pdf.Annotations
{
	/// <summary>
	/// Represents base class for all other annotation classes. Use the Type property to identify annotation type.
	/// </summary>
	public class PdfAnnotation
	{
		#region Protected fields

		protected double[] doubleBuffer;
		protected PdfAnnotationType annotationType;

		#endregion

		#region Private fields

		private PdfCosDictionary annotationDictionary;

		/// <summary>
		/// Filled by LoadActions from the /AA dictionary; the mouse-up slot is then overwritten by
		/// /A when that entry is present.
		/// </summary>
		private PdfAction cursorEnterAction;
		private PdfAction cursorExitAction;
		private PdfAction mouseDownAction;
		private PdfAction mouseUpAction;
		private PdfAction pageOpenedAction;
		private PdfAction pageClosedAction;
		private PdfAction pageVisibleAction;
		private PdfAction pageInvisibleAction;

		protected PdfPage page;
		/// <summary>
		/// Rectangle in visual coordinates, returned by VisualRectangle while no page is set and
		/// converted into /Rect by the Page setter.
		/// </summary>
		protected PdfVisualRectangle visualRectangle;
		protected PdfAnnotationAppearance appearance;
		//determines whether standard appearance is used for annotation (can be updated when changes in annotation are made)
		protected bool isStandardAppearance = true;

		#endregion

		internal PdfAnnotation(PdfCosDictionary annotationDictionary)
		{
			this.annotationDictionary = annotationDictionary;
			this.annotationType = PdfAnnotationType.Unknown;
			this.doubleBuffer = new double[32];

			// Both loaders are virtual, so a subclass override runs here, before the subclass
			// constructor body.
			LoadAppearance();
			LoadActions();
		}

		/// <summary>
		/// Gets PdfAnnotationType of the annotation.
		/// </summary>
		public PdfAnnotationType Type
		{
			get { return this.annotationType; }
		}

		internal PdfCosDictionary AnnotationDictionary
		{
			get { return this.annotationDictionary; }
			set { this.annotationDictionary = value; }
		}

		#region Public properties

		/// <summary>
		/// Gets PdfPage that contains this annotation.
		/// </summary>
		public PdfPage Page
		{
			internal set
			{
				// Assigning null only drops the reference and leaves /Rect, /Rotate and /P
				// untouched.
				this.page = value;
				if (this.page != null)
				{
					if (this.visualRectangle != null)
					{
						//update rectangle with new space.
						this.Rectangle = PageCoordinates.VisualRectangleToStandard(this.visualRectangle, this.page);
					}
					// The page rotation is copied only when the annotation has no rotation and no
					// /P entry. PdfAnnotationCollection writes /P after assigning Page, so this
					// happens on the first insertion into a rotated page.
					if (this.Rotation == 0 && this.page.Rotation != 0)
					{
						//apply page rotation.
						if (this.annotationDictionary["/P"] == null)
						{
							this.Rotation = this.page.Rotation;
						}
					}
				}
			}
			get { return this.page; }
		}

		/// <summary>
		/// Gets or sets clockwise rotation in degrees. Valid values are 0, 90, 180, 270.
		/// </summary>
		public virtual int Rotation
		{
			get
			{
				int angle = this.annotationDictionary.GetKeyValueAsInt("/Rotate", 0);
				if (angle < 0)
				{
					// One full turn is added, so a stored -90 is reported as 270.
					angle = 360 + angle;
				}
				return angle;
			}
			set
			{
				// Only these four angles are accepted. The appearance form's matrix is rotated
				// along with /Rotate so the two stay consistent.
				switch (value)
				{
					case 0:
					case 90:
					case 180:
					case 270:
						annotationDictionary[PdfNames.Rotate] = new PdfCosNumber(value);
						if (this.appearance != null)
						{
							this.appearance.Rotation = value;
						}
						break;
					default:
						throw new ArgumentOutOfRangeException("Rotation");
				}
			}
		}

		/// <summary>
		/// Gets textual contents of the annotation to be displayed instead of normal form.
		/// </summary>
		public virtual string Contents
		{
			// A missing /Contents entry reads as an empty string.
			get { return this.annotationDictionary.GetKeyValueAsString("/Contents", ""); }
		}

		/// <summary>
		/// Gets hidden flag of the annotation.
		/// </summary>
		public bool Hidden
		{
			get { return this.HasFlag(2); }
		}

		/// <summary>
		/// Gets print flag of the annotation.
		/// </summary>
		public bool Print
		{
			get { return this.HasFlag(4); }
		}

		/// <summary>
		/// Gets no view flag of the annotation.
		/// </summary>
		public bool NoView
		{
			get { return this.HasFlag(32); }
		}

		/// <summary>
		/// Gets or sets rectangle of the annotation on the page.
		/// </summary>
		internal virtual PdfStandardRectangle Rectangle
		{
			get
			{
				// Gives null when /Rect is missing or not an array.
				PdfStandardRectangle rect = null;
				PdfCosArray rectCosArray = this.annotationDictionary[PdfNames.Rect] as PdfCosArray;
				if (rectCosArray != null)
				{
					rect = new PdfStandardRectangle(rectCosArray);
				}
				return rect;
			}
			set
			{
				if (value == null) throw new ArgumentNullException("PdfRectangle", "The annotation rectangle cannot be null.");

				//swap llx with urx if needed.
				if (value.LLX > value.URX)
				{
					double temp = value.LLX;
					value.LLX = value.URX;
					value.URX = temp;
				}
				//swap lly with ury if needed.
				if (value.LLY > value.URY)
				{
					double temp = value.LLY;
					value.LLY = value.URY;
					value.URY = temp;
				}
				annotationDictionary[PdfNames.Rect] = value.CosArray;
			}
		}

		/// <summary>
		/// Gets visual rectangle of the annotation on the page.
		/// </summary>
		public virtual PdfVisualRectangle VisualRectangle
		{
			get
			{
				// With no page there is no space to convert /Rect into, so the held visual
				// rectangle is returned, which may be null.
				if (page == null)
				{
					return this.visualRectangle;
				}
				return PageCoordinates.StandardRectangleToVisual(this.Rectangle, this.Page);
			}
		}

		/// <summary>
		/// Gets or sets appearance object for normal appearance of this annotation.
		/// </summary>
		public virtual PdfAnnotationAppearance NormalAppearance
		{
			get { return this.appearance; }
			set
			{
				// A new appearance replaces the whole /AP with a dictionary holding only /N, which
				// drops other appearance entries. It also clears isStandardAppearance. Assigning
				// null sets /AP to null.
				if (this.appearance != value)
				{
					this.appearance = value;
					if (this.appearance != null)
					{
						PdfCosDictionary apDictionary = new PdfCosDictionary();
						apDictionary[PdfNames.N] = this.appearance.ContentStreamContainer;

						annotationDictionary[PdfNames.AP] = apDictionary;

						this.isStandardAppearance = false;
					}
					else
					{
						this.annotationDictionary[PdfNames.AP] = null;
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// Renders annotation content and replaces annotation object with rendered content.
		/// </summary>
		/// <param name="structureElement">The optional PdfStructureElement.</param>
		public virtual void Flatten(PdfStructureElement structureElement)
		{
			PdfCosStream flatContentStream = null;
			bool isNew = true;

			// Requires Page to be set and the page /Contents to be an array of streams. A stream
			// tagged with the internal annotations-layer type is reused so that flattened
			// annotations share it; if several are tagged, the last one found is used.
			PdfCosArray contents = this.Page.ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
			for (int i = 0; i < contents.Length; ++i)
			{
				PdfCosStream contentStream = contents[i] as PdfCosStream;
				if (contentStream.GetKeyValueAsString(InternalNames.Type, "") == InternalNames.AnnotationsLayer.Value)
				{
					flatContentStream = contentStream;
					isNew = false;
				}
			}

			if (flatContentStream == null)
			{
				// A new layer stream is only added to /Contents at the end, after the appearance
				// has been written into it.
				flatContentStream = new PdfCosStream();
				flatContentStream[InternalNames.Type] = InternalNames.AnnotationsLayer;
				flatContentStream.InternalStream = new PdfBlockStream();
			}

			// The structure element is opened and closed on the page's Graphics object around the
			// write into the layer stream.
			if (structureElement != null)
			{
				this.Page.Graphics.BeginStructureElement(structureElement);
			}

			this.WriteFlattenedAppearance(flatContentStream.InternalStream);

			if (structureElement != null)
			{
				this.Page.Graphics.EndStructureElement();
			}

			// The annotation is removed from the page after its appearance has been written, since
			// WriteFlattenedAppearance still reads the page and rectangle.
			bool found = this.Page.Annotations.Remove(this);
			if (isNew)
			{
				contents.Add(flatContentStream);
			}
		}

		/// <summary>
		/// Maps /Subtype to a wrapper class. The four text markup subtypes share one class, and a
		/// missing or unknown subtype gives a plain PdfAnnotation, so the result is never null.
		/// </summary>
		internal static PdfAnnotation CreateAnnotation(PdfCosDictionary annotationDictionary)
		{
			PdfAnnotation annotation = null;

			string subtype = annotationDictionary.GetKeyValueAsString(PdfNames.Subtype, "");
			if (subtype == "/Text")
			{
				annotation = new PdfTextAnnotation(annotationDictionary);
			}
			else if (subtype == "/Stamp")
			{
				annotation = new PdfRubberStampAnnotation(annotationDictionary);
			}
			else if (subtype == "/FileAttachment")
			{
				annotation = new PdfFileAttachmentAnnotation(annotationDictionary);
			}
			else if (subtype == "/Circle")
			{
				annotation = new PdfCircleAnnotation(annotationDictionary);
			}
			else if (subtype == "/Square")
			{
				annotation = new PdfSquareAnnotation(annotationDictionary);
			}
			else if (subtype == "/Ink")
			{
				annotation = new PdfInkAnnotation(annotationDictionary);
				((PdfInkAnnotation)annotation).GrowRectangleToInk();
			}
			else if (subtype == "/Line")
			{
				annotation = new PdfLineAnnotation(annotationDictionary);
			}
			else if (subtype == "/Link")
			{
				annotation = new PdfLinkAnnotation(annotationDictionary);
			}
			else if (subtype == "/Highlight")
			{
				annotation = new PdfTextMarkupAnnotation(annotationDictionary);
			}
			else if (subtype == "/Underline")
			{
				annotation = new PdfTextMarkupAnnotation(annotationDictionary);
			}
			else if (subtype == "/StrikeOut")
			{
				annotation = new PdfTextMarkupAnnotation(annotationDictionary);
			}
			else if (subtype == "/Squiggly")
			{
				annotation = new PdfTextMarkupAnnotation(annotationDictionary);
			}
			else if (subtype == "/FreeText")
			{
				annotation = new PdfFreeTextAnnotation(annotationDictionary);
			}
			else if (subtype == "/Screen")
			{
				annotation = new PdfScreenAnnotation(annotationDictionary);
			}
			else if (subtype == "/Sound")
			{
				annotation = new PdfSoundAnnotation(annotationDictionary);
			}
			else if (subtype == "/RichMedia")
			{
				annotation = new PdfRichMediaAnnotation(annotationDictionary);
			}
			else if (subtype == "/Polygon")
			{
				annotation = new PdfPolygonAnnotation(annotationDictionary);
			}
			else if (subtype == "/PolyLine")
			{
				annotation = new PdfPolylineAnnotation(annotationDictionary);
			}
			else if (subtype == "/3D")
			{
				annotation = new Pdf3DAnnotation(annotationDictionary);
			}
			else if (subtype == "/Redact")
			{
				annotation = new PdfRedactionAnnotation(annotationDictionary);
			}
			else
			{
				annotation = new PdfAnnotation(annotationDictionary);
			}
			return annotation;
		}

		/// <summary>
		/// Finds the normal appearance stream. When /AP is missing, CreateAppearance is asked to
		/// build it and /AP is read again. Gives null when no stream results.
		/// </summary>
		internal virtual PdfCosStream GetNormalAppearanceForm()
		{
			PdfCosStream apForm = null;
			PdfCosDictionary apDictionary = this.annotationDictionary[PdfNames.AP] as PdfCosDictionary;
			if (apDictionary == null)
			{
				this.CreateAppearance();
				apDictionary = this.annotationDictionary[PdfNames.AP] as PdfCosDictionary;
			}
			if (apDictionary != null)
			{
				PdfCosDictionary normapearance = apDictionary[PdfNames.N] as PdfCosDictionary;
				string state = this.annotationDictionary.GetKeyValueAsString(PdfNames.AS, "");
				// When /AS is /On and /N holds /On and /Off forms, /N /On is returned. Without
				// /AS, /N itself must be the stream.
				if (state != "" && normapearance != null)
				{
					normapearance = normapearance[state] as PdfCosDictionary;
				}
				apForm = normapearance as PdfCosStream;
			}
			return apForm;
		}

		/// <summary>
		/// Does nothing here, so for the base class a missing /AP means no appearance and nothing
		/// to flatten.
		/// </summary>
		internal virtual void CreateAppearance()
		{
		}

		/// <summary>
		/// Visits every /AP entry, not only /N, and finalizes fonts in the resources of each form
		/// found.
		/// </summary>
		internal void RegisterAllAppearanceResources()
		{
			PdfCosDictionary apDictionary = this.annotationDictionary[PdfNames.AP] as PdfCosDictionary;
			if (apDictionary != null)
			{
				foreach (string key in apDictionary.Keys)
				{
					PdfCosName appearanceState = PdfNames.GetMatchingName(key);
					PdfCosDictionary apSubDictionary = apDictionary[appearanceState] as PdfCosDictionary;
					if (apSubDictionary != null)
					{
						this.RegisterAppearanceResources(apSubDictionary);
					}
				}
			}
		}

		internal virtual void LoadAppearance()
		{
			PdfCosDictionary apDictionary = this.annotationDictionary[PdfNames.AP] as PdfCosDictionary;
			if (apDictionary != null)
			{
				// Only a stream under /N is wrapped; a dictionary of states under /N leaves the
				// appearance null.
				PdfCosStream apFormCosStream = apDictionary[PdfNames.N] as PdfCosStream;
				if (apFormCosStream != null)
				{
					this.appearance = new PdfAnnotationAppearance(apFormCosStream);
					//form belongs to annotation.
					apFormCosStream.IsModified = false;
				}
			}
		}

		internal virtual void LoadActions()
		{
			PdfCosDictionary aaDictionary = this.annotationDictionary[PdfNames.AA] as PdfCosDictionary;
			if (aaDictionary != null)
			{
				this.InitAdditionalAction(aaDictionary, "/E", ref this.cursorEnterAction);
				this.InitAdditionalAction(aaDictionary, "/X", ref this.cursorExitAction);
				this.InitAdditionalAction(aaDictionary, "/D", ref this.mouseDownAction);
				this.InitAdditionalAction(aaDictionary, "/U", ref this.mouseUpAction);
				this.InitAdditionalAction(aaDictionary, "/PO", ref this.pageOpenedAction);
				this.InitAdditionalAction(aaDictionary, "/PC", ref this.pageClosedAction);
				this.InitAdditionalAction(aaDictionary, "/PV", ref this.pageVisibleAction);
				this.InitAdditionalAction(aaDictionary, "/PI", ref this.pageInvisibleAction);
			}

			// /A is stored as the mouse-up action and replaces any /AA /U action read above.
			PdfCosDictionary entireAnnotationDictionary = this.annotationDictionary[PdfNames.A] as PdfCosDictionary;
			if (entireAnnotationDictionary != null)
			{
				this.mouseUpAction = PdfAction.CreateAction(entireAnnotationDictionary);
			}
		}

		/// <summary>
		/// Leaves action unchanged when the key is missing or its value is not a dictionary.
		/// </summary>
		protected void InitAdditionalAction(PdfCosDictionary aaDictionary, string actionKey, ref PdfAction action)
		{
			PdfCosDictionary actionDictionary = aaDictionary[actionKey] as PdfCosDictionary;
			if (actionDictionary != null)
			{
				action = PdfAction.CreateAction(actionDictionary);
			}
		}

		internal void WriteFlattenedAppearance(Stream stream)
		{
			PdfStandardRectangle rect = this.Rectangle;
			// Requires /Rect. Taking the smaller coordinates keeps left and bottom right for a
			// rectangle stored with swapped corners.
			double left = Math.Min(rect.LLX, rect.URX);
			double bottom = Math.Min(rect.LLY, rect.URY);
			double width = rect.Width;
			double height = rect.Height;

			PdfCosStream xObjectCosStream = this.GetNormalAppearanceForm();
			if (xObjectCosStream != null)
			{
				// A zero-size rectangle writes nothing and registers no resource.
				if (width > 0 && height > 0)
				{
					double[] matrixArray = null;

					PdfMatrix xObjectCosStreamMatrix = new PdfMatrix();
					// The form /Matrix defaults to identity. The /BBox is transformed by it, and
					// that transformed box is what gets fitted to the rectangle.
					PdfCosArray xObjectMatrixArray = xObjectCosStream[PdfNames.Matrix] as PdfCosArray;
					if (xObjectMatrixArray != null)
					{
						matrixArray = xObjectMatrixArray.ToDoubleArray();
						xObjectCosStreamMatrix = new PdfMatrix(matrixArray[0], matrixArray[1], matrixArray[2], matrixArray[3], matrixArray[4], matrixArray[5]);
					}

					PdfCosArray array = xObjectCosStream[PdfNames.BBox] as PdfCosArray;
					// A missing /BBox is written back into the form as the unit square.
					if (array == null)
					{
						array = new PdfCosArray(new double[] { 0d, 0d, 1d, 1d });
						xObjectCosStream[PdfNames.BBox] = array;
					}
					matrixArray = array.ToDoubleArray();
					matrixArray = xObjectCosStreamMatrix.TransformRectangle(matrixArray[0], matrixArray[1], matrixArray[2], matrixArray[3]);

					// Example: a BBox of 0 0 100 50 under identity, fitted to a /Rect of 200 300
					// 400 400, gives width 200, height 100, sx 2, sy 2, tx 200 and ty 300. A box
					// with zero width or height gets a zero scale instead of a division by zero.
					double sx = (matrixArray[2] == matrixArray[0]) ? 0 : width / (matrixArray[2] - matrixArray[0]);
					double sy = (matrixArray[3] == matrixArray[1]) ? 0 : height / (matrixArray[3] - matrixArray[1]);
					double tx = left - matrixArray[0] * sx;
					double ty = bottom - matrixArray[1] * sy;

					// Appends at the end of the stream. The operators save state, clip to the
					// rectangle, apply the scale-and-translate matrix, paint the form and restore
					// state.
					long length = stream.Seek(0, SeekOrigin.End);
					TokenWriter.WriteText(stream, " q\n");
					TokenWriter.WriteNumbers(stream, new double[] { left, bottom, width, height });
					TokenWriter.WriteText(stream, " re W n\n");
					TokenWriter.WriteNumbers(stream, new double[] { sx, 0, 0, sy, tx, ty });
					TokenWriter.WriteText(stream, " cm\n");

					// A new GUID per call gives each flattened form its own XObject name, so
					// earlier entries in the page resources are not overwritten.
					string resourceName = "/";
					Guid guid = Guid.NewGuid();
					resourceName += guid.ToString().ToUpper();
					TokenWriter.WriteText(stream, resourceName + " Do\n");
					TokenWriter.WriteText(stream, " Q\n");

					// The page /Resources and /XObject dictionaries are created when missing so
					// that the name used by Do resolves.
					PdfCosDictionary resources = this.Page.ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
					if (resources == null)
					{
						resources = new PdfCosDictionary();
						this.Page.ContentStreamContainer[PdfNames.Resources] = resources;
					}

					PdfCosDictionary xObjectResources = resources[PdfNames.XObject] as PdfCosDictionary;
					if (xObjectResources == null)
					{
						xObjectResources = new PdfCosDictionary();
						resources[PdfNames.XObject] = xObjectResources;
					}
					xObjectResources[resourceName] = xObjectCosStream;
				}
			}
		}

		/// <summary>
		/// Builds the matrix that undoes Rotation inside the rectangle; any other angle, including
		/// 0, gives identity. Example: 90 degrees on a 100 by 50 rectangle gives 0 1 -1 0 100 0,
		/// which maps the point (0,0) to (100,0).
		/// </summary>
		internal PdfCosArray GetUnrotateMatrix()
		{
			//check Rotate and BBox of appearance stream.
			PdfCosArray invertArray = new PdfCosArray(new double[] { 1d, 0d, 0d, 1d, 0d, 0d });
			int rotation = this.Rotation;
			switch (rotation)
			{
				case 90:
				case -270:
					invertArray = new PdfCosArray(new double[] { 0d, 1d, -1d, 0d, this.Rectangle.Width, 0d });
					break;
				case 180:
				case -180:
					invertArray = new PdfCosArray(new double[] { -1d, 0d, 0d, -1d, this.Rectangle.Width, this.Rectangle.Height });
					break;
				case 270:
				case -90:
					invertArray = new PdfCosArray(new double[] { 0d, -1d, 1d, 0d, 0d, this.Rectangle.Height });
					break;
			}
			return invertArray;
		}

		private void RegisterAppearanceResources(PdfCosDictionary dictionary)
		{
			// One map is passed to every FinalizeFonts call made for this appearance entry.
			System.Collections.Generic.Dictionary<PdfCosDictionary, PdfCosDictionary> processedFormsDictionary = new System.Collections.Generic.Dictionary<PdfCosDictionary, PdfCosDictionary>();
			// An appearance entry is either a form stream or a dictionary of states, and each
			// state holds its own form.
			if (dictionary.GetKeyValueAsString(PdfNames.Subtype, "") == "/Form")
			{
				//normal form dictionary, skip directly to resources.
				PdfCosDictionary resources = dictionary[PdfNames.Resources] as PdfCosDictionary;
				if (resources != null)
				{
					PageCoordinates.FinalizeFonts(resources, processedFormsDictionary);
				}
			}
			else
			{
				//resources are indirectly contained in individual state dictionaries.
				string[] keys = dictionary.Keys;
				PdfCosName stateCosName = null;
				for (int i = 0; i < keys.Length; ++i)
				{
					stateCosName = PdfNames.GetMatchingName(keys[i]);

					PdfCosDictionary stateDictionary = dictionary[stateCosName] as PdfCosDictionary;
					if (stateDictionary != null)
					{
						PdfCosDictionary resources = stateDictionary[PdfNames.Resources] as PdfCosDictionary;
						if (resources != null)
						{
							PageCoordinates.FinalizeFonts(resources, processedFormsDictionary);
						}
					}
				}
			}
		}

		/// <summary>
		/// Reads /F as an integer (0 when missing) and is true only when every bit of the mask is
		/// set. With /F 6, masks 2 and 4 give true and 32 gives false.
		/// </summary>
		private bool HasFlag(int mask)
		{
			int annotationFlags = 0;
			PdfCosNumber flagsNumber = this.annotationDictionary[PdfNames.F] as PdfCosNumber;
			if (flagsNumber != null)
			{
				annotationFlags = (int)flagsNumber.Value;
			}

			return (annotationFlags & mask) == mask;
		}
	}
}
