using RestSharp.Portable;
using System.Globalization;

namespace VelnoVel.Core.Net.Http.Formatting
{
	/// <summary>
	/// Wraps a typed response item with its raw response and the validation notification.
	/// </summary>
	public class HttpItemContainer<T>
	{
		#region Constructors

		public HttpItemContainer()
		{
			Notification = new Notification();
		}
		#endregion Constructors

		#region Properties

		public T Item { get; set; }

		public Notification Notification { get; set; }

		public IRestResponse Response { get; set; }

		#endregion Properties

		#region Public Methods

		/// <summary>
		/// Builds a failed container whose notification names the unexpected content type and the
		/// requested resource.
		/// </summary>
		public static HttpItemContainer<T> UnknownContentType(IRestRequest request, IRestResponse response)
		{
			return new HttpItemContainer<T>
			{
				Response = response,
				Notification = Notification.Failure(string.Format(CultureInfo.InvariantCulture, "Unkown content type '{0}' for Item GET: {1}", response.ContentType, request.Resource))
			};
		}

		/// <summary>
		/// Valid only with a response, a success status and no notification failures.
		/// </summary>
		public bool IsValid()
		{
			return Response != null && Response.IsSuccess && Notification.IsValid();
		}

		public string GetFailureMessage()
		{
			// Default to the message returned in the response - but try to use a notification message/warnings first;
			// only switch to using the response message if we don't have a notification message.
			return Notification.IsValid() ? Response.StatusDescription : Notification.ToString();
		}

		/// <summary>
		/// Returns null when valid. Otherwise it returns the notification text, or the given
		/// message if the notification has nothing to report.
		/// </summary>
		public string ResponseMessage(string badRequestMessage)
		{
			string responseMessage = null;
			if (!IsValid())
			{
				responseMessage = badRequestMessage;

				if (Notification != null && !Notification.IsValid())
					responseMessage = Notification.ToString();
			}
			return responseMessage;
		}
		#endregion Public Methods
	}
}
