/*
 * Gives every part of the partial WorkbookLogic class one shared static logger.
 */
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic;

public static partial class WorkbookLogic
{
	/// <summary>
	/// Requested by the class's type, once, when the class is first initialized.
	/// </summary>
	private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(WorkbookLogic));
}
