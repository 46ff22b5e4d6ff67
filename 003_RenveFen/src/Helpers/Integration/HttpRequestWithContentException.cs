using System;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization;

namespace RenveFen.Helpers.Integration
{
	/// <summary>
	/// Carries the status, reason phrase and body of a failed HTTP response, which
	/// HttpRequestException alone does not expose.
	/// </summary>
	[Serializable]
	public class HttpRequestWithContentException : Exception
	{
		#region Private Fields
		private readonly string content;
		private readonly HttpStatusCode statusCode;
		private readonly string reasonPhrase;
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets the raw HTTP content being returned.
		/// </summary>
		public string ContentAsString
		{
			get
			{
				return this.content;
			}
		}

		/// <summary>
		/// Gets the HTTP status code.
		/// </summary>
		public HttpStatusCode StatusCode
		{
			get
			{
				return this.statusCode;
			}
		}
		/// <summary>
		/// Gets the HTTP reason phrase
		/// </summary>
		public string ReasonPhrase
		{
			get
			{
				return this.reasonPhrase;
			}
		}

		/// <summary>
		/// Gets the underlying HttpRequestException, if present.
		/// </summary>
		public HttpRequestException InnerHttpException
		{
			get
			{
				// The "as" cast yields null when there is no inner exception or it is of another
				// type, so callers must check for null.
				return this.InnerException as HttpRequestException;
			}
        }

		#endregion

		/// <summary>
		/// The message is always the same fixed text, so the status, reason phrase and body are
		/// read from the properties. None of the arguments is checked, so content, reasonPhrase and
		/// inner may each be null.
		/// </summary>
		public HttpRequestWithContentException( HttpStatusCode statusCode, string reasonPhrase, string content, HttpRequestException inner )
			: base( "An exception occurred sending an HTTP request.", inner )
		{
			this.statusCode = statusCode;
			this.reasonPhrase = reasonPhrase;
			this.content = content;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="HttpRequestWithContentException" /> class with serialized data.
		/// </summary>
		/// <param name="info">The <see cref="System.Runtime.Serialization.SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The <see cref="System.Runtime.Serialization.StreamingContext" /> that contains contextual information about the source or destination.</param>
		/// <exception cref="System.ArgumentNullException">The <paramref name="info" /> parameter is null.</exception>
		/// <exception cref="System.Runtime.Serialization.SerializationException">The class name is null or <see cref="System.Exception.HResult" /> is zero (0).</exception>
		protected HttpRequestWithContentException( SerializationInfo info, StreamingContext context )
			: base( info, context )
		{
		}
	}
}
