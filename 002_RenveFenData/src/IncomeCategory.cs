/*
 * Holds an income category's code, description and sequence number under the element name
 * "incCat", and shows only its code as text.
 */
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Data
{
	/// ------------------------------------------------------------------------
	/// <summary>
	///     Contains details of an Income Category.
	/// </summary>
	/// ------------------------------------------------------------------------
	public class IncomeCategory : XmlObject
	{
		public IncomeCategory()
		: base("incCat")
		{
		}

		private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(IncomeCategory));

		public int ID;

		public string Code;

		public string Description;

		public int Sequence;

		public override string ToString()
		{
			// Description and Sequence are left out, so two categories that share a code print the
			// same.
			return Code;
		}
	}
}
