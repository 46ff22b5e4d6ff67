namespace RenveFen.Data;

using System;

using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

/// <summary>
/// One row maps an estimation type and calculation group, optionally narrowed to a single item, to
/// a line mode.
/// </summary>
public class ProvRTCLineMode : XmlObject {

   #region tracing

   private static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(ProvRTCLineMode));

   #endregion tracing

   #region public fields

   /// <summary>
   /// Unique numeric key
   /// </summary>
   public long ID;
   public int EstimationTypeID;
   public string EstimationTypeCode;
   public int CalculationGroupID;
   /// <summary>
   /// Null means the row is not tied to a single calculation item.
   /// </summary>
   public long? CalculationItemID;
   public string LineMode;
   #endregion public fields

   #region constructor/finalizer

   /// <summary>
   /// Initializes a new instance of the <see cref="ProvRTCLineMode"/> class.
   /// </summary>
   public ProvRTCLineMode()
      : base("provRTCLM") {
      using (log.TraceMethodScope()) {
      }
   }
   #endregion constructor/finalizer

   #region object overrides

   #region ToString()
   /// <summary>
   /// Returns a <see cref="System.String" /> that represents this instance.
   /// </summary>
   /// <returns>
   /// A <see cref="System.String" /> that represents this instance.
   /// </returns>
   public override string ToString() {
      using (log.TraceMethodScope("ToString()", ("traceLevel", "4"))) {
         // The item is printed in brackets only when present, for example "CODE : 12(345) : MODE"
         // or "CODE : 12 : MODE". A null code or mode prints as empty text.
         return string.Format("{0} : {1}{2} : {3}",
            EstimationTypeCode,
            CalculationGroupID,
            CalculationItemID.HasValue ? $"({CalculationItemID.Value})" : string.Empty,
            LineMode
         );
      }
   }
   #endregion ToString()

   #endregion object overrides
}
