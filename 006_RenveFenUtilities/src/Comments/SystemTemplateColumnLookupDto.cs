/*
 * Carries one lookup row that pairs a screen code with a numeric column code and its description,
 * identified by ID.
 */
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities.Comments
{
    public class SystemTemplateColumnLookupDto
    {
		private static readonly LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(SystemTemplateColumnLookupDto));

        public int ID;
        public string ScreenCode;
		public string Description;
		public int ColumnCode;
	}
}
