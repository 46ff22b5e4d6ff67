/*
 * A Grid whose only change is the XML element name "gl", passed through the protected Grid
 * constructor.
 */
using System.Xml.Serialization;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.Grid
{
	public class GridLeft : Grid
	{
		public GridLeft()
			: base("gl")
		{
			log.TraceEnter();
			log.TraceLeave();
		}
		static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(GridLeft));
	}
}
