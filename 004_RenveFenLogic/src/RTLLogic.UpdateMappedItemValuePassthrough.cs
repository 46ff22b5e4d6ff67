/*
 * Forwards a value update for one mapped item to UpdateCellValuePassthrough, but only when that
 * item's CreatedByUserID is nonzero, and reports whether it did so. The remaining code is tracing
 * through the class's shared logger. It records entry with all sixteen arguments, any exception,
 * and the return value. When tracing is on at entry, it also times the call with Stopwatch
 * timestamps. Every parameter except the rtlItem check and the value are passed straight through.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Diagnostics;

using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
	public static partial class RTLLogic
	{
        /// <summary>
        /// A static field, so one logger instance serves every call and every member of this
        /// partial class.
        /// </summary>
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(RTLLogic));

        /// <summary>
        /// Returns true only when rtlItem.CreatedByUserID is nonzero and UpdateCellValuePassthrough
        /// returns without throwing. Otherwise it returns false or rethrows. A null rtlItem throws
        /// inside the try, so it is traced and then rethrown.
        /// </summary>
        internal static bool UpdateMappedItemValuePassthrough(IRenveFenDbContext db, 
            int taxPeriodId,
            RTLOBHeader obRTL, 
            RTLItem rtlItem, 
            RTLItem obItem, 
            CalculationGroup itemCalcGroup, 
            CalculationItem itemCalcItem, 
            TaxYear currentYear, 
            TaxYear valueYear, 
            TaxYear lastAcceptedYear,
            TaxJournalHeader journalHeader, IEnumerable<TaxJournalItem> journalItems, 
            IEnumerable<CompanyJournal> companyJournals, 
            int decimalPlaces,
            decimal value, 
            LockInfo lockInfo)
        {
            #region Entry
            // Stays 0 when entry tracing is skipped, and the leave calls below pass it unchanged.
            long methodStartTicks = 0L;
            // Names and values are parallel arrays: entry i of paramNames labels entry i of
            // paramValues, so both must keep the same order and count.
            string[] paramNames = new string[16]
            {
                "db",
                "taxPeriodId",
                "obRTL",
                "rtlItem",
                "obItem",
                "itemCalcGroup",
                "itemCalcItem",
                "currentYear",
                "valueYear",
                "lastAcceptedYear",
                "journalHeader",
                "journalItems",
                "companyJournals",
                "decimalPlaces",
                "value",
                "lockInfo"
            };
            object[] paramValues = new object[16]
            {
                db,
                taxPeriodId,
                obRTL,
                rtlItem,
                obItem,
                itemCalcGroup,
                itemCalcItem,
                currentYear,
                valueYear,
                lastAcceptedYear,
                journalHeader,
                journalItems,
                companyJournals,
                decimalPlaces,
                value,
                lockInfo
            };
            // The entry, exception and return paths each build the same traceLevel attribute with
            // value "2".
            Tuple<string, string>[] levelAttributes = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") };
            // The signature string is repeated verbatim in all four logger calls and must stay
            // identical in each of them.
            if (logger.ShouldTrace("UpdateMappedItemValuePassthrough(IRenveFenDbContext, Int32, RTLOBHeader, RTLItem, RTLItem, CalculationGroup, CalculationItem, TaxYear, TaxYear, TaxYear, TaxJournalHeader, IEnumerable`1, IEnumerable`1, Int32, Decimal, LockInfo)", levelAttributes, paramNames, paramValues))
            {
                logger.TraceEnter("UpdateMappedItemValuePassthrough(IRenveFenDbContext, Int32, RTLOBHeader, RTLItem, RTLItem, CalculationGroup, CalculationItem, TaxYear, TaxYear, TaxYear, TaxJournalHeader, IEnumerable`1, IEnumerable`1, Int32, Decimal, LockInfo)", levelAttributes, paramNames, paramValues);
                methodStartTicks = Stopwatch.GetTimestamp();
            }
            #endregion
            // The default of false is the result when the item is skipped.
            bool passTranslation = false;
            try
            {
                // For example, CreatedByUserID 0 skips the update and returns false, while 17
                // forwards it and returns true.
                if (rtlItem.CreatedByUserID != 0)
                {
                    // The argument order differs from this method's own: rtlItem comes before
                    // taxPeriodId, and three string.Empty arguments follow value.
                    UpdateCellValuePassthrough(db, rtlItem, taxPeriodId, value, string.Empty, string.Empty, string.Empty, obRTL, obItem, itemCalcGroup, itemCalcItem, currentYear, valueYear, lastAcceptedYear, journalHeader, journalItems, companyJournals, decimalPlaces, lockInfo);
                    // Set only after the call returns, so a throwing update never reaches the true
                    // result.
                    passTranslation = true;
                }
            }
            #region Catch
            catch (System.Exception ex)
            {
                // "$exception" is the label under which the caught exception is handed to the
                // logger.
                string[] exceptionNames = new string[1] { "$exception" };
                object[] exceptionValues = new object[1] { ex };
                Tuple<string, string>[] exceptionLevelAttributes = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") };
                if (logger.ShouldTrace("UpdateMappedItemValuePassthrough(IRenveFenDbContext, Int32, RTLOBHeader, RTLItem, RTLItem, CalculationGroup, CalculationItem, TaxYear, TaxYear, TaxYear, TaxJournalHeader, IEnumerable`1, IEnumerable`1, Int32, Decimal, LockInfo)", exceptionLevelAttributes, exceptionNames, exceptionValues))
                    logger.TraceLeave("UpdateMappedItemValuePassthrough(IRenveFenDbContext, Int32, RTLOBHeader, RTLItem, RTLItem, CalculationGroup, CalculationItem, TaxYear, TaxYear, TaxYear, TaxJournalHeader, IEnumerable`1, IEnumerable`1, Int32, Decimal, LockInfo)", exceptionLevelAttributes, methodStartTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                // A bare throw rethrows the same exception with its original stack trace, so
                // callers see the failure from UpdateCellValuePassthrough itself.
                throw;
            }
            #endregion
            #region Return
            // A null name marks the single traced value as the return value rather than a
            // parameter.
            string[] returnNames = new string[1] { null };
            object[] returnValues = new object[1] { passTranslation };
            Tuple<string, string>[] returnLevelAttributes = new Tuple<string, string>[1] { Tuple.Create("traceLevel", "2") };
            if (logger.ShouldTrace("UpdateMappedItemValuePassthrough(IRenveFenDbContext, Int32, RTLOBHeader, RTLItem, RTLItem, CalculationGroup, CalculationItem, TaxYear, TaxYear, TaxYear, TaxJournalHeader, IEnumerable`1, IEnumerable`1, Int32, Decimal, LockInfo)", returnLevelAttributes, returnNames, returnValues))
                logger.TraceLeave("UpdateMappedItemValuePassthrough(IRenveFenDbContext, Int32, RTLOBHeader, RTLItem, RTLItem, CalculationGroup, CalculationItem, TaxYear, TaxYear, TaxYear, TaxJournalHeader, IEnumerable`1, IEnumerable`1, Int32, Decimal, LockInfo)", returnLevelAttributes, methodStartTicks, Stopwatch.GetTimestamp(), returnNames, returnValues);
            return passTranslation;
            #endregion
        }
    }
}
