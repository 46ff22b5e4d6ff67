namespace RenveFen.Data;

using System;

using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

/// <summary>
/// Royalty and transitional credit figures are kept as separate refined and unrefined pairs; any
/// new figure needs both halves and a place in ToString.
/// </summary>
public class ProvRTCGlobalValue : XmlObject {

   #region tracing

   /// <summary>
   /// One logger is shared across all instances of this type.
   /// </summary>
   private static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(ProvRTCGlobalValue));

   #endregion tracing

   #region public fields

   /// <summary>
   /// Unique numeric key
   /// </summary>
   public int ID;
   public decimal RoyaltyPctExclMinRefined;
   public decimal RoyaltyPctExclMinUnrefined;
   public decimal RoyaltyPctRefined;
   public decimal RoyaltyPctUnrefined;
   public decimal TransitionalCreditRefined;
   public decimal TransitionalCreditUnrefined;
   public decimal RoyaltyRefined;
   public decimal RoyaltyUnrefined;
   #endregion public fields

   #region constructor/finalizer

   /// <summary>
   /// Initializes a new instance of the <see cref="ProvRTCGlobalValue"/> class.
   /// </summary>
   public ProvRTCGlobalValue()
      : base("provRTCGV") {
      // Only the construction trace happens here; the element name comes from the base constructor
      // call above.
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
         // Placeholders 0 to 3 print the refined figures and 4 to 7 the unrefined figures, each in
         // the order excl-min percent, percent, credit, royalty. Adding a field means renumbering
         // the placeholders.
         return string.Format("Refined: {0}/{1}/{2}/{3}  Unrefined: {4}/{5}/{6}/{7}",
         RoyaltyPctExclMinRefined, RoyaltyPctRefined, TransitionalCreditRefined, RoyaltyRefined,
         RoyaltyPctExclMinUnrefined, RoyaltyPctUnrefined, TransitionalCreditUnrefined, RoyaltyUnrefined);
      }
   }
   #endregion ToString()

   #endregion object overrides
}
