namespace Mivoza.Pdf
{
	/// <summary>
	/// Determines which features of current PDF document will be used. 
	/// Setting to <see langword="false"/> may improve library performance.
	/// </summary>
	public class PdfDocumentFeatures
	{
		/// <summary>
		/// Each public flag is backed by a field set only in the constructor, so a feature set is
		/// fixed once created.
		/// </summary>
		private bool enablePages;
		private bool enablePageGraphics;
		private bool enablePageAnnotations;
		private bool enableDocumentOutline;
		private bool enableDocumentFormFields;
		private bool enableDocumentJavaScriptBlocks;
		private bool enableDocumentFileAttachments;
		private bool enableDocumentNamedDestinations;

		//internal options
		private bool cloneProject;
		private bool printCommand;

		/// <summary>
		/// All flags, including the internal ones, take the single value passed in, so an instance
		/// is either fully enabled or fully disabled; no public setter exists to change one flag
		/// afterwards.
		/// </summary>
		internal PdfDocumentFeatures(bool enableEverything)
		{
			this.enableDocumentFileAttachments = enableEverything;
			this.enableDocumentFormFields = enableEverything;
			this.enableDocumentJavaScriptBlocks = enableEverything;
			this.enableDocumentNamedDestinations = enableEverything;
			this.enableDocumentOutline = enableEverything;
			this.enablePageAnnotations = enableEverything;
			this.enablePageGraphics = enableEverything;			

			//internal features
			this.printCommand = enableEverything;
			this.cloneProject = enableEverything;
			this.enablePages = enableEverything;
		}


		/// <summary>
		/// Gets a value that determines whether library should process pages.
		/// </summary>
		public bool EnablePages => this.enablePages; 

		/// <summary>
		/// Gets a value that determines whether library should process page graphics.
		/// </summary>
		public bool EnablePageGraphics => this.enablePageGraphics; 

		/// <summary>
		/// Gets a value that determines whether library should process page annotations.
		/// </summary>
		public bool EnablePageAnnotations => this.enablePageAnnotations; 

		/// <summary>
		/// Gets a value that determines whether library should process pdf document outlines.
		/// </summary>
		public bool EnableDocumentOutline => this.enableDocumentOutline;

		/// <summary>
		/// Gets a value that determines whether library should process AcroForms (old style pdf forms).
		/// AcroForms should be processed if current document contains forms.
		/// </summary>
		public bool EnableDocumentFormFields => this.enableDocumentFormFields; 

		/// <summary>
		/// Gets a value that determines whether library should process JavaScript blocks. 
		/// </summary>
		public bool EnableDocumentJavaScriptBlocks => this.enableDocumentJavaScriptBlocks;

		/// <summary>
		/// Gets a value that determines whether library should process file attachments.
		/// </summary>
		public bool EnableDocumentFileAttachments => this.enableDocumentFileAttachments;

		/// <summary>
		/// Gets a value that determines whether library should process named destinations.
		/// </summary>
		public bool EnableDocumentNamedDestinations => this.enableDocumentNamedDestinations;


		//internal options
		internal bool CloneProject => this.cloneProject;

		/// <summary>
		/// Mirrors the other flags: true only when the instance was built with everything enabled.
		/// </summary>
		internal bool PrintCommand => this.printCommand;
	}
}
