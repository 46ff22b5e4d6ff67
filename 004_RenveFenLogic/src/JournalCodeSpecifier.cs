/*
 * Holds an immutable journal identifier made of a code, an optional journal type and an optional
 * calculation item id, and renders it as one underscore-joined string.
 */
namespace RenveFen.Logic
{
	using EnumsNET;
	using RenveFen.Tracer.Serilog.Adapters;

	/// <summary>
	/// Specifies the criteria by which a Journal can be identified.
	/// </summary>
	public readonly struct JournalCodeSpecifier
	{
		private readonly static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(JournalCodeSpecifier));

		private readonly string journalCode;
		private readonly DTCJournalType? journalType;
		private readonly long? calculationItemId;
		public JournalCodeSpecifier(string journalCode, DTCJournalType? journalType, long? calculationItemId)
		{
			using var _ = log.TraceScope(journalCode, journalType, calculationItemId);
			this.journalCode = journalCode;
			this.journalType = journalType;
			this.calculationItemId = calculationItemId;
		}
		/// <summary>
		/// Leaves the calculation item id null, so ToString adds no trailing id part.
		/// </summary>
		public JournalCodeSpecifier(string journalCode, DTCJournalType journalType)
		{
			using var _ = log.TraceScope(journalCode, journalType);
			this.journalCode = journalCode;
			this.journalType = journalType;
			this.calculationItemId = null;
		}

		public string JournalCode { get => journalCode; }
		public DTCJournalType? JournalType { get => journalType; }
		public long? CalculationItemId { get => calculationItemId; }

		public override string ToString()
		{
			using var _ = log.TraceCall();

			// A null code becomes empty, so the result can begin with an underscore.
			var id = JournalCode ?? "";
			// The type part is the member's Description text via EnumsNET; code "AB", a type
			// described "X" and id 7 give "AB_X_7".
			if (JournalType.HasValue) id += $"_{JournalType.Value.AsString(EnumsNET.EnumFormat.Description)}";
			if (CalculationItemId.HasValue) id += $"_{CalculationItemId}";

			using var __ = log.TraceReturn(id);

			return id;
		}
	}
}
