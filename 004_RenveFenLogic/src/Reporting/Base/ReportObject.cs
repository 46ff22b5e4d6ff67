/*
 * Base report object that carries a collection of metadata objects keyed by type.
 */
using System.Collections.Generic;

namespace RenveFen.Logic.Reporting.Base
{
	public class ReportObject
	{
		#region Properties

		private readonly KeyedByTypeCollection<object> metaData;
		public KeyedByTypeCollection<object> MetaData => metaData;

		#endregion
		#region Constructors

		public ReportObject(params object[] metaData)
		{
			// A null params array yields an empty collection instead.
			this.metaData = new KeyedByTypeCollection<object>(metaData ?? new object[0]);
		}

		#endregion
	}
}
