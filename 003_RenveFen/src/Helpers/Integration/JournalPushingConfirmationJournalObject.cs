/*
 * Holds, read-only after construction, one DoubleLegJournalObject with extra view data and an
 * untyped data object, without any result or success flag.
 */
using System.Collections.Generic;

namespace RenveFen.Helpers.Integration
{
	public class JournalPushingConfirmationJournalObject
	{
		private readonly DoubleLegJournalObject journalObject;
		private readonly IReadOnlyDictionary<string, string> additionalViewData;
		private readonly object data;

		public DoubleLegJournalObject JournalObject
		{
			get
			{
				return this.journalObject;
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
		/// Arguments are stored as given, with no null checks; the dictionary and data object keep
		/// the caller's references.
		/// </summary>
		public JournalPushingConfirmationJournalObject( DoubleLegJournalObject journalObject, IReadOnlyDictionary<string, string> additionalViewData, object data )
		{
			this.journalObject = journalObject;
			this.additionalViewData = additionalViewData;
			this.data = data;
		}
	}
}
