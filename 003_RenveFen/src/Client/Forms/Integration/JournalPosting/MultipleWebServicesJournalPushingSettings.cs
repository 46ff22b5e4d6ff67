/*
 * Holds the settings for every web service that journals are pushed to, as one list. Each property
 * access opens a logger method scope, and the setter records the value it was given.
 */
using System.Collections.Generic;
using Serilog.Events;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms.Integration.JournalPosting
{
	public class MultipleWebServicesJournalPushingSettings
	{
		private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(MultipleWebServicesJournalPushingSettings));

		private IList<WebServiceJournalPushingSettings> _webServiceJournalPushingSettings;

		public IList<WebServiceJournalPushingSettings> WebServiceJournalPushingSettings
		{
			get
			{
				using var methodScope = logger.BeginMemberMethodScope();
				return this._webServiceJournalPushingSettings;
			}
			set
			{
				using var methodScope = logger.BeginMemberMethodScope(("value", value));
				this._webServiceJournalPushingSettings = value;
			}
		}

		public MultipleWebServicesJournalPushingSettings()
		{
			// Starting with an empty List lets callers add entries at once without checking for
			// null.
			this.WebServiceJournalPushingSettings = new List<WebServiceJournalPushingSettings>();
		}
	}
}
