/*
 * Holds the inputs for one accrual calculation: database context, lock information, header and
 * group ids, tax period, company, exchange rate, tax rate, a header item and a list of items. The
 * constructor fills all of them at once. Each property only reads or writes its backing field, but
 * wraps that access in the same tracing sequence: ask the shared static logger whether to trace,
 * record entry and a Stopwatch timestamp, perform the access, then record leave with both
 * timestamps and either the value or a caught exception, which is rethrown. Because the
 * constructor assigns through those traced setters, building one instance can produce an
 * entry/leave pair for each assignment. After construction, only ExchangeRate and TaxRate can be
 * changed by callers, since every other setter is private.
 */
using System;
using System.Collections.Generic;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using Company = RenveFen.Framework.Model.Entities.Company;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;

namespace RenveFen.Logic.Calculations.Accrual.Calculation
{
  /// <summary>
  /// Has no members besides the constructor and the traced property accessors, so its state changes
  /// only through construction or the two public setters.
  /// </summary>
  public class CTCCalculation
  {
    /// <summary>
    /// One logger for the whole type, created when the type is initialised and shared by every
    /// instance. Every accessor and the constructor pass it their own accessor name plus a
    /// one-entry tuple array with the key "traceLevel" and the value "3".
    /// </summary>
    private static readonly RenveFen.Tracer.Serilog.Adapters.LoggerAdapter Log = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CTCCalculation));

    /// <summary>
    /// Backing field for Db. Like the other fields, it is reached only through its traced property,
    /// including from the constructor.
    /// </summary>
    private IRenveFenDbContext _db;

    /// <summary>
    /// Backing field for LockInfo. It is stored as given, with no null check.
    /// </summary>
    private LockInfo _lockInfo;

    /// <summary>
    /// Backing field for CalculationGroupId. It holds 0 until the constructor assigns it.
    /// </summary>
    private int _calculationGroupId;

    /// <summary>
    /// Backing field for CalcHeaderId. It is assigned in the constructor before CalculationGroupId,
    /// and both are stored as given with no range check.
    /// </summary>
    private int _calcHeaderId;

    /// <summary>
    /// Backing field for TaxPeriod. It is the last value the constructor stores, so it is still
    /// null while the earlier assignments run.
    /// </summary>
    private TaxPeriod _taxPeriod;

    /// <summary>
    /// Backing field for Company. Its type is the entity class picked by the Company alias in the
    /// using directives.
    /// </summary>
    private Company _company;

    /// <summary>
    /// Backing field for ExchangeRate. Its property has a public setter, so callers can replace it
    /// after construction.
    /// </summary>
    private ExchangeRate _exchangeRate;

    /// <summary>
    /// Backing field for TaxRate. It starts as a copy of taxPeriod.TaxRate, but because TaxRate has
    /// a public setter it can later differ from TaxPeriod.TaxRate.
    /// </summary>
    private decimal _taxRate;

    /// <summary>
    /// Backing field for HeaderItem. It is kept separately from the item list and is not checked
    /// for membership in it.
    /// </summary>
    private CTCItem _headerItem;

    /// <summary>
    /// Backing field for AllItems. The constructor first sets it to a new empty list and then
    /// overwrites it with the caller's list reference.
    /// </summary>
    private List<CTCItem> _allItems;

    /// <summary>
    /// The getter calls ShouldTrace once before the read and once after it. Only when the first
    /// check passes does it log entry and take a start timestamp; otherwise d stays 0, and that 0
    /// is the start time TraceLeave receives if the later check passes. The field is read into r
    /// inside try, then passed as a result with a null name before being returned.
    /// </summary>
    public IRenveFenDbContext Db { get { System.Tuple<String,String>[] c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; Int64 d = 0; if (Log.ShouldTrace("get_Db()",c)) { Log.TraceEnter("get_Db()",c); d = System.Diagnostics.Stopwatch.GetTimestamp(); } IRenveFenDbContext r; String[] a; Object[] b; try { r = _db; } catch (Exception e) { a = new String[1]{"$exception"}; b = new Object[1]{e}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("get_Db()",c,a,b)) { Log.TraceLeave("get_Db()",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } throw; } a = new String[1]{null}; b = new Object[1]{r}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("get_Db()",c,a,b)) { Log.TraceLeave("get_Db()",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } return r; } private set { String[] a = new String[1]{"value"}; Object[] b = new Object[1]{value}; System.Tuple<String,String>[] c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; Int64 d = 0; if (Log.ShouldTrace("set_Db(IRenveFenDbContext)",c,a,b)) { Log.TraceEnter("set_Db(IRenveFenDbContext)",c,a,b); d = System.Diagnostics.Stopwatch.GetTimestamp(); } try { _db = value; } catch (Exception e) { a = new String[1]{"$exception"}; b = new Object[1]{e}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("set_Db(IRenveFenDbContext)",c,a,b)) { Log.TraceLeave("set_Db(IRenveFenDbContext)",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } throw; } c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("set_Db(IRenveFenDbContext)",c)) { Log.TraceLeave("set_Db(IRenveFenDbContext)",c,d,System.Diagnostics.Stopwatch.GetTimestamp()); } } }

    /// <summary>
    /// In the setter, the incoming value is passed under the name "value" to both ShouldTrace and
    /// TraceEnter. A normal leave passes only the two timestamps and no arguments. A caught
    /// exception is logged under "$exception" and rethrown with a bare throw, which keeps its
    /// original stack trace.
    /// </summary>
    public LockInfo LockInfo { get { System.Tuple<String,String>[] c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; Int64 d = 0; if (Log.ShouldTrace("get_LockInfo()",c)) { Log.TraceEnter("get_LockInfo()",c); d = System.Diagnostics.Stopwatch.GetTimestamp(); } LockInfo r; String[] a; Object[] b; try { r = _lockInfo; } catch (Exception e) { a = new String[1]{"$exception"}; b = new Object[1]{e}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("get_LockInfo()",c,a,b)) { Log.TraceLeave("get_LockInfo()",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } throw; } a = new String[1]{null}; b = new Object[1]{r}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("get_LockInfo()",c,a,b)) { Log.TraceLeave("get_LockInfo()",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } return r; } private set { String[] a = new String[1]{"value"}; Object[] b = new Object[1]{value}; System.Tuple<String,String>[] c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; Int64 d = 0; if (Log.ShouldTrace("set_LockInfo(LockInfo)",c,a,b)) { Log.TraceEnter("set_LockInfo(LockInfo)",c,a,b); d = System.Diagnostics.Stopwatch.GetTimestamp(); } try { _lockInfo = value; } catch (Exception e) { a = new String[1]{"$exception"}; b = new Object[1]{e}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("set_LockInfo(LockInfo)",c,a,b)) { Log.TraceLeave("set_LockInfo(LockInfo)",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } throw; } c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("set_LockInfo(LockInfo)",c)) { Log.TraceLeave("set_LockInfo(LockInfo)",c,d,System.Diagnostics.Stopwatch.GetTimestamp()); } } }

    /// <summary>
    /// Private setter, so only the constructor assigns it. New tuple and argument arrays are built
    /// for each ShouldTrace call, so every access allocates whether or not tracing is on.
    /// </summary>
    public int CalculationGroupId { get { System.Tuple<String,String>[] c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; Int64 d = 0; if (Log.ShouldTrace("get_CalculationGroupId()",c)) { Log.TraceEnter("get_CalculationGroupId()",c); d = System.Diagnostics.Stopwatch.GetTimestamp(); } int r; String[] a; Object[] b; try { r = _calculationGroupId; } catch (Exception e) { a = new String[1]{"$exception"}; b = new Object[1]{e}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("get_CalculationGroupId()",c,a,b)) { Log.TraceLeave("get_CalculationGroupId()",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } throw; } a = new String[1]{null}; b = new Object[1]{r}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("get_CalculationGroupId()",c,a,b)) { Log.TraceLeave("get_CalculationGroupId()",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } return r; } private set { String[] a = new String[1]{"value"}; Object[] b = new Object[1]{value}; System.Tuple<String,String>[] c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; Int64 d = 0; if (Log.ShouldTrace("set_CalculationGroupId(Int32)",c,a,b)) { Log.TraceEnter("set_CalculationGroupId(Int32)",c,a,b); d = System.Diagnostics.Stopwatch.GetTimestamp(); } try { _calculationGroupId = value; } catch (Exception e) { a = new String[1]{"$exception"}; b = new Object[1]{e}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("set_CalculationGroupId(Int32)",c,a,b)) { Log.TraceLeave("set_CalculationGroupId(Int32)",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } throw; } c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("set_CalculationGroupId(Int32)",c)) { Log.TraceLeave("set_CalculationGroupId(Int32)",c,d,System.Diagnostics.Stopwatch.GetTimestamp()); } } }

    /// <summary>
    /// The int result is boxed into the object array b on every read, because that array is built
    /// before the leave check rather than only when tracing is enabled.
    /// </summary>
    public int CalcHeaderId { get { System.Tuple<String,String>[] c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; Int64 d = 0; if (Log.ShouldTrace("get_CalcHeaderId()",c)) { Log.TraceEnter("get_CalcHeaderId()",c); d = System.Diagnostics.Stopwatch.GetTimestamp(); } int r; String[] a; Object[] b; try { r = _calcHeaderId; } catch (Exception e) { a = new String[1]{"$exception"}; b = new Object[1]{e}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("get_CalcHeaderId()",c,a,b)) { Log.TraceLeave("get_CalcHeaderId()",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } throw; } a = new String[1]{null}; b = new Object[1]{r}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("get_CalcHeaderId()",c,a,b)) { Log.TraceLeave("get_CalcHeaderId()",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } return r; } private set { String[] a = new String[1]{"value"}; Object[] b = new Object[1]{value}; System.Tuple<String,String>[] c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; Int64 d = 0; if (Log.ShouldTrace("set_CalcHeaderId(Int32)",c,a,b)) { Log.TraceEnter("set_CalcHeaderId(Int32)",c,a,b); d = System.Diagnostics.Stopwatch.GetTimestamp(); } try { _calcHeaderId = value; } catch (Exception e) { a = new String[1]{"$exception"}; b = new Object[1]{e}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("set_CalcHeaderId(Int32)",c,a,b)) { Log.TraceLeave("set_CalcHeaderId(Int32)",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } throw; } c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("set_CalcHeaderId(Int32)",c)) { Log.TraceLeave("set_CalcHeaderId(Int32)",c,d,System.Diagnostics.Stopwatch.GetTimestamp()); } } }

    /// <summary>
    /// Read before the constructor finishes, this returns null, because TaxPeriod is stored after
    /// every other value. TaxRate is copied from the incoming period earlier in the constructor.
    /// </summary>
    public TaxPeriod TaxPeriod { get { System.Tuple<String,String>[] c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; Int64 d = 0; if (Log.ShouldTrace("get_TaxPeriod()",c)) { Log.TraceEnter("get_TaxPeriod()",c); d = System.Diagnostics.Stopwatch.GetTimestamp(); } TaxPeriod r; String[] a; Object[] b; try { r = _taxPeriod; } catch (Exception e) { a = new String[1]{"$exception"}; b = new Object[1]{e}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("get_TaxPeriod()",c,a,b)) { Log.TraceLeave("get_TaxPeriod()",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } throw; } a = new String[1]{null}; b = new Object[1]{r}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("get_TaxPeriod()",c,a,b)) { Log.TraceLeave("get_TaxPeriod()",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } return r; } private set { String[] a = new String[1]{"value"}; Object[] b = new Object[1]{value}; System.Tuple<String,String>[] c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; Int64 d = 0; if (Log.ShouldTrace("set_TaxPeriod(TaxPeriod)",c,a,b)) { Log.TraceEnter("set_TaxPeriod(TaxPeriod)",c,a,b); d = System.Diagnostics.Stopwatch.GetTimestamp(); } try { _taxPeriod = value; } catch (Exception e) { a = new String[1]{"$exception"}; b = new Object[1]{e}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("set_TaxPeriod(TaxPeriod)",c,a,b)) { Log.TraceLeave("set_TaxPeriod(TaxPeriod)",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } throw; } c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("set_TaxPeriod(TaxPeriod)",c)) { Log.TraceLeave("set_TaxPeriod(TaxPeriod)",c,d,System.Diagnostics.Stopwatch.GetTimestamp()); } } }

    /// <summary>
    /// Private setter, assigned once by the constructor. The getter returns the stored reference
    /// itself, so changes made through it affect this object's Company.
    /// </summary>
    public Company Company { get { System.Tuple<String,String>[] c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; Int64 d = 0; if (Log.ShouldTrace("get_Company()",c)) { Log.TraceEnter("get_Company()",c); d = System.Diagnostics.Stopwatch.GetTimestamp(); } Company r; String[] a; Object[] b; try { r = _company; } catch (Exception e) { a = new String[1]{"$exception"}; b = new Object[1]{e}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("get_Company()",c,a,b)) { Log.TraceLeave("get_Company()",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } throw; } a = new String[1]{null}; b = new Object[1]{r}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("get_Company()",c,a,b)) { Log.TraceLeave("get_Company()",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } return r; } private set { String[] a = new String[1]{"value"}; Object[] b = new Object[1]{value}; System.Tuple<String,String>[] c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; Int64 d = 0; if (Log.ShouldTrace("set_Company(Company)",c,a,b)) { Log.TraceEnter("set_Company(Company)",c,a,b); d = System.Diagnostics.Stopwatch.GetTimestamp(); } try { _company = value; } catch (Exception e) { a = new String[1]{"$exception"}; b = new Object[1]{e}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("set_Company(Company)",c,a,b)) { Log.TraceLeave("set_Company(Company)",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } throw; } c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("set_Company(Company)",c)) { Log.TraceLeave("set_Company(Company)",c,d,System.Diagnostics.Stopwatch.GetTimestamp()); } } }

    /// <summary>
    /// Public setter: unlike most properties here, callers may replace the exchange rate after
    /// construction, and each such assignment goes through the same traced enter and leave
    /// sequence.
    /// </summary>
    public ExchangeRate ExchangeRate { get { System.Tuple<String,String>[] c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; Int64 d = 0; if (Log.ShouldTrace("get_ExchangeRate()",c)) { Log.TraceEnter("get_ExchangeRate()",c); d = System.Diagnostics.Stopwatch.GetTimestamp(); } ExchangeRate r; String[] a; Object[] b; try { r = _exchangeRate; } catch (Exception e) { a = new String[1]{"$exception"}; b = new Object[1]{e}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("get_ExchangeRate()",c,a,b)) { Log.TraceLeave("get_ExchangeRate()",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } throw; } a = new String[1]{null}; b = new Object[1]{r}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("get_ExchangeRate()",c,a,b)) { Log.TraceLeave("get_ExchangeRate()",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } return r; } set { String[] a = new String[1]{"value"}; Object[] b = new Object[1]{value}; System.Tuple<String,String>[] c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; Int64 d = 0; if (Log.ShouldTrace("set_ExchangeRate(ExchangeRate)",c,a,b)) { Log.TraceEnter("set_ExchangeRate(ExchangeRate)",c,a,b); d = System.Diagnostics.Stopwatch.GetTimestamp(); } try { _exchangeRate = value; } catch (Exception e) { a = new String[1]{"$exception"}; b = new Object[1]{e}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("set_ExchangeRate(ExchangeRate)",c,a,b)) { Log.TraceLeave("set_ExchangeRate(ExchangeRate)",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } throw; } c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("set_ExchangeRate(ExchangeRate)",c)) { Log.TraceLeave("set_ExchangeRate(ExchangeRate)",c,d,System.Diagnostics.Stopwatch.GetTimestamp()); } } }

    /// <summary>
    /// Public setter, so TaxRate can diverge from the stored period. For example, if the period's
    /// rate is 0.19 and a caller then sets TaxRate to 0.2, TaxRate returns 0.2 while
    /// TaxPeriod.TaxRate still reads 0.19, since nothing here writes back to the period.
    /// </summary>
    public decimal TaxRate { get { System.Tuple<String,String>[] c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; Int64 d = 0; if (Log.ShouldTrace("get_TaxRate()",c)) { Log.TraceEnter("get_TaxRate()",c); d = System.Diagnostics.Stopwatch.GetTimestamp(); } decimal r; String[] a; Object[] b; try { r = _taxRate; } catch (Exception e) { a = new String[1]{"$exception"}; b = new Object[1]{e}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("get_TaxRate()",c,a,b)) { Log.TraceLeave("get_TaxRate()",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } throw; } a = new String[1]{null}; b = new Object[1]{r}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("get_TaxRate()",c,a,b)) { Log.TraceLeave("get_TaxRate()",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } return r; } set { String[] a = new String[1]{"value"}; Object[] b = new Object[1]{value}; System.Tuple<String,String>[] c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; Int64 d = 0; if (Log.ShouldTrace("set_TaxRate(Decimal)",c,a,b)) { Log.TraceEnter("set_TaxRate(Decimal)",c,a,b); d = System.Diagnostics.Stopwatch.GetTimestamp(); } try { _taxRate = value; } catch (Exception e) { a = new String[1]{"$exception"}; b = new Object[1]{e}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("set_TaxRate(Decimal)",c,a,b)) { Log.TraceLeave("set_TaxRate(Decimal)",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } throw; } c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("set_TaxRate(Decimal)",c)) { Log.TraceLeave("set_TaxRate(Decimal)",c,d,System.Diagnostics.Stopwatch.GetTimestamp()); } } }

    /// <summary>
    /// Private setter. The header item is taken as given and is not linked to, added to or looked
    /// up in AllItems.
    /// </summary>
    public CTCItem HeaderItem { get { System.Tuple<String,String>[] c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; Int64 d = 0; if (Log.ShouldTrace("get_HeaderItem()",c)) { Log.TraceEnter("get_HeaderItem()",c); d = System.Diagnostics.Stopwatch.GetTimestamp(); } CTCItem r; String[] a; Object[] b; try { r = _headerItem; } catch (Exception e) { a = new String[1]{"$exception"}; b = new Object[1]{e}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("get_HeaderItem()",c,a,b)) { Log.TraceLeave("get_HeaderItem()",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } throw; } a = new String[1]{null}; b = new Object[1]{r}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("get_HeaderItem()",c,a,b)) { Log.TraceLeave("get_HeaderItem()",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } return r; } private set { String[] a = new String[1]{"value"}; Object[] b = new Object[1]{value}; System.Tuple<String,String>[] c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; Int64 d = 0; if (Log.ShouldTrace("set_HeaderItem(CTCItem)",c,a,b)) { Log.TraceEnter("set_HeaderItem(CTCItem)",c,a,b); d = System.Diagnostics.Stopwatch.GetTimestamp(); } try { _headerItem = value; } catch (Exception e) { a = new String[1]{"$exception"}; b = new Object[1]{e}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("set_HeaderItem(CTCItem)",c,a,b)) { Log.TraceLeave("set_HeaderItem(CTCItem)",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } throw; } c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("set_HeaderItem(CTCItem)",c)) { Log.TraceLeave("set_HeaderItem(CTCItem)",c,d,System.Diagnostics.Stopwatch.GetTimestamp()); } } }

    /// <summary>
    /// The getter returns the live list, so callers can add or remove items without going through
    /// any setter, and those changes are not traced. The setter's trace name uses the List`1 form
    /// for the generic type.
    /// </summary>
    public List<CTCItem> AllItems { get { System.Tuple<String,String>[] c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; Int64 d = 0; if (Log.ShouldTrace("get_AllItems()",c)) { Log.TraceEnter("get_AllItems()",c); d = System.Diagnostics.Stopwatch.GetTimestamp(); } List<CTCItem> r; String[] a; Object[] b; try { r = _allItems; } catch (Exception e) { a = new String[1]{"$exception"}; b = new Object[1]{e}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("get_AllItems()",c,a,b)) { Log.TraceLeave("get_AllItems()",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } throw; } a = new String[1]{null}; b = new Object[1]{r}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("get_AllItems()",c,a,b)) { Log.TraceLeave("get_AllItems()",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } return r; } private set { String[] a = new String[1]{"value"}; Object[] b = new Object[1]{value}; System.Tuple<String,String>[] c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; Int64 d = 0; if (Log.ShouldTrace("set_AllItems(List`1)",c,a,b)) { Log.TraceEnter("set_AllItems(List`1)",c,a,b); d = System.Diagnostics.Stopwatch.GetTimestamp(); } try { _allItems = value; } catch (Exception e) { a = new String[1]{"$exception"}; b = new Object[1]{e}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("set_AllItems(List`1)",c,a,b)) { Log.TraceLeave("set_AllItems(List`1)",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } throw; } c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace("set_AllItems(List`1)",c)) { Log.TraceLeave("set_AllItems(List`1)",c,d,System.Diagnostics.Stopwatch.GetTimestamp()); } } }

    /// <summary>
    /// Takes nine arguments and, if tracing approves, logs all of them by name on entry. It first
    /// gives _allItems an empty list, then assigns each value through the traced setters. Any
    /// exception in that block is logged and rethrown, so no instance is returned. For example, a
    /// null taxPeriod fails at the TaxRate line with a NullReferenceException. No other argument is
    /// checked for null.
    /// </summary>
    public CTCCalculation(IRenveFenDbContext db, LockInfo lockInfo, Int32 calcHeaderId, Int32 calculationGroupId, TaxPeriod taxPeriod, ExchangeRate exchangeRate, CTCItem headerItem, Company company, List<CTCItem> allItems)
    { String[] a = new String[9]{"db","lockInfo","calcHeaderId","calculationGroupId","taxPeriod","exchangeRate","headerItem","company","allItems"}; Object[] b = new Object[9]{db,lockInfo,calcHeaderId,calculationGroupId,taxPeriod,exchangeRate,headerItem,company,allItems}; System.Tuple<String,String>[] c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; Int64 d = 0; if (Log.ShouldTrace(".ctor(IRenveFenDbContext, LockInfo, Int32, Int32, TaxPeriod, ExchangeRate, CTCItem, Company, List`1)",c,a,b)) { Log.TraceEnter(".ctor(IRenveFenDbContext, LockInfo, Int32, Int32, TaxPeriod, ExchangeRate, CTCItem, Company, List`1)",c,a,b); d = System.Diagnostics.Stopwatch.GetTimestamp(); } _allItems = new List<CTCItem>(); try { Db = db;
      // Each of these assignments goes through a private traced setter, so with tracing enabled
      // each one logs its own enter and leave around the field write.
      LockInfo = lockInfo;
      // Stored before CalculationGroupId. Both ids are kept exactly as passed, with 0 and negative
      // values accepted.
      CalcHeaderId = calcHeaderId;
      CalculationGroupId = calculationGroupId;
      // This is the first line that dereferences an argument. With a null taxPeriod it throws
      // after Db, LockInfo, CalcHeaderId and CalculationGroupId have already been assigned, and
      // before TaxPeriod is stored.
      TaxRate = taxPeriod.TaxRate;
      // Stored through the public setter, the same path callers use to change the rate later.
      ExchangeRate = exchangeRate;
      // Stored separately from the list assigned two lines below.
      HeaderItem = headerItem;
      // Stored without validation, so a null company is accepted here.
      Company = company;
      // Replaces the empty list created above with the caller's reference, so this object and the
      // caller share one list instance. A null argument leaves AllItems null.
      AllItems = allItems;
      // Stored last, after TaxRate has already been copied from it, so the period object and the
      // copied rate are set in that order.
      TaxPeriod = taxPeriod; } catch (Exception e) { a = new String[1]{"$exception"}; b = new Object[1]{e}; c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace(".ctor(IRenveFenDbContext, LockInfo, Int32, Int32, TaxPeriod, ExchangeRate, CTCItem, Company, List`1)",c,a,b)) { Log.TraceLeave(".ctor(IRenveFenDbContext, LockInfo, Int32, Int32, TaxPeriod, ExchangeRate, CTCItem, Company, List`1)",c,d,System.Diagnostics.Stopwatch.GetTimestamp(),a,b); } throw; } c = new System.Tuple<String,String>[1]{System.Tuple.Create<String,String>("traceLevel","3")}; if (Log.ShouldTrace(".ctor(IRenveFenDbContext, LockInfo, Int32, Int32, TaxPeriod, ExchangeRate, CTCItem, Company, List`1)",c)) { Log.TraceLeave(".ctor(IRenveFenDbContext, LockInfo, Int32, Int32, TaxPeriod, ExchangeRate, CTCItem, Company, List`1)",c,d,System.Diagnostics.Stopwatch.GetTimestamp()); } }
  }
}
