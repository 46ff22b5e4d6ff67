using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities.Comments;
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Data.Common;
using System.Threading.Tasks;
using static RenveFen.Utilities.Comments.CommentItemDto;

namespace RenveFen.Logic.Comments
{
    public static partial class CommentsLogic
    {
        static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(CommentsLogic));

        #region Common-Logic

        /// <summary>
        /// Maps a DTC column key to one of the passed figures, so a comment on a DTC cell can be
        /// compared with that cell's current figure. The keys do not follow the parameter order:
        /// -803 is the closing rate and -804 the closing DT, while on the opening side -811 is the
        /// rate and -812 the DT. Any key outside -800 to -812 returns null.
        /// </summary>
        private static decimal? GetDtcValue(string columnKey, decimal closingCa, decimal closingTb, decimal closingTd,
            decimal closingDt, decimal closingRate, decimal movementTd, decimal movementCtc, decimal calculatedOb,
            decimal openingCa, decimal openingTb, decimal openingTd, decimal openingDt, decimal openingRate)
        {
            decimal? value = null;
            switch (columnKey)
            {
                case "-800": value = closingCa; break;
                case "-801": value = closingTb; break;
                case "-802": value = closingTd; break;
                case "-803": value = closingRate; break;
                case "-804": value = closingDt; break;
                case "-805": value = movementTd; break;
                case "-806": value = movementCtc; break;
                case "-807": value = calculatedOb; break;
                case "-808": value = openingCa; break;
                case "-809": value = openingTb; break;
                case "-810": value = openingTd; break;
                case "-811": value = openingRate; break;
                case "-812": value = openingDt; break;
            }

            return value;
        }

        

#if OTHER_VERSION // another copy of this member is built from Comments/CommentsLogic.HasValueChanged.cs
        /// <summary>
        /// True means the stored figure differs from the current one, since each IsXSame result is
        /// negated. Reference entities not listed here, CTC_Prov among them, always report false
        /// and so count as unchanged.
        /// </summary>
        private static async Task<bool> HasValueChanged(IRenveFenDbContext db, CommentStoreItems item)
        {
            switch (item.ReferenceEntity)
            {
                case CTC:
                    return !(await CommentsCoreLogic.IsCTCCommentItemValueSame(db, item));
                case CTL:
                    return !CommentsCoreLogic.IsCTLCommentItemValueSame(db, item);
                case DISBS:
                    return !CommentsCoreLogic.IsDISBSCommentItemValueSame(db, item);
                case DTC:
                    return !CommentsCoreLogic.IsDTCCommentItemValueSame(db, item);
                case ITL:
                    return !CommentsCoreLogic.IsITLCommentItemValueSame(db, item);
                case RTC:
                    return !CommentsCoreLogic.IsRTCCommentItemValueSame(db, item);
                case RTL:
                    return !CommentsCoreLogic.IsRTLCommentItemValueSame(db, item);
            }

            return false;
        }
#endif

#if OTHER_VERSION // another copy of this member is built from Comments/CommentsLogic.GetCommentItemValue.cs
        /// <summary>
        /// Returns the figure behind the commented cell right now, or null when the entity type or
        /// column key is not handled.
        /// </summary>
        private static async Task<decimal?> GetCommentItemValue(IRenveFenDbContext db, CommentStoreItems item)
        {
            decimal? value = null; 

            switch (item.ReferenceEntity)
            {
                case CTC_Prov:
                    {
                        // The item id is passed as a SQL parameter, not joined into the text.
                        // SingleOrDefault expects at most one row per ProvCTCItemID.
                        value = db.Database.SqlQuery<ProvCTCItem>("SELECT * FROM [tbl_ProvCTCItem] WHERE [ProvCTCItemID] = @itemId", new SqlParameter("@itemId", item.ItemID)).SingleOrDefault().ProvCalculationValue;
                    }
                    break;
                case CTC:
                    {
                        value = db.CTCItem.FirstOrDefault(x => x.CTCItemID == item.ItemID)?.CalculationValue;
                    }
                    break;
                case CTL:
                    {
                        value = db.CTLItem.FirstOrDefault(x => x.CTLItemID == item.ItemID)?.GetCommentsValue() ?? null;
                    }
                    break;
                case DISBS:
                    {
                        // A non-empty MetaAddress marks a computed total row, not a stored DISBS
                        // item. That branch returns at once and gives 0 for any address it does
                        // not recognise.
                        if (item.MetaAddress.Length > 0)
                        {
                            var disbsGroupTotal = 0.0m;
                            switch (item.MetaAddress)
                            {
                                case "DISBS_TAX_EXPENSE_LastYear":
                                    // The boolean picks the year: false is last year and true is
                                    // this year. The same holds for GetDisbsTotalTaxExpense below.
                                    disbsGroupTotal = await CalculationLogic.GetDisbsTaxExpense(db, item.TaxPeriodID, false);
                                    break;
                                case "DISBS_TAX_EXPENSE_ThisYear":
                                    disbsGroupTotal = await CalculationLogic.GetDisbsTaxExpense(db, item.TaxPeriodID, true);
                                    break;
                                case "DISBS_TOTAL_TAX_EXPENSE_LastYear":
                                    disbsGroupTotal = await CalculationLogic.GetDisbsTotalTaxExpense(db, item.TaxPeriodID, false);
                                    break;
                                case "DISBS_TOTAL_TAX_EXPENSE_ThisYear":
                                    disbsGroupTotal = await CalculationLogic.GetDisbsTotalTaxExpense(db, item.TaxPeriodID, true);
                                    break;
                                case "DISBS_A_LastYearTotal":
                                case "DISBS_B_LastYearTotal":
                                case "DISBS_C_LastYearTotal":
                                case "DISBS_D_LastYearTotal":
                                case "DISBS_E_LastYearTotal":
                                case "DISBS_F_LastYearTotal":
                                case "DISBS_G_LastYearTotal":
                                    // The A to G group totals need CalculationGroupID to be set,
                                    // because .Value is read directly.
                                    disbsGroupTotal = CalculationLogic.GetDisbsGroupTotalPreviousYear(db, item.CalculationGroupID.Value);
                                    break;
                                case "DISBS_A_ThisYearTotal":
                                case "DISBS_B_ThisYearTotal":
                                case "DISBS_C_ThisYearTotal":
                                case "DISBS_D_ThisYearTotal":
                                case "DISBS_E_ThisYearTotal":
                                case "DISBS_F_ThisYearTotal":
                                case "DISBS_G_ThisYearTotal":
                                    disbsGroupTotal = CalculationLogic.GetDisbsGroupTotalCurrentYear(db, item.CalculationGroupID.Value);
                                    break;
                            }

                            return disbsGroupTotal;
                        }
                        else
                        {
                            var checkItem = db.DISBSItem.FirstOrDefault(x => x.DISBSItemID == item.ItemID);
                            if (checkItem != null)
                            {
                                switch (item.ColumnKey)
                                {
                                    case "-900":
                                        value = checkItem.CurrentYearValue;
                                        break;
                                    case "-901":
                                        // A missing previous-year figure is read as 0, but a
                                        // missing current-year figure stays null. The two columns
                                        // therefore compare differently against a stored value.
                                        value = checkItem.PreviousYearValue ?? 0;
                                        break;
                                }
                            }
                        }
                    }
                    break;
                case DTC:
                    {
                        var thisPeriod = item.TaxPeriod;
                        var thisCalcHeader = item.TaxPeriod.CalcHeaderForControllers;
                        var thisYear = item.TaxPeriod.TaxYear;
                        var isRefined = thisCalcHeader.IsRefined;

                        //change to broken counter to support lower tax entity partners multiple incomes
                        var rtcHeader = db.CompanyIncomeCategory
                            .Where(x => x.IncomeCategory == thisCalcHeader.IncomeCategory && x.IsRefined == isRefined)
                            .FirstOrDefault()
                            .RTCHeader;

                        //Get DTC Header using RTC description set
                        var dtcHeader = db.DTCHeader
                            .FirstOrDefault(x => x.BrokenPeriodCounter == thisPeriod.BrokenPeriodCounter && x.CalcHeaderID == thisCalcHeader.CalcHeaderID
                                                && x.DTCHeaderDescription.RTCDescriptionID == rtcHeader.RTCDescriptionID);
                        // The figure comes only from the DTC item found by ItemID. The header
                        // lookups above do not feed into it.
                        var thisDTCItem = db.DTCItem.FirstOrDefault(x => x.DTCItemID == item.ItemID);
                        value = GetDtcValue(item.ColumnKey, thisDTCItem.ClosingCA, thisDTCItem.ClosingTB, thisDTCItem.ClosingTD, thisDTCItem.ClosingDT, thisDTCItem.ClosingRate,
                            thisDTCItem.MovementTD, thisDTCItem.MovementCTC, thisDTCItem.CalculatedOB, thisDTCItem.OpeningCA, thisDTCItem.OpeningTB,
                            thisDTCItem.OpeningTD, thisDTCItem.OpeningDT, thisDTCItem.OpeningRate);
                    }
                    break;
                case ITL:
                    {
                        var thisPeriod = item.TaxPeriod;
                        var thisCalcHeader = item.TaxPeriod.CalcHeaderForControllers;
                        var thisYear = item.TaxPeriod.TaxYear;

                        var itlHeader = db.ITLHeader.FirstOrDefault(x => x.CalcHeaderID == thisCalcHeader.CalcHeaderID);
                        //Get Tax Header via TaxPeriodId
                        CTLHeader ctlHeader = null;
                        // The CTL header must share the refined state of the calculation header.
                        // Null means the multiple type, true means ILE or normal refined, and
                        // false means the normal bucket. If none of these match, ctlHeader stays
                        // null.
                        if (thisCalcHeader.CalcHeaderForControllers.IsRefined == null) //multiple type
                        {
                            ctlHeader = db.CTLHeader.FirstOrDefault(x => x.TaxPeriodID == thisPeriod.TaxPeriodID && x.IsRefined == null); ;
                        }
                        else if (thisCalcHeader.IsRefined == true) //ILE or normal refined
                        {
                            ctlHeader = db.CTLHeader.FirstOrDefault(x => x.TaxPeriodID == thisPeriod.TaxPeriodID && x.IsRefined == true);
                        }
                        else if (thisCalcHeader.IsRefined == false) //normal bucket
                        {
                            ctlHeader = db.CTLHeader.FirstOrDefault(x => x.TaxPeriodID == thisPeriod.TaxPeriodID && x.IsRefined == false);
                        }

                        decimal? thisYearCTLTotal = 0.0M;
                        var ctlGroup = db.CTLGroup.FirstOrDefault(x => x.CTLHeaderID == ctlHeader.CTLHeaderID && x.GroupName == Constants.CTLDefaultGroupName);
                        var thisYearItlGroup = db.ITLGroup.FirstOrDefault(x => x.ITLHeaderID == itlHeader.ITLHeaderID && x.CalcTypeID == thisYear.CalcTypeID)?.ITLItems;
                        // The other, other carry forward and taxable income rows are left out.
                        // This keeps the taxable income total from counting itself or those rows.
                        var thisYearCtlItemIds = db.CTLItem.Where(x => x.CTLGroupID == ctlGroup.CTLGroupID && x.TaxYearID == thisYear.TaxYearID
                                                                && x.TaxGroupDescription.GroupDescription != Constants.CTLOtherGroupDescription && x.TaxGroupDescription.GroupDescription != Constants.CTLOtherGroupDescriptionCarryForward
                                                                && x.TaxGroupDescription.GroupDescription != Constants.CTLTaxableIncomeGroupDescription).Select(y => y.CTLItemID);
                        // The taxable income total is rebuilt from the ITL values of this year's
                        // calc type, not read as stored.
                        if (thisYearItlGroup != null) foreach (var row in thisYearItlGroup)
                        {
                            // Only the first ITL value in each row that points at a counted CTL
                            // item is added. For example, rows whose first matches are 100 and -30
                            // give a total of 70.
                            var itlValue = row.ITLValues.ToList().FirstOrDefault(z => thisYearCtlItemIds.Contains(z.CTLItemID));
                            if (itlValue != null)
                            {
                                thisYearCTLTotal = thisYearCTLTotal + itlValue.Value;
                            }
                        }

                        //calculate Taxable Income
                        var taxableIncomeTotalItem = db.CTLItem.FirstOrDefault(x => x.CTLGroupID == ctlGroup.CTLGroupID && x.TaxYearID == thisYear.TaxYearID
                                                                && x.TaxGroupDescription.GroupDescription == Constants.CTLTaxableIncomeGroupDescription);

                        if (taxableIncomeTotalItem != null)
                        {
                            // This sets Value on the entity the context is tracking, so
                            // GetCommentsValue sees the recomputed total. Under Entity Framework
                            // the change stays in memory unless SaveChanges is later called on
                            // this context.
                            taxableIncomeTotalItem.Value = thisYearCTLTotal.Value;
                        }

                        value = taxableIncomeTotalItem?.GetCommentsValue();
                    }
                    break;
                case RTC:
                    {
                        var thisPeriod = item.TaxPeriod;
                        var thisCalcHeader = item.TaxPeriod.CalcHeaderForControllers;
                        var thisYear = item.TaxPeriod.TaxYear;
                        var isRefined = thisCalcHeader.IsRefined;

                        //change to broken counter to support lower tax entity partners multiple incomes
                        var rtcHeader = db.CompanyIncomeCategory
                            .Where(x => x.IncomeCategory == thisCalcHeader.IncomeCategory && x.IsRefined == isRefined)
                            .FirstOrDefault()
                            .RTCHeader;

                        // Only the RTC item found by ItemID supplies the figure. The rtcHeader
                        // lookup above does not.
                        var thisRTCItem = db.RTCItem.FirstOrDefault(x => x.RTCItemID == item.ItemID);
                        value = thisRTCItem.GetCommentsValue();
                    }
                    break;
                case RTL:
                    {
                        // RTLItem.TaxYearID is matched against the tax year's YearColumn, not
                        // against its TaxYearID.
                        int yearColumn = db.TaxYear.FirstOrDefault(x => x.TaxYearID == item.TaxYearID).YearColumn;
                        // A CalculationGroupID of 0 is treated the same as no group. In that case
                        // the first RTL item for the year column is used.
                        if (item.CalculationGroupID != null && item.CalculationGroupID != 0)
                        {
                            value = db.RTLItem.FirstOrDefault(x => x.CalculationGroupID == item.CalculationGroupID && x.TaxYearID == yearColumn).Value;
                        }
                        else
                        {
                            value = db.RTLItem.FirstOrDefault(x => x.TaxYearID == yearColumn).Value;
                        }
                    }
                    break;
            }

            return value;
        }
#endif

        #endregion
    }
}
