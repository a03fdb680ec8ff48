/*
 * Stored record for a shared document, kept in the SharedDocuments table with Id as primary key,
 * plus rules that sort it into attachable, mandatory and web-link kinds. A document with a Url but
 * no Name counts as a web link, and WeblinkFillable narrows that to links carrying both
 * placeholders. AttachableDocument accepts three template kinds and fillable links.
 * AttachableMandatoryDocument accepts five template kinds but drops fillable links.
 */
using System;
using VelnoVel.Core.Net.Http.Formatting;
using VelnoVel.Mobile.Core.Models;
using SQLite;
using System.Linq;
using System.IO;

namespace VelnoVel.Mobile.WorkManager.Models
{
	[Table("SharedDocuments")]
	public class SharedDocument : Entity, IHttpVersionEntity, IMobileDocument
	{
		private string _code;
		private int? _contentVersion;
		private string _description;
		private long? _fileId;
		private int? _id;
		private ExpressFeedbackDocumentMandatoryOption _mandatory;
		private string _name;
		private long? _serverId;
		private long? _serverStandardDocumentId;
		private long? _size;
		private TemplateOption _templateOption;
		private string _url;
		private int _userProfileConnectionId;
		private int _version;
		private string _waiverDescription;

		public int Version
		{
			get => _version;
			set => SetProperty(ref _version, value);
		}

		/// <summary>
		/// Marked Ignore so it is not stored as a column. Path.GetExtension gives ".pdf" for
		/// "report.pdf", an empty string for a name with no extension, and null for a null Name.
		/// </summary>
		[Ignore]
		public string Extension => Path.GetExtension(Name);

		public string Name
		{
			get => _name;
			set
			{
				SetProperty(ref _name, value);
				// Extension is computed from Name, so a change notification for it is raised here
				// as well. Without it, anything watching Extension would miss a rename.
				OnPropertyChanged(nameof(Extension));
			}
		}

		public string Url
		{
			get => _url;
			set => SetProperty(ref _url, value);
		}

		public string Code
		{
			get => _code;
			set => SetProperty(ref _code, value);
		}

		public int? ContentVersion
		{
			get => _contentVersion;
			set => SetProperty(ref _contentVersion, value);
		}

		public string Description
		{
			get => _description;
			set => SetProperty(ref _description, value);
		}

		public long? FileId
		{
			get => _fileId;
			set => SetProperty(ref _fileId, value);
		}

		[PrimaryKey]
		public int? Id
		{
			get => _id;
			set => SetProperty(ref _id, value);
		}

		public ExpressFeedbackDocumentMandatoryOption Mandatory
		{
			get => _mandatory;
			set => SetProperty(ref _mandatory, value);
		}

		public long? ServerId
		{
			get => _serverId;
			set => SetProperty(ref _serverId, value);
		}

		/// <summary>
		/// Definition pertains to the server's Documentation model not its FileStore model.
		/// </summary>
		public long? ServerStandardDocumentId
		{
			get => _serverStandardDocumentId;
			set => SetProperty(ref _serverStandardDocumentId, value);
		}

		public long? Size
		{
			get => _size;
			set => SetProperty(ref _size, value);
		}

		public TemplateOption TemplateOption
		{
			get => _templateOption;
			set => SetProperty(ref _templateOption, value);
		}

		/// <summary>
		/// Unlike the lookup models, this id is a plain int, so an unset value reads as 0.
		/// </summary>
		public int UserProfileConnectionId
		{
			get => _userProfileConnectionId;
			set => SetProperty(ref _userProfileConnectionId, value);
		}

		public string WaiverDescription
		{
			get => _waiverDescription;
			set => SetProperty(ref _waiverDescription, value);
		}

		/// <summary>
		/// Broad filter on the attachable DocTypes
		/// </summary>
		public bool AttachableDocument()
		{
			return //valid ts
				TemplateOption == TemplateOption.WorkOrderTemplate || TemplateOption == TemplateOption.WorkTaskTemplate || TemplateOption ==
				TemplateOption.WorkTaskSpareTemplate ||
				//weblink
				WeblinkFillable();
		}

		/// <summary>
		/// Broad filter on the attachable DocTypes tht must be completed by user
		/// </summary>
		public bool AttachableMandatoryDocument()
		{
			return (TemplateOption == TemplateOption.WorkOrderTemplate || TemplateOption == TemplateOption.WorkTaskTemplate || TemplateOption == TemplateOption.WorkTaskSpareTemplate ||
					TemplateOption == TemplateOption.SignOff || TemplateOption == TemplateOption.Supporting) && !WeblinkFillable(); //exclude filled in on-screen
		}

		/// <summary>
		/// e.g. a web link ending in /{AutoLoginToken}/{WorkOrderId}
		/// </summary>
		public bool WeblinkFillable()
		{
			// WeblinkOnly runs first and ensures Url is non-empty, so the Contains calls never see
			// null. The placeholders may sit anywhere in Url, and the checks are case-sensitive.
			return WeblinkOnly() && Url.Contains("{AutoLoginToken}") && Url.Contains("{WorkOrderId}");
		}

		public bool WeblinkOnly()
		{
			// A non-empty Name makes the document count as a file even when Url is also set.
			return !string.IsNullOrEmpty(Url) && string.IsNullOrEmpty(Name);
		}
	}
}
