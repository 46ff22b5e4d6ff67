/*
 * Holds a company's name, reference and one tax period (start, end, description and a decimal
 * rate) as plain mutable values with no behaviour beyond storage. Every property accessor wraps
 * its single field read or write in a trace scope from one static logger shared by all instances,
 * tagged with trace level 4. Setters also pass the incoming value to that scope. Nothing checks
 * the values, so a null name, an end before the start or a negative rate are all stored as given.
 */
namespace RenveFen.Data;

using System;
using System.ComponentModel.DataAnnotations;

using RenveFen.Tracer.Serilog.Adapters;

using DataType = System.ComponentModel.DataAnnotations.DataType;

public class CompanyInfo {

   #region tracing

   /// <summary>
   /// Static, so all instances share one logger and creating or reading objects adds no logger
   /// setup per instance.
   /// </summary>
   private static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(CompanyInfo));

   #endregion tracing

   #region private variables

   /// <summary>
   /// Until assigned, the string fields are null, the dates are DateTime.MinValue and the rate is
   /// 0.
   /// </summary>
   private string _Name;
   private string _CompanyReference;
   private DateTime _TaxPeriodStart;
   private DateTime _TaxPeriodEnd;
   private string _TaxPeriodDescription;
   private decimal _TaxPeriodRate;
   #endregion private variables

   #region public properties

   #region Name - Name
   /// <summary>
   /// Gets or Sets the Name - Name.
   /// </summary>
   [DataType(DataType.Text)]
   public string Name {
      get {
         // The return happens inside the using block, so the scope is disposed after the field is
         // read, and it still closes if the caller abandons the result.
         using (log.TraceMethodScope("get_Name()", ("traceLevel", "4"))) {
            return _Name;
         }
      }
      set {
         // The ("value", value) pair hands the new value to the trace scope before the field
         // changes, so the setter's trace shows what was written.
         using (log.TraceMethodScope("set_Name(String)", ("traceLevel", "4"), ("value", value))) {
            _Name = value;
         }
      }
   }
   #endregion Name - Name

   #region CompanyReference - Company Reference
   /// <summary>
   /// Gets or Sets the CompanyReference - Company Reference.
   /// </summary>
   public string CompanyReference {
      get {
         using (log.TraceMethodScope("get_CompanyReference()", ("traceLevel", "4"))) {
            return _CompanyReference;
         }
      }
      set {
         using (log.TraceMethodScope("set_CompanyReference(String)", ("traceLevel", "4"), ("value", value))) {
            _CompanyReference = value;
         }
      }
   }
   #endregion CompanyReference - Company Reference

   #region TaxPeriodStart - Tax Period Start
   /// <summary>
   /// Gets or Sets the TaxPeriodStart - Tax Period Start.
   /// </summary>
   [DataType(DataType.Date)]
   public DateTime TaxPeriodStart {
      get {
         using (log.TraceMethodScope("get_TaxPeriodStart()", ("traceLevel", "4"))) {
            return _TaxPeriodStart;
         }
      }
      // The DataType(Date) attribute only marks how the value is meant to be shown; the setter
      // still keeps the full DateTime, including any time part.
      set {
         using (log.TraceMethodScope("set_TaxPeriodStart(DateTime)", ("traceLevel", "4"), ("value", value))) {
            _TaxPeriodStart = value;
         }
      }
   }
   #endregion TaxPeriodStart - Tax Period Start

   #region TaxPeriodEnd - Tax Period End
   /// <summary>
   /// Gets or Sets the TaxPeriodEnd - Tax Period End.
   /// </summary>
   [DataType(DataType.Date)]
   public DateTime TaxPeriodEnd {
      get {
         using (log.TraceMethodScope("get_TaxPeriodEnd()", ("traceLevel", "4"))) {
            return _TaxPeriodEnd;
         }
      }
      set {
         // TaxPeriodEnd is set separately from TaxPeriodStart, so during an update the two can
         // briefly form an inverted range.
         using (log.TraceMethodScope("set_TaxPeriodEnd(DateTime)", ("traceLevel", "4"), ("value", value))) {
            _TaxPeriodEnd = value;
         }
      }
   }
   #endregion TaxPeriodEnd - Tax Period End

   #region TaxPeriodDescription - Tax Period Description
   /// <summary>
   /// Gets or Sets the TaxPeriodDescription - Tax Period Description.
   /// </summary>
   [DataType(DataType.Text)]
   public string TaxPeriodDescription {
      get {
         using (log.TraceMethodScope("get_TaxPeriodDescription()", ("traceLevel", "4"))) {
            return _TaxPeriodDescription;
         }
      }
      set {
         using (log.TraceMethodScope("set_TaxPeriodDescription(String)", ("traceLevel", "4"), ("value", value))) {
            _TaxPeriodDescription = value;
         }
      }
   }
   #endregion TaxPeriodDescription - Tax Period Description

   #region TaxPeriodRate - Tax Period Rate
   /// <summary>
   /// Gets or Sets the TaxPeriodRate - Tax Period Rate.
   /// </summary>
   public decimal TaxPeriodRate {
      get {
         using (log.TraceMethodScope("get_TaxPeriodRate()", ("traceLevel", "4"))) {
            return _TaxPeriodRate;
         }
      }
      set {
         // Any decimal is accepted here, with no scale or range limit.
         using (log.TraceMethodScope("set_TaxPeriodRate(Decimal)", ("traceLevel", "4"), ("value", value))) {
            _TaxPeriodRate = value;
         }
      }
   }
   #endregion TaxPeriodRate - Tax Period Rate

   #endregion public properties

   #region constructor/finalizer

   /// <summary>
   /// Initializes a new instance of the <see cref="CompanyInfo"/> class.
   /// </summary>
   public CompanyInfo() {
      // The empty scope traces object creation and nothing else; every field keeps its default.
      using (log.TraceMethodScope()) {
      }
   }
   #endregion constructor/finalizer
}
