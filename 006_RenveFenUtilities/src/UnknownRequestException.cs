/*
 * Exception that carries a response's contents and integer status code alongside the usual message
 * and inner exception; each public constructor stores both values and read-only accessors expose
 * them.
 */
using System;
using System.Runtime.Serialization;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities
{
	[Serializable]
	public class UnknownRequestException : Exception
	{
		private readonly string	responseContents;
		private readonly int	statusCode;

		static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(UnknownRequestException));

		#region Constructors

		/// <summary>
		/// With no message argument, Message falls back to the default text supplied by
		/// System.Exception.
		/// </summary>
		public UnknownRequestException(string responseContents, int statusCode)
		{
			this.responseContents = responseContents;
			this.statusCode		  = statusCode;
		}

		public UnknownRequestException(string message, string responseContents, int statusCode) : base(message)
		{
			this.responseContents = responseContents;
			this.statusCode		  = statusCode;
		}

		public UnknownRequestException(string message, Exception inner, string responseContents, int statusCode) : base(message, inner)
		{
			this.responseContents = responseContents;
			this.statusCode		  = statusCode;
		}

		/// <summary>
		/// Together with [Serializable], this constructor passes the base exception state to
		/// System.Exception for deserialization.
		/// </summary>
		protected UnknownRequestException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		#endregion

		#region Accessors

		public string ResponseContents => responseContents;

		public int StatusCode => statusCode;

		#endregion
	}
}
