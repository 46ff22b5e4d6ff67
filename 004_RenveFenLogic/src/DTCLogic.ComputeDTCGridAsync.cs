using System;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Utilities;
using Serilog;
using Serilog.Events;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.Spreadsheet;
using RenveFen.Framework.Model;
using System.Data.Entity;
using RenveFen.Data.Grid;
using RenveFen.Data;
using System.ServiceModel;
using AutoMapper;
using AutoMapper.QueryableExtensions;
using System.Threading;

namespace RenveFen.Logic
{
    public static partial class DTCLogic
    {
        #region Logger Attributes

#if OTHER_VERSION // the field built is in DTCLogic.GetChangeXml.cs
        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(DTCLogic));
#endif

        #endregion


#if NOT_YET_COMPILING // another program: DTCInfo.Key, EnumRowType, CurrentCalculation/GLR/DDT/DISBS/CTL of another model, IRenveFenDbContext.GetCalcHeaderByIdAsync/GetCTLHeaderByIdAsync/GetCalculationGroups/ComputeAuditLogHash exist nowhere (uncalled)
        /// <summary>
        /// Builds the deferred tax credit grid for one item of one calculation. It returns the
        /// columns, the formatted rows and styles, the calculation status flags, the lock holder
        /// and a snapshot message. The calculation header, its period, year and company, and the
        /// item must all exist, because their members are read without null checks.
        /// </summary>
        public static async Task<GridResult> ComputeDTCGridAsync(IRenveFenDbContext db, int calcHeaderID, long itemID, LockInfo lockInfo, string[] roles, DTCInfo[] items, DTCInfo[] linkedItems)
        {
            var calcHeader = await db.GetCalcHeaderByIdAsync(calcHeaderID);
            var company = await db.GetCompanyByIdAsync(calcHeader.CompanyID);
            var taxPeriod = await db.GetTaxPeriodByIdAsync(calcHeader.TaxPeriodID);
            var taxYear = await db.GetTaxYearByIdAsync(taxPeriod.TaxYearID);

            // Each linked header ID is read with .Value, so a calculation missing any of these six
            // IDs throws InvalidOperationException before the grid is built.
            var CTLHeader = await db.GetCTLHeaderByIdAsync(calcHeader.CTLHeaderID.Value);
            var CTLOBHeader = await db.GetCTLOBHeaderByIdAsync(calcHeader.CTLOBHeaderID.Value);
            var TaxJournalHeader = await db.GetTaxJournalHeaderByIdAsync(calcHeader.TaxJournalHeaderID.Value);
            var DDTHeader = await db.GetDDTHeaderByIdAsync(calcHeader.DDTHeaderID.Value);
            var DISBHeader = await db.GetDISBSHeaderByIdAsync(calcHeader.DISBSHeaderID.Value);
            var GLRHeader = await db.GetGLRHeaderByIdAsync(calcHeader.GLRHeaderID.Value);

            var calculationState = db.GetCalculationState(calcHeader.ID);

            var groups = await db.GetGroupsAsync();
            var calculationGroups = db.GetCalculationGroups(calcHeader.ID);
            var calculationItems = db.GetCalculationItems(calcHeader.ID);
            var allItems = await db.GetDTCItemsAsync();

            var dtcItems = await db.GetDTCItemsByIdAsync(itemID);

            // Only the entry whose calculation type matches the header's type is used. Its ID and
            // GroupID are read later, so at least one match must exist.
            var dtcItem = dtcItems.FirstOrDefault(w => w.TaxCalcTypeID == calcHeader.TaxCalcTypeID.Value);

            var calculationGroup = calculationGroups.FirstOrDefault(w => w.CalculationHeaderID == calcHeader.ID && w.GroupID == dtcItem.GroupID);
            var calculationItem = calculationItems.FirstOrDefault(w => w.CalculationHeaderID == calcHeader.ID && w.ItemID == dtcItem.ID);

            var dtcItemDB = await db.GetDTCItemByIdAsync(itemID);

            // Item1 tells whether the item is locked under the DTC budget form type. Item2 carries
            // the lock details: the holder's user name, the original holder and the update count.
            var isLocked = db.IsLocked(Data.Lock.FormTypeDTCBidgetTemplateType, itemID);

            var lockUserInfo = isLocked.Item2;
            // The lock holder's user record is looked up so that the result can show a full name
            // instead of a login name.
            var lockUser = db.GetUser(lockUserInfo.UserName);

            // The three status flags come only from which timestamps are set. Started alone means
            // in progress. Started and completed means complete. All three means finalized. Any
            // other combination leaves all three false, so at most one is ever true. The same
            // expressions are repeated in the result below.
            bool isCompInProgrss = calcHeader.CalculateStartedDateTime.HasValue && !calcHeader.CalculateCompletedDateTime.HasValue && !calcHeader.CalculateFinalizedDateTime.HasValue;
            bool isCompComplte = calcHeader.CalculateStartedDateTime.HasValue && calcHeader.CalculateCompletedDateTime.HasValue && !calcHeader.CalculateFinalizedDateTime.HasValue;
            bool isCompFinlized = calcHeader.CalculateStartedDateTime.HasValue && calcHeader.CalculateCompletedDateTime.HasValue && calcHeader.CalculateFinalizedDateTime.HasValue;

            var calculateType = CalcType.BudgetCTL;
            var controlledLiabilityMerger = Lock.ControlledLiabilityMergerTypeCTL;
            var currentCalc = CurrentCalculation.GetCurrentCalculation(roles, CurrentCalculation.CalcTo.BudgetCTLCalcTo);
            var taxperode = TaxPeriod.GetTaxPeriod(roles);
            var tYear = TaxYear.GetTaxYear(roles);
            var renveFenompany = Company.GetCompany(roles);
            var journal = Journal.GetJournal(roles, TaxJournal.JournalType.Regular);
            var costomXml = new XmlList();
            CTL ctl = CTL.GetCTL(roles);
            DDT ddt = DDT.GetDDT(roles);
            DISBS disbs = DISBS.GetDISBS(roles);
            GLR glr = GLR.GetGLR(roles);

            // The list order sets the left-to-right column order in the grid. Data names the row
            // field that the column binds to, and Name identifies the column itself. Only
            // IncludeInCalc, the requested and applied DTC amounts, and the override column are
            // editable. Every other column is read-only and is filled by the calculation.
            var columns = new ColumnList()
            {
                new Column()
                {
                    Data = "IncludeInCalc",
                    Name = "IncludeInCalc",
                    ReadOnly = false,
                    Title = "",
                    Type = EnumRowType.String,
                    Width = "80",
                    
                    ClassName = "IncludeInCalcClass"
                },
                new Column()
                {
                    Data = "EntityName",
                    Name = "EntityName",
                    ReadOnly = true,
                    Title = "Include in Calc",
                    Type = EnumRowType.Int64,
                    Width = "135" 
                },
                new Column()
                {
                    Data = "PaymentsMade",
                    Name = "PaymentsMade",
                    ReadOnly = true,
                    Title = "Payments Made",
                    Type = EnumRowType.Decimal,
                    Width = "120" ,
                    Decimals = 2,
                },
                new Column()
                {
                    Data = "CreditsAppliedAmount",
                    Name = "CreditsAppliedAmount",
                    ReadOnly = true,
                    Title = "Credits Applied ",
                    Type = EnumRowType.Decimal,
                    Width = "120",
                    Decimals = 2,
                },
                new Column()
                {
                    Data = "PaymentsMadeXMLDataIndexes",
                    Name = "PaymentsMadeXMLDataIndexes",
                    ReadOnly = true,
                    Title = "Adjustment",
                    Type = EnumRowType.String,
                    Width = "120",
                    Decimals = 2,
                },
                new Column()
                {
                    Data = "TotalPaymentsAdjustmentDTC",
                    Name = "TotalPaymentsAdjustmentDTC",
                    ReadOnly = true,
                    Title = "Total Payments Adjustment",
                    Type = EnumRowType.Decimal,
                    Width = "120",
                    Decimals = 2,
                },
                new Column()
                {
                    Data = "TotalPaymentsMade",
                    Name = "TotalPaymentsMade",
                    ReadOnly = true,
                    Title = "Total Payments Made",
                    Type = EnumRowType.Decimal,
                    Width = "120",
                    Decimals = 2,
                },
                new Column()
                {
                    Data = "CalculatedLiability",
                    Name = "CalculatedLiability",
                    ReadOnly = true,
                    Title = "Calculated Liability",
                    Type = EnumRowType.Decimal,
                    Width = "120" ,
                    Decimals = 2,
                },
                new Column()
                {
                    Data = "CurrentPriorPremiumPaymentAmount",
                    Name = "CurrentPriorPremiumPaymentAmount",
                    ReadOnly = true,
                    Title = "Current/Prior Premium Payment Amount",
                    Type = EnumRowType.Decimal,
                    Width = "120" ,
                    Decimals = 2,
                },
                new Column()
                {
                    Data = "AMTInputDTC",
                    Name = "AMTInputDTC",
                    ReadOnly = true,
                    Title = "AMT Input",
                    Type = EnumRowType.Decimal,
                    Width = "120" ,
                    Decimals = 2,
                },
                new Column()
                {
                    Data = "AMTPaymentsAppliedDTC",
                    Name = "AMTPaymentsAppliedDTC",
                    ReadOnly = true,
                    Title = "AMT Payments Applied",
                    Type = EnumRowType.Decimal,
                    Width = "120" ,
                    Decimals = 2,
                },
                new Column()
                {
                    Data = "AMTAdjustments",
                    Name = "AMTAdjustments",
                    ReadOnly = true,
                    Title = "AMT Adjustments",
                    Type = EnumRowType.Decimal,
                    Width = "120" ,
                    Decimals = 2,
                },
                new Column()
                {
                    Data = "AMTBalanceDue",
                    Name = "AMTBalanceDue",
                    ReadOnly = true,
                    Title = "AMT Balance Due",
                    Type = EnumRowType.Decimal,
                    Width = "120" ,
                    Decimals = 2,
                },
                new Column()
                {
                    Data = "AvailableDTCAmountBudgetDDTCThisCalc",
                    Name = "AvailableDTCAmountBudgetDDTCThisCalc",
                    ReadOnly = true,
                    Title = "Available DTC Amount",
                    Type = EnumRowType.Decimal,
                    Width = "120" ,
                    Decimals = 2,
                },
                new Column()
                {
                    Data = "AvailableExcessDTCAmountBudgetDDTCThisCalc",
                    Name = "AvailableExcessDTCAmountBudgetDDTCThisCalc",
                    ReadOnly = true,
                    Title = "Available DTC Excess Amount",
                    Type = EnumRowType.Decimal,
                    Width = "120" ,
                    Decimals = 2,
                },
                new Column()
                {
                    Data = "RequestedActivityTAXBudgetDTCThisCalc",
                    Name = "RequestedActivityTAXBudgetDTCThisCalc",
                    ReadOnly = false,
                    Title = "Requested DTC Amount",
                    Type = EnumRowType.Decimal,
                    Width = "120" ,
                    Decimals = 2,
                },
                new Column()
                {
                    Data = "RequestedExcessDTCAmountBudgetDDTCThisCalc",
                    Name = "RequestedExcessDTCAmountBudgetDDTCThisCalc",
                    ReadOnly = false,
                    Title = "Requested DTC Excess Amount",
                    Type = EnumRowType.Decimal,
                    Width = "120" ,
                    Decimals = 2,
                },
                new Column()
                {
                    Data = "AppliedDTCAmountThisCalc",
                    Name = "AppliedDTCAmountThisCalc",
                    ReadOnly = false,
                    Title = "Applied DTC Amount",
                    Type = EnumRowType.Decimal,
                    Width = "120" ,
                    Decimals = 2,
                },
                new Column()
                {
                    Data = "AppliedExcessDTCAmountThisCalc",
                    Name = "AppliedExcessDTCAmountThisCalc",
                    ReadOnly = false,
                    Title = "Applied DTC Excess Amount",
                    Type = EnumRowType.Decimal,
                    Width = "120" ,
                    Decimals = 2,
                },
                new Column()
                {
                    Data = "DTCOverrideTextbox",
                    Name = "DTCOverrideTextbox",
                    ReadOnly = false,
                    Title = "DTC Override",
                    Type = EnumRowType.ImageViewer,
                    Width = "115" 
                },
                new Column()
                {
                    Data = "DTCPercentAppliedPreCap",
                    Name = "DTCPercentAppliedPreCap",
                    ReadOnly = true,
                    Title = "% Applied Pre Cap",
                    Type = EnumRowType.Decimal,
                    Width = "120" ,
                    Decimals = 2,
                },
                new Column()
                {
                    Data = "DTCPercentAppliedCap",
                    Name = "DTCPercentAppliedCap",
                    ReadOnly = true,
                    Title = "% Cap",
                    Type = EnumRowType.Decimal,
                    Width = "120" ,
                    Decimals = 2,
                },
                new Column()
                {
                    Data = "DTCPercentAppliedPostCap",
                    Name = "DTCPercentAppliedPostCap",
                    ReadOnly = true,
                    Title = "% Pased Post Cap",
                    Type = EnumRowType.Decimal,
                    Width = "120" ,
                    Decimals = 2,
                },
                new Column()
                {
                    Data = "DTCPercentAppliedSOTLTotal",
                    Name = "DTCPercentAppliedSOTLTotal",
                    ReadOnly = true,
                    Title = "% Applied SOTL",
                    Type = EnumRowType.Decimal,
                    Width = "120" ,
                    Decimals = 2,
                },
                new Column()
                {
                    Data = "DTCPercentAppliedWAmtCapTotal",
                    Name = "DTCPercentAppliedWAmtCapTotal",
                    ReadOnly = true,
                    Title = "% Applied  Cap TOTAL",
                    Type = EnumRowType.Decimal,
                    Width = "120" ,
                    Decimals = 2,
                },
                new Column()
                {
                    Data = "DTCPercentAppliedWAmtPostCapTotal",
                    Name = "DTCPercentAppliedWAmtPostCapTotal",
                    ReadOnly = true,
                    Title = "% Applied Post Cap TOTAL",
                    Type = EnumRowType.Decimal,
                    Width = "120" ,
                    Decimals = 2,
                },
            };

            var rows = new RowList();

            // The print settings are passed into the row builder, so the rows reflect the report
            // options of the current calculation and the journal, period, year and company chosen
            // for these roles.
            var printData = new PrintData
            {
                CalculateType = calculateType,
                IncludePrintableReports = currentCalc.PrintableReports,
                Journal = journal,
                TaxPeriod = taxperode,
                TaxYear = tYear,
                Company = renveFenompany,
                CostomXml = costomXml,
                CTL = ctl,
                DDT = ddt,
                DISBS = disbs,
                GLR = glr,
            };
            // These start empty and are filled only by the style conversion step. If that step is
            // skipped, the grid and styles in the result are returned empty.
            RowList rowLists = new RowList();
            RenveFenStyleList styles = new RenveFenStyleList();

            await Task.Run(async () =>
            {
                // The number format is read inside the task so that the lookup finishes before the
                // rows are built, because the row builder formats amounts with it.
                int formatNumber = await db.GetFormatNumberAsync(DTCInfo.SCode);
                // The user name is taken from the first role that contains the BaseUser marker. If
                // no such role exists, it falls back to an empty string, so the Replace and Split
                // calls below still succeed.
                string userName = roles.FirstOrDefault(w => w.Contains(Roles.CommonWebRoles.BaseUser)) ?? "";
                // Removes the marker and keeps only the text before the first DELIMITER. For
                // example, a role made of the marker, then "abc", then DELIMITER, then "x" gives
                // "abc". With no delimiter, the whole remainder is kept.
                userName = userName.Replace(Roles.CommonWebRoles.BaseUser, "").Split(Roles.DELIMITER)[0];
                var lockMode = false;
                if (isLocked?.Item1 == true)
                {
                    // The grid opens read-only when another user holds the lock. The current
                    // holder or the original holder counts, so an empty or null name on either
                    // never triggers read-only mode by itself. If the user holds the lock, or
                    // nothing is locked, the grid stays editable.
                    lockMode = isLocked.Item2?.UserName != null && isLocked.Item2.UserName != "" && isLocked.Item2.UserName != userName;
                    if (!lockMode && isLocked.Item2?.OriginalUserName != null && isLocked.Item2.OriginalUserName != "" && isLocked.Item2.OriginalUserName != userName)
                        lockMode = true;
                }

                // Items are grouped by Key before the dictionary is built, so repeated keys in
                // linkedItems are merged into one entry and do not raise a duplicate key error.
                // This call replaces the empty rows list with the tree of rows for this item and
                // calculation. The lock mode and user name worked out above decide what the rows
                // allow.
                rows = db.GetTreeBidgetDTCitems(items, groups, linkedItems.GroupBy(w => w.Key).ToDictionary(x => x.Key, x => x), dtcItem.ID, calcHeader.ID, printData, formatNumber, userName, lockMode);
            });
            // This must run after the task above has finished, because it reads the rows that task
            // produced. It fills rowLists and styles, and those two, not rows, go into the result.
            await Task.Run(() =>
            {
                RenveFenStyles.ConvertToAllFormattedStyles(rowLists, styles, rows, currentCalc);
            });
            string messageFrame = "";
            // A snapshot time is shown only once the calculation is completed or finalized,
            // because the figures no longer change after that point. It uses the server's local
            // clock, formatted as month/day/year followed by a 12-hour time with an AM/PM marker.
            if (calculationState.CalculateCompleted || calculationState.CalculateFinalized)
                messageFrame = "Snapshot as of : " + DateTime.Now.Date.ToString("MM/dd/yyyy") + " " + DateTime.Now.ToString("hh:mm:ss tt");

            return new GridResult
            {
                Success = true,
                Style = styles,
                CalcHeader = GridResult.CalcHeaderModel.Get(calcHeader),
                CalculationState = GridResult.CalculationStateModel.Get(calculationState),
                Groups = groups.Select(GridResult.Group.Get).ToArray(),
                CalculationGroups = calculationGroups.Select(GridResult.CalculationGroup.Get).ToArray(),
                CalculationItems = calculationItems.Select(GridResult.CalculationItem.Get).ToArray(),
                Grid = rowLists,
                ColumnsArray = columns,
                ComputeHash = db.ComputeAuditLogHash(dtcItem),
                DTCItems = allItems.Select(GridResult.DTCItemModel.Get).ToArray(),
                LockUser = lockUser.UserName == lockUserInfo.UserName ? lockUser.FirstName + " " + lockUser.LastName : lockUserInfo.UserName,
                LockVerion = isLocked?.Item2?.UpdateCount,
                IsComputeInProgress = calcHeader.CalculateStartedDateTime.HasValue && !calcHeader.CalculateCompletedDateTime.HasValue && !calcHeader.CalculateFinalizedDateTime.HasValue,
                IsComputeComplete = calcHeader.CalculateStartedDateTime.HasValue && calcHeader.CalculateCompletedDateTime.HasValue && !calcHeader.CalculateFinalizedDateTime.HasValue,
                IsComputeFinalized = calcHeader.CalculateStartedDateTime.HasValue && calcHeader.CalculateCompletedDateTime.HasValue && calcHeader.CalculateFinalizedDateTime.HasValue,
                ConstMessageFrame = messageFrame
            };
        }
#endif
    }
}
