using System;

using JetBrains.Annotations;
using Serilog;

namespace RenveFen.Utilities
{
	/// <summary>
	///     Provides step-by-step logging capability within the Progress&lt;T&gt; model
	///     Just like an ILogger but with a single text output instaed of multiple severities
	/// </summary>
	public class GenericLogStyleProgressUpdate : GenericProgressUpdate
	{
		#region "Fields"

		readonly string messageText;
		readonly GenericEventType messageTypeValue;

		#endregion

		#region "Construction"

		/// <summary>
		///     Creates a new instance of a GenericProgressUpdate. This will contain information about what
		///     has just happened in the task with which it is associated and can be reused in many tasks
		/// </summary>
		/// <param name="message"></param>
		/// <param name="messageType"></param>
		public GenericLogStyleProgressUpdate ( string message, GenericEventType messageType )
		{
			this.messageText = message;
			this.messageTypeValue = messageType;
		}

		#endregion

		#region "Props"

		/// <summary>
		///     Gets the message text associated with the current step
		/// </summary>
		public string Message
		{
			get
			{
				return messageText;
			}
		}
		/// <summary>
		///     Gets the type of message associated with the current step
		/// </summary>
		public GenericEventType MessageType
		{
			get
			{
				return messageTypeValue;
			}
		}

		#endregion

		#region "Logging Methods"

		/// <summary>
		///     Gets an IProgress implementation which does nothing with the supplied progress updates
		///     This will consume the generated progress updates without doing anything with them
		/// </summary>
		[NotNull]
		public static IProgress<GenericLogStyleProgressUpdate> NullLogger
		{
			get
			{
				// Each access builds a new Progress instance that captures the current
				// SynchronizationContext, and its handler discards every update.
				return new Progress<GenericLogStyleProgressUpdate>(update => { });
			}
		}
		/// <summary>
		///     Outputs all progress updates to the log at the severity of their message type
		/// </summary>
		[NotNull]
		public static IProgress<GenericLogStyleProgressUpdate> LogProgressUpdater
		{
			get
			{
				// Progress<T> runs this handler through the SynchronizationContext captured here,
				// or the thread pool if there is none. Log lines are therefore written after
				// Report returns, and without a context their order is not guaranteed.
				return new Progress<GenericLogStyleProgressUpdate>(x =>
						{
							switch (x.MessageType)
							{
								case GenericEventType.Info:
									// Serilog reads the message as a template, so any braces in
									// the text are parsed as placeholders.
									Log.Information(x.Message);
									break;
								case GenericEventType.Warning:
									Log.Warning(x.Message);
									break;
								case GenericEventType.Error:
									Log.Error(x.Message);
									break;
								case GenericEventType.Debug:
									Log.Debug(x.Message);
									break;
								case GenericEventType.Trace:
									Log.Verbose(x.Message);
									break;
								default:
									// Unmapped event types throw on the context that runs the
									// handler, not in the caller of Report.
									throw new ArgumentOutOfRangeException();
							}
						});
			}
		}

		#endregion
	}
}
