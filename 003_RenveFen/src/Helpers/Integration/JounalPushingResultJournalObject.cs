/*
 * Holds, read-only after construction, one DoubleLegJournalObject together with the outcome of
 * pushing it: a result text, a success flag, extra view data and an untyped data object.
 */
using System.Collections.Generic;

namespace RenveFen.Helpers.Integration
{
	public class JounalPushingResultJournalObject
	{
		private readonly DoubleLegJournalObject journalObject;
		private readonly string result;
		private readonly bool isSuccessful;
		private readonly IReadOnlyDictionary<string, string> additionalViewData;
		private readonly object data;

		public DoubleLegJournalObject JournalObject
		{
			get
			{
				return this.journalObject;
			}
		}

		public string Result
		{
			get
			{
				return this.result;
			}
		}

		public bool IsSuccessful
		{
			get
			{
				return this.isSuccessful;
			}
		}

		public IReadOnlyDictionary<string, string> AdditionalViewData
		{
			get
			{
				return this.additionalViewData;
			}
		}

		public object Data
		{
			get
			{
				return this.data;
			}
		}

		/// <summary>
		/// Arguments are stored as given, with no null checks, and the dictionary and data object
		/// keep the caller's references; note that result and isSuccessful come last here, after
		/// data.
		/// </summary>
		public JounalPushingResultJournalObject( DoubleLegJournalObject journalObject, IReadOnlyDictionary<string, string> additionalViewData, object data, string result, bool isSuccessful )
		{
			this.journalObject = journalObject;
			this.additionalViewData = additionalViewData;
			this.data = data;
			this.result = result;
			this.isSuccessful = isSuccessful;
		}
	}
}
