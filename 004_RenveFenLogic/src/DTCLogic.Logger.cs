/*
 * Gives the partial static DTCLogic class one logger shared by all of its code.
 */
namespace RenveFen.Logic
{
  using RenveFen.Tracer.Serilog.Adapters;

  public static partial class DTCLogic
  {
    /// <summary>
    /// Assigned once when the type initializes, requested with DTCLogic's type.
    /// </summary>
    private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(DTCLogic));
  }
}
