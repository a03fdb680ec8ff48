/*
 * Wraps one page dictionary and turns its keys into page-level objects. The constructor reads the
 * boundary boxes and rotation first, then optionally builds the graphics layers, the annotation
 * and field collections, the viewports, and an empty optional content group collection. The
 * graphics setup rewrites /Contents into an array: foreground streams come first, the existing
 * content is wrapped in a q/Q pair, and background streams come last. The load, flatten and
 * write-preparation methods run later and depend on that state. LoadAnnotations needs Document to
 * be set, and the field methods need both the annotation and field collections.
 */
using System;
using System.Collections.Generic;
using Mivoza.Pdf.Annotations;
using Mivoza.Pdf.Core;
using Mivoza.Pdf.Core.Cos;
using Mivoza.Pdf.Core.Exceptions;
using Mivoza.Pdf.Forms;
using Mivoza.Pdf.Graphics;
using Mivoza.Pdf.Graphics.OptionalContent;
using Mivoza.Pdf.NetStandard;
using Mivoza.Pdf.Spatial;

namespace Mivoza.Pdf
{
	/// <summary>
	/// Represents the PDF document page within <see cref="PdfFixedDocument"/>.
	/// </summary>
	public class PdfPage : PdfContentStreamContainer
	{
		#region Private fields

		private bool hasInkAnnotations;
		private PdfFixedDocument document;
		private PdfAnnotationCollection annotations;
		private PdfFieldCollection fields;
		private PdfPageGraphics pageGraphicsForeground;
		private PdfPageGraphics pageGraphicsCurrent;
		private PdfPageGraphics pageGraphicsBackground;
		private PdfStandardRectangle mediaBoxPrivate;
		private PdfStandardRectangle cropBoxPrivate;
		private PdfStandardRectangle artBoxPrivate;
		private PdfStandardRectangle trimBoxPrivate;
		private PdfStandardRectangle bleedBoxPrivate;
		private PdfViewportCollection viewports;
		private PdfOptionalContentGroupCollection pageOptionalContentGroups;

		#endregion

		#region Constructors

		internal PdfPage(PdfCosDictionaryContainer contentStreamContainer, bool enableGraphics, bool enableAnnotations, bool enableFields) : base(contentStreamContainer)
		{
			// Boundaries must be loaded before the graphics setup, because that setup clips to the
			// crop box, or to the media box when there is no crop box.
			LoadPageBoundaries(ContentStreamContainer);

			if (enableGraphics)
			{
				InitializeContentsReferenceIfNotExist();
			}

			if (enableAnnotations)
			{
				this.annotations = new PdfAnnotationCollection(this);
			}

			if (enableFields)
			{
				// The field collection is created only when fields are enabled.
				// LoadFieldsFromAnnotations and FlattenFormFields use it without a null check.
				this.fields = new PdfFieldCollection(null);
				this.fields.PageContainer = this;
			}

			// Viewports are read only when /VP is an array; otherwise the field stays null.
			PdfCosArray viewports = contentStreamContainer[PdfNames.VP] as PdfCosArray;
			if (viewports != null)
			{
				this.viewports = new PdfViewportCollection(viewports);
			}

			// The collection is always created but stays empty until LoadOptionalContentGroups
			// fills it.
			pageOptionalContentGroups = new PdfOptionalContentGroupCollection();
		}

		#endregion

		internal bool HasInkAnnotations
		{
			set { this.hasInkAnnotations = value; }
		}

		/// <summary>
		/// Reads boxes through PageCoordinates.GetInheritedValue rather than the page dictionary directly,
		/// so values can come from elsewhere than the page's own keys.
		/// </summary>
		private void LoadPageBoundaries(PdfCosDictionaryContainer pageDictionary)
		{
			// A MediaBox array with a length other than 4 throws. A missing MediaBox gets a
			// default of 612 by 792 points, written through the MediaBox setter. No clip is
			// applied then, because the graphics layers do not exist yet.
			PdfCosArray mediaBoxArray = PageCoordinates.GetInheritedValue(pageDictionary, PdfNames.MediaBox) as PdfCosArray;
			if (mediaBoxArray != null)
			{
				if (mediaBoxArray.Length == 4)
				{
					this.mediaBoxPrivate = new PdfStandardRectangle(mediaBoxArray);
				}
				else
				{
					throw new PdfInvalidDataException("Invalid page definition. MediaBox array has not 4 elements.");
				}
			}
			else
			{
				MediaBox = new PdfStandardRectangle(0d, 0d, 612d, 792d);
			}

			// Each CropBox edge is clamped inside the MediaBox. For example, a crop of (-10, 0,
			// 700, 800) on a media box of (0, 0, 612, 792) becomes (0, 0, 612, 792).
			PdfCosArray cropBoxArray = PageCoordinates.GetInheritedValue(pageDictionary, PdfNames.CropBox) as PdfCosArray;
			if (cropBoxArray != null)
			{
				if (cropBoxArray.Length == 4)
				{
					this.cropBoxPrivate = new PdfStandardRectangle(cropBoxArray);
					if (this.cropBoxPrivate.LLX < this.mediaBoxPrivate.LLX)
					{
						this.cropBoxPrivate.LLX = this.mediaBoxPrivate.LLX;
					}
					if (this.cropBoxPrivate.LLY < this.mediaBoxPrivate.LLY)
					{
						this.cropBoxPrivate.LLY = this.mediaBoxPrivate.LLY;
					}
					if (this.cropBoxPrivate.URX > this.mediaBoxPrivate.URX)
					{
						this.cropBoxPrivate.URX = this.mediaBoxPrivate.URX;
					}
					if (this.cropBoxPrivate.URY > this.mediaBoxPrivate.URY)
					{
						this.cropBoxPrivate.URY = this.mediaBoxPrivate.URY;
					}
				}
				else
				{
					throw new PdfInvalidDataException("Invalid page definition. CropBox array has not 4 elements.");
				}
			}

			// Art, trim and bleed boxes with the wrong length are ignored silently, unlike
			// MediaBox and CropBox, which throw.
			PdfCosArray artBoxArray = PageCoordinates.GetInheritedValue(pageDictionary, PdfNames.ArtBox) as PdfCosArray;
			if (artBoxArray != null && artBoxArray.Length == 4)
			{
				this.artBoxPrivate = new PdfStandardRectangle(artBoxArray);
			}

			PdfCosArray trimBoxArray = PageCoordinates.GetInheritedValue(pageDictionary, PdfNames.TrimBox) as PdfCosArray;
			if (trimBoxArray != null && trimBoxArray.Length == 4)
			{
				this.trimBoxPrivate = new PdfStandardRectangle(trimBoxArray);
			}

			PdfCosArray bleedBoxArray = PageCoordinates.GetInheritedValue(pageDictionary, PdfNames.BleedBox) as PdfCosArray;
			if (bleedBoxArray != null && bleedBoxArray.Length == 4)
			{
				this.bleedBoxPrivate = new PdfStandardRectangle(bleedBoxArray);
			}

			PdfCosNumber rotation = PageCoordinates.GetInheritedValue(pageDictionary, PdfNames.Rotate) as PdfCosNumber;
			if (rotation != null)
			{
				// The angle is normalized into 0 to 359, so -90 becomes 270. Any other result,
				// such as 45, is replaced by 0 through the Rotation setter. That setter sees 45
				// differ from 0 and writes /Rotate 0 into this page's dictionary.
				int angle = (int)rotation.Value;
				angle %= 360;
				if (angle < 0)
				{
					angle += 360;
				}

				switch (angle)
				{
					case 0:
					case 90:
					case 180:
					case 270:
						break;

					default:
						Rotation = 0;
						break;
				}
			}
		}

		/// <summary>
		/// The argument is the dictionary holding the default configuration under /D. Its ON, OFF
		/// and Locked arrays decide each group's initial state. Groups come only from this page's
		/// /Resources /Properties entries whose /Type is /OCG.
		/// </summary>
		internal void LoadOptionalContentGroups(PdfCosDictionary optionalContentProperties)
		{
			PdfCosArray onArray = null;
			PdfCosArray offArray = null;
			PdfCosArray lockedArray = null;

			if (optionalContentProperties != null)
			{
				PdfCosDictionary defaultConfiguration = optionalContentProperties[PdfNames.D] as PdfCosDictionary;
				if (defaultConfiguration != null)
				{
					onArray = defaultConfiguration[PdfNames.ON] as PdfCosArray;
					offArray = defaultConfiguration[PdfNames.OFF] as PdfCosArray;
					lockedArray = defaultConfiguration[PdfNames.Locked] as PdfCosArray;
				}
			}

			// If Resources or Properties is not a dictionary, the method returns early. The
			// collection stays empty and is never unlocked.
			PdfCosDictionary resources = ContentStreamContainer[PdfNames.Resources] as PdfCosDictionary;
			if (resources == null)
			{
				return;
			}

			PdfCosDictionary properties = resources[PdfNames.Properties] as PdfCosDictionary;
			if (properties == null)
			{
				return;
			}

			// The collection accepts Add only while AllowModification is true. It is locked again
			// after loading, so callers see it read-only.
			this.pageOptionalContentGroups.AllowModification = true;
			foreach (string key in properties.Keys)
			{
				PdfCosDictionaryContainer groupDictionary = properties[key] as PdfCosDictionaryContainer;
				if (groupDictionary == null || groupDictionary.GetKeyValueAsString(PdfNames.Type, "") != "/OCG")
				{
					continue;
				}

				PdfOptionalContentGroup group = new PdfOptionalContentGroup(groupDictionary);
				this.pageOptionalContentGroups.Add(group);

				// Groups match by object number alone, compared with the dictionary's original
				// object number. Without an ON array every group defaults to On. With an ON array,
				// only listed groups are set to On here.
				if (onArray != null)
				{
					for (int i = 0; i < onArray.Length; i++)
					{
						PdfCosIndirectReference reference = onArray[i] as PdfCosIndirectReference;
						if (reference != null && reference.ObjectNumber == groupDictionary.OriginalObjectNumber)
						{
							group.DefaultState = PdfOptionalContentGroupDefaultState.On;
						}
					}
				}
				else
				{
					group.DefaultState = PdfOptionalContentGroupDefaultState.On;
				}

				// OFF is applied after ON, so a group listed in both arrays ends up Off.
				if (offArray != null)
				{
					for (int i = 0; i < offArray.Length; i++)
					{
						PdfCosIndirectReference reference = offArray[i] as PdfCosIndirectReference;
						if (reference != null && reference.ObjectNumber == groupDictionary.OriginalObjectNumber)
						{
							group.DefaultState = PdfOptionalContentGroupDefaultState.Off;
						}
					}
				}

				if (lockedArray != null)
				{
					for (int i = 0; i < lockedArray.Length; i++)
					{
						PdfCosIndirectReference reference = lockedArray[i] as PdfCosIndirectReference;
						if (reference != null && reference.ObjectNumber == groupDictionary.OriginalObjectNumber)
						{
							group.Locked = true;
						}
					}
				}
			}
			this.pageOptionalContentGroups.AllowModification = false;
		}

		/// <summary>
		/// If /Contents is missing, an empty array is stored. A single stream or an indirect
		/// reference is wrapped in a new array. Any other value is replaced by an empty array.
		/// </summary>
		internal void InitializeContentsReferenceIfNotExist()
		{
			PdfCosArray contents;
			if (ContentStreamContainer[PdfNames.Contents] == null)
			{
				contents = new PdfCosArray();
				ContentStreamContainer[PdfNames.Contents] = contents;
			}
			else
			{
				contents = ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
			}

			if (contents == null)
			{
				contents = new PdfCosArray();
				PdfCosStream contentStream = ContentStreamContainer[PdfNames.Contents] as PdfCosStream;
				if (contentStream != null)
				{
					contents.Add(contentStream);
				}
				else
				{
					PdfCosIndirectReference contentReference = ContentStreamContainer[PdfNames.Contents] as PdfCosIndirectReference;
					if (contentReference != null)
					{
						contents.Add(contentReference);
					}
				}
				ContentStreamContainer[PdfNames.Contents] = contents;
			}

			// Only the background object gets its color spaces cleared here.
			this.pageGraphicsForeground = new PdfPageGraphics(this);
			this.pageGraphicsBackground = new PdfPageGraphics(this);
			this.pageGraphicsBackground.CurrentState.StrokeColorSpace = null;
			this.pageGraphicsBackground.CurrentState.FillColorSpace = null;

			// The q and Q streams wrap all existing content. Graphics state changes made by that
			// content are therefore undone before the streams appended after it run.
			PdfCosStream envelopeStart = new PdfCosStream();
			envelopeStart["/MIVOZA.Pdf:Type"] = new PdfCosName("/PageEnvelope");
			envelopeStart.InternalStream = new PdfBlockStream();
			TokenWriter.WriteText(envelopeStart.InternalStream, " q\n");
			contents.Insert(0, envelopeStart);

			PdfCosStream envelopeEnd = new PdfCosStream();
			envelopeEnd.InternalStream = new PdfBlockStream();
			TokenWriter.WriteText(envelopeEnd.InternalStream, " Q\n");
			contents.Add(envelopeEnd);

			// The final order is: foreground prefix, content and suffix; then q; then the original
			// streams; then Q; then background prefix, content and suffix. The foreground streams
			// paint before the existing content, and the background streams paint after it.
			contents.Insert(0, this.pageGraphicsForeground.PrefixStream);
			contents.Insert(1, this.pageGraphicsForeground.ContentStream);
			contents.Insert(2, this.pageGraphicsForeground.SuffixStream);
			contents.Add(this.pageGraphicsBackground.PrefixStream);
			contents.Add(this.pageGraphicsBackground.ContentStream);
			contents.Add(this.pageGraphicsBackground.SuffixStream);

			this.pageGraphicsForeground.SetClipRectangle(this.cropBoxPrivate != null ? this.cropBoxPrivate : this.mediaBoxPrivate);
			this.pageGraphicsBackground.SetClipRectangle(this.cropBoxPrivate != null ? this.cropBoxPrivate : this.mediaBoxPrivate);

			// New drawing goes to the background streams by default. Those are the last in
			// /Contents, so they paint over the existing content.
			this.pageGraphicsCurrent = this.pageGraphicsBackground;
		}

		internal void LoadAnnotations()
		{
			// /Annots may be an indirect reference, which is resolved through the document's
			// reader. Document must be set before this call.
			PdfCosArray annots = ContentStreamContainer[PdfNames.Annots] as PdfCosArray;
			if (annots == null)
			{
				PdfCosIndirectReference annotsReference = ContentStreamContainer[PdfNames.Annots] as PdfCosIndirectReference;
				if (annotsReference != null)
				{
					annots = this.document.PdfFile.Reader.ResolveReference(annotsReference, this.document.PdfFile.Reader.SecurityHandler, true) as PdfCosArray;
				}
			}

			if (annots == null)
			{
				return;
			}

			for (int i = 0; i < annots.Length; i++)
			{
				PdfAnnotation annotation = null;
				PdfCosDictionary annotationDictionary = annots[i] as PdfCosDictionary;
				if (annotationDictionary == null)
				{
					PdfCosIndirectReference annotationReference = annots[i] as PdfCosIndirectReference;
					if (annotationReference != null)
					{
						annotationDictionary = this.document.PdfFile.Reader.ResolveReference(annotationReference, this.document.PdfFile.Reader.SecurityHandler, true) as PdfCosDictionary;
					}
				}

				if (annotationDictionary == null)
				{
					continue;
				}

				// Every loaded annotation gets /P pointed at this page's dictionary.
				annotationDictionary[PdfNames.P] = ContentStreamContainer;
				string subtype = annotationDictionary.GetKeyValueAsString(PdfNames.Subtype, "");
				// An entry with no Subtype whose Type is not /Annot is treated as a container. Its
				// direct dictionary kids are spliced in right after it, and then it is removed.
				// For example, [A, F, B] where F has kids K1 and K2 becomes [A, K1, K2, B]. The
				// decrement makes the loop visit K1 next. Kids given as indirect references are
				// not inserted.
				if (subtype == "" && annotationDictionary.GetKeyValueAsString(PdfNames.Type, "") != "/Annot")
				{
					PdfCosArray kids = annotationDictionary[PdfNames.Kids] as PdfCosArray;
					if (kids != null)
					{
						int insertedCount = 0;
						for (int j = 0; j < kids.Length; j++)
						{
							PdfCosDictionary kid = kids[j] as PdfCosDictionary;
							if (kid != null)
							{
								annots.Insert(i + insertedCount + 1, kid);
								insertedCount++;
							}
						}
					}

					annots.RemoveAt(i);
					i--;
					continue;
				}

				// A widget is matched first against fields already in the collection. Only if no
				// match is found is a new field built from it, and the first widget of that field
				// is used.
				if (subtype == "/Widget" && this.fields != null)
				{
					annotation = this.fields.Search(annotationDictionary);
					if (annotation == null)
					{
						PdfField field = FormFieldHelper.CreateField(annotationDictionary, false);
						if (field.Widgets.Count > 0)
						{
							annotation = field.Widgets[0];
						}
					}
				}

				if (annotation == null)
				{
					annotation = PdfAnnotation.CreateAnnotation(annotationDictionary);
				}

				this.annotations.Add(annotation);
				// The flag is cleared after the /P write above, so loading alone does not leave
				// the dictionary marked as modified.
				annotationDictionary.IsModified = false;
			}
		}

		internal void LoadFieldsFromAnnotations(PdfCosDictionary acroForm)
		{
			// IsNewField is true only while this loop adds fields, and it is reset afterwards.
			this.fields.IsNewField = true;
			for (int i = 0; i < this.annotations.Count; i++)
			{
				if (this.annotations[i].AnnotationDictionary.GetKeyValueAsString("/Subtype", "") == "/Widget")
				{
					PdfCosDictionary fieldDictionary = FormFieldHelper.GetMergedField(this.annotations[i].AnnotationDictionary);
					if (fieldDictionary != null)
					{
						fieldDictionary[PdfNames.AcroForm] = acroForm;
						PdfField field = FormFieldHelper.CreateField(fieldDictionary, true);
						// The original widget annotation is replaced in place by the first widget
						// of the newly built field. The annotation list and the field list then
						// refer to the same object.
						this.annotations[i] = field.Widgets[0];
						this.fields.Add(field);
					}
				}
			}
			this.fields.IsNewField = false;
		}

		internal void FlattenFormFields()
		{
			PdfCosStream flattenStream = null;
			bool isNewStream = true;

			if (ContentStreamContainer == null)
			{
				return;
			}

			// Expects /Contents to be an array, as InitializeContentsReferenceIfNotExist leaves
			// it. If several streams carry the form-fields layer tag, the last one found is
			// reused.
			PdfCosArray contents = ContentStreamContainer[PdfNames.Contents] as PdfCosArray;
			for (int i = 0; i < contents.Length; i++)
			{
				PdfCosStream stream = contents[i] as PdfCosStream;
				if (stream != null && stream.GetKeyValueAsString(InternalNames.Type, "") == InternalNames.FormFieldsLayer.Value)
				{
					flattenStream = stream;
					isNewStream = false;
				}
			}

			if (flattenStream == null)
			{
				flattenStream = new PdfCosStream();
				flattenStream[InternalNames.Type] = InternalNames.FormFieldsLayer;
				flattenStream.InternalStream = new PdfBlockStream();
			}

			bool hasFlattenedWidgets = false;
			int index = 0;
			// Removing a widget shifts the next item into the current index, so the index advances
			// only past annotations that are not widgets. Every widget is removed, but only
			// visible ones, or ones with the default visibility value, are drawn into the flatten
			// stream.
			while (index < this.annotations.Count)
			{
				PdfFieldWidget widget = this.annotations[index] as PdfFieldWidget;
				if (widget != null)
				{
					if (widget.Visibility == PdfFieldWidgetVisibility.Visible || widget.Visibility == default(PdfFieldWidgetVisibility))
					{
						widget.WriteFlattenedAppearance(flattenStream.InternalStream);
						hasFlattenedWidgets = true;
					}
					this.annotations.Remove(widget);
				}
				else
				{
					index++;
				}
			}

			this.fields.Clear();

			// A reused stream is already in /Contents. A new stream is appended, after all other
			// content, only when something was drawn into it.
			if (hasFlattenedWidgets && isNewStream)
			{
				contents.Add(flattenStream);
			}
		}

		internal void PrepareForWrite()
		{
			PdfCosDictionary resources = GetResources();
			if (resources != null)
			{
				// One map of processed dictionaries is shared across the whole font pass on this
				// page's resources.
				Dictionary<PdfCosDictionary, PdfCosDictionary> processedDictionaries = new Dictionary<PdfCosDictionary, PdfCosDictionary>();
				PageCoordinates.FinalizeFonts(resources, processedDictionaries);
			}

			if (this.annotations != null)
			{
				for (int i = 0; i < this.annotations.Count; i++)
				{
					this.annotations[i].RegisterAllAppearanceResources();
				}
			}
		}

		/// <summary>
		/// Gets page <see cref="PdfCosDictionary"/>.
		/// </summary>
		public PdfCosDictionary CosDictionary => contentStreamContainer;

		/// <summary>
		/// Gets parent <see cref="PdfFixedDocument"/>.
		/// </summary>
		public PdfFixedDocument Document
		{
			get { return this.document; }
			internal set { this.document = value; }
		}

		/// <summary>
		/// Gets collection of page annotations.
		/// </summary>
		public PdfAnnotationCollection Annotations => this.annotations;

		/// <summary>
		/// Gets collection of page form fields.
		/// </summary>
		public PdfFieldCollection Fields => this.fields;

		/// <summary>
		/// Gets page graphics.
		/// </summary>
		public PdfPageGraphics Graphics
		{
			get
			{
				return this.pageGraphicsCurrent;
			}

			internal set
			{
				// Only setting null while the foreground layer is current does anything. It
				// switches back to the background layer and drops the foreground layer. Once that
				// happens, SetGraphicsPosition has no effect.
				if (this.pageGraphicsCurrent == this.pageGraphicsForeground)
				{
					if (value == null)
					{
						this.pageGraphicsCurrent = this.pageGraphicsBackground;
						this.pageGraphicsForeground = null;
					}
				}
			}
		}

		/// <summary>
		/// Gets or sets the rectangle, expressed in default user space units, of the the boundaries of the physical medium on which the page shall be displayed or printed.
		/// </summary>
		public PdfStandardRectangle MediaBox
		{
			get
			{
				return this.mediaBoxPrivate;
			}

			set
			{
				if (value == null)
				{
					throw new ArgumentNullException(nameof(MediaBox), "MediaBox cannot be null.");
				}

				// The value is written through to /MediaBox only when it differs from the stored
				// rectangle. A null value is rejected before this check.
				if (this.mediaBoxPrivate != value)
				{
					this.mediaBoxPrivate = value;
					ContentStreamContainer[PdfNames.MediaBox] = this.mediaBoxPrivate.CosArray;
				}

				// The clip follows the media box only when there is no crop box, since the crop
				// box takes precedence as the clip.
				if (this.cropBoxPrivate == null)
				{
					if (this.pageGraphicsForeground != null)
					{
						this.pageGraphicsForeground.SetClipRectangle(this.mediaBoxPrivate);
					}

					if (this.pageGraphicsBackground != null)
					{
						this.pageGraphicsBackground.SetClipRectangle(this.mediaBoxPrivate);
					}
				}				
			}
		}

		/// <summary>
		/// Gets the rectangle, expressed in default user space units, defining the visible region of default user space. 
		/// When the page is displayed or printed, its contents shall be clipped (cropped) to this rectangle and then shall be imposed on the output medium in some implementation-defined manner.
		/// </summary>
		public PdfStandardRectangle CropBox => this.cropBoxPrivate;

		/// <summary>
		/// Gets or sets number of degrees by which page should be rotated clockwise when displayed or printed.
		/// Valid values: 0, 90, 180, 270
		/// Default value: 0.
		/// </summary>
		public int Rotation
		{
			get
			{
				// The value may be inherited. It is normalized like the loader does, so 450 reads
				// as 90 and -90 reads as 270.
				PdfCosNumber rotation = PageCoordinates.GetInheritedValue(contentStreamContainer, PdfNames.Rotate) as PdfCosNumber;

				int result = rotation != null ? (int)rotation.Value : 0;	

				result %= 360;	
				if (result < 0)
				{ 
					result += 360;
				}

				return result;
			}

			set
			{
				switch (value)
				{
					case 0: 
					case 90: 
					case 180: 
					case 270:
						break;

					default: 
						throw new ArgumentOutOfRangeException(nameof(Rotation));
				}

				// The comparison uses the normalized inherited value. The new value is written to
				// this page's own /Rotate key, and both layers are re-clipped.
				if (Rotation != value)
				{
					ContentStreamContainer[PdfNames.Rotate] = new PdfCosNumber(value);

					if (this.pageGraphicsForeground != null)
					{
						this.pageGraphicsForeground.SetClipRectangle(this.cropBoxPrivate != null ? this.cropBoxPrivate : this.mediaBoxPrivate);
					}
					
					if (this.pageGraphicsBackground != null)
					{
						this.pageGraphicsBackground.SetClipRectangle(this.cropBoxPrivate != null ? this.cropBoxPrivate : this.mediaBoxPrivate);
					}
				}				
			}
		}

		/// <summary>
		/// Gets collection of Optional Content Group objects.
		/// </summary>
		public PdfOptionalContentGroupCollection OptionalContentGroups => this.pageOptionalContentGroups;

		/// <summary>
		/// Sets position of page graphics relative to the existing page content.
		/// </summary>
		/// <param name="graphicsPosition">A Constant value from <see cref="PdfPageGraphicsPosition"/> enumeration.</param>
		public void SetGraphicsPosition(PdfPageGraphicsPosition graphicsPosition)
		{
			if (this.pageGraphicsForeground != null)
			{
				// OverExistingPageContent selects the background layer, whose streams come after
				// the wrapped content. Any other value selects the foreground layer, whose streams
				// come before it. This call does nothing once the foreground layer is gone.
				this.pageGraphicsCurrent = (graphicsPosition == PdfPageGraphicsPosition.OverExistingPageContent) ? this.pageGraphicsBackground : this.pageGraphicsForeground;
			}
		}
	}
}
