/*
 * A Grid whose only change is the XML element name "gr", passed through the protected Grid
 * constructor.
 */
using System.Xml.Serialization;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Data.Grid
{
	public class GridRight : Grid
	{
		public GridRight()
			: base("gr")
		{
			log.TraceEnter();
			log.TraceLeave();
		}
		static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(GridRight));
	}
}
