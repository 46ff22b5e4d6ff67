using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Data.SqlTypes;
using System.Text;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Utilities.Communications;
using RenveFen.Utilities.Extensions;
using RenveFen.Tracer.Serilog.Adapters;
using EmailServerInfo = RenveFen.Utilities.Communications.EmailServerInfo;

namespace RenveFen.Logic.Calculations.Global
{
    /// <summary>
    /// Helper methods that apply to all Tax Return calculations and global data management
    /// </summary>
    public static partial class GlobalLogic
    {
#if OTHER_VERSION // built from GlobalLogic.PrintDataAndProxyGetters.cs / GlobalLogic.FetchExchangeRate.cs / GlobalLogic.ValidTaxPeriodAndVersionInfo.cs / GlobalLogic.ExportedDataAndGlobalStyleList.cs / GlobalLogic.LastTaxYearAndOpenTRApprovedCalc.cs (the GlobalLogic pieces)
        /// <summary>
        /// This method determines if there are any tax periods in the requested tax year with a missing exchange rate
        /// </summary>
        /// <param name="db"></param>
        /// <param name="taxPeriodId"></param>
        /// <param name="reportingCurrencyId"></param>
        /// <returns></returns>
        public static async Task<string> GetTaxPeriodMissingExchangeRateXml(IRenveFenDbContext db,
            int taxPeriodId, int? reportingCurrencyId)
        {
            var taxPeriod = await TaxYearLogic.GetTaxPeriod(db, taxPeriodId);
            var taxYear = await TaxYearLogic.GetTaxYear(db, taxPeriod.TaxYearID);
            var sb = new StringBuilder();
            var tp = db.TaxPeriods
                .FirstOrDefault(t => t.TaxPeriodID == taxPeriodId);

            var missingRates = new List<KeyValuePair<CompanyCurrency, List<ExchangeRate>>>();
            // Only the end date of the requested period is checked, so the result covers that one
            // period, not the whole tax year it belongs to.
            var endDates = new [] { tp.EndDate };

            // Only currencies flagged ChangeLC with a start date are validated. The start date is
            // passed on as the earliest date rates are expected from.
            foreach (var cci in (db.Companies.Where(c => c.CompanyID == taxYear.CompanyID).SelectMany(c => c.CompanyCurrencies).Where(cci => cci.ChangeLC && cci.StartDate.HasValue)))
            {
                var rates = await ExchangeRateLogic.ValidateExchangeRatesForPeriodsBeforeYearEnd(
                    taxYear.CompanyID,
                    cci.ImpactCurrencyID,
                    reportingCurrencyId ?? cci.ReportingCurrencyID,
                    endDates,
                    cci.StartDate);

                // Currencies with no missing rates are left out, so an empty string means nothing
                // is missing.
                if (rates.Any())
                {
                    missingRates.Add(new KeyValuePair<CompanyCurrency, List<ExchangeRate>>(cci, rates));
                }
            }

            // The output is one block per currency: the currency name on its own line, then one
            // tab-indented line per missing date, formatted like 31/Mar/... and naming the period
            // type.
            foreach (var kvp in missingRates)
            {
                sb = sb.AppendFormattedLine(kvp.Key.ImpactCurrency.CurrencyName);
                foreach (var rate in kvp.Value)
                {
                    sb = sb.AppendFormattedLine("\t{0:dd/MMM/yyyy} for {1}", rate.Date, tp.TaxPeriodType.Name);
                }
            }

            return sb.ToString();
        }
#endif

#if OTHER_VERSION // built from GlobalLogic.PrintDataAndProxyGetters.cs / GlobalLogic.FetchExchangeRate.cs / GlobalLogic.ValidTaxPeriodAndVersionInfo.cs / GlobalLogic.ExportedDataAndGlobalStyleList.cs / GlobalLogic.LastTaxYearAndOpenTRApprovedCalc.cs (the GlobalLogic pieces)
        internal static async Task<GridResult> CreateTaxReturnMissingExchangeRateXml(IRenveFenDbContext db,
            int calcHeaderId, int? reportingCurrencyId)
        {
            var result = new GridResult();
            var impactingCurrencies = await ((
                    from cch in db.CalcHeaders
                    join company in db.Companies on cch.CompanyID equals company.CompanyID
                    from cci in company.CompanyCurrencies
                    where cch.Id == calcHeaderId
                        && cci.ReportingCurrencyID == reportingCurrencyId
                        && cci.ImpactCurrencyID != company.FunctionalCurrency
                        && cci.ChangeLC
                    select cci.ImpactCurrency)
                .Distinct())
                .AsNoTracking()
                .ToListAsync();

            var resultLines = await DbCommon
                .InitAsync(db)
                .AddInputParameter("@CalcHeaderId", calcHeaderId)
                .AddInputParameter("@ImpactingCurrencyIds", string.Join(",", impactingCurrencies.Select(c => c.CurrencyID).Distinct()))
                .AddInputParameter("@ReportingCurrencyId", reportingCurrencyId)
                .ExecuteProcedureToListAsyncOf<string>("[Calc].[MissingExchangeRateXml]");

            // Each string row returned by the procedure becomes one grid line, in the order the
            // procedure returns them.
            foreach (var line in resultLines)
                result.AddLine(line);

            return result;
        }
#endif

#if OTHER_VERSION // built from GlobalLogic.PrintDataAndProxyGetters.cs / GlobalLogic.FetchExchangeRate.cs / GlobalLogic.ValidTaxPeriodAndVersionInfo.cs / GlobalLogic.ExportedDataAndGlobalStyleList.cs / GlobalLogic.LastTaxYearAndOpenTRApprovedCalc.cs (the GlobalLogic pieces)
        /// <summary>
        /// This method determines if there are any tax periods in the requested tax year with a missing exchange rate
        /// </summary>
        /// <param name="db"></param>
        /// <param name="taxReturnYearId"></param>
        /// <param name="reportingCurrencyId"></param>
        /// <returns></returns>
        public static async Task<string> GetTaxReturnMissingExchangeRateXml(IRenveFenDbContext db,
            int taxReturnYearId, int? reportingCurrencyId)
        {
            var taxYear = await db.TaxYears
                .Include(ty => ty.TaxPeriod)
                .FirstOrDefaultAsync(ty => ty.TaxYearID == taxReturnYearId);

            var sb = new StringBuilder();
            var missingRates = new List<KeyValuePair<CompanyCurrency, List<ExchangeRate>>>();
            // Every period in the year contributes its end date, so one call checks all periods of
            // the year at once.
            var endDates = taxYear
                .TaxPeriod
                .Select(tp => tp.EndDate)
                .ToArray();

            foreach (var cci in (db.Companies.Where(c => c.CompanyID == taxYear.CompanyID).SelectMany(c => c.CompanyCurrencies).Where(cci => cci.ChangeLC && cci.StartDate.HasValue)))
            {
                var rates = await ExchangeRateLogic.ValidateExchangeRatesForPeriodsBeforeYearEnd(
                    taxYear.CompanyID,
                    cci.ImpactCurrencyID,
                    reportingCurrencyId ?? cci.ReportingCurrencyID,
                    endDates,
                    cci.StartDate);

                if (rates.Any())
                {
                    missingRates.Add(new KeyValuePair<CompanyCurrency, List<ExchangeRate>>(cci, rates));
                }
            }

            foreach (var kvp in missingRates)
            {
                sb = sb.AppendFormattedLine(kvp.Key.ImpactCurrency.CurrencyName);
                foreach (var rate in kvp.Value)
                {
                    // Each reported rate date is matched back to the tax period ending on that
                    // date to name its period type. First throws if no period of this year ends on
                    // that date, so this relies on the validation returning dates drawn from the
                    // end dates passed in.
                    sb = sb.AppendFormattedLine("\t{0:dd/MMM/yyyy} for {1}", rate.Date, taxYear.TaxPeriod.First(tp => tp.EndDate == rate.Date).TaxPeriodType.Name);
                }
            }

            return sb.ToString();
        }
#endif

        internal static EmailServerInfo EmailServer
        {
            get { return alfh; }
            private set { alfh = value; }
        }

        /// <summary>
        /// Backing field of EmailServer, under the name the property reads and writes (no piece
        /// declares it).
        /// </summary>
        private static EmailServerInfo alfh;

        /// <summary>
        /// Work of GlobalStartup: loads the mail server settings once, so that EmailServer (which
        /// only GlobalLogic sets) holds them for the senders (MessageLogic passes it to
        /// EmailHelper.SendMail).
        /// </summary>
        private static async Task GlobalStartup_Async(IRenveFenDbContext db)
        {
            EmailServer = await GetEmailServerInformation(db);
        }

#if OTHER_VERSION // built from GlobalLogic.PrintDataAndProxyGetters.cs / GlobalLogic.FetchExchangeRate.cs / GlobalLogic.ValidTaxPeriodAndVersionInfo.cs / GlobalLogic.ExportedDataAndGlobalStyleList.cs / GlobalLogic.LastTaxYearAndOpenTRApprovedCalc.cs (the GlobalLogic pieces)
        /// <summary>
        /// Returns a SINGLETON style list for all GridViews in the global context (client side)
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static async Task<RenveFenStyleList> GetGlobalStyleList(IRenveFenDbContext db)
        {
            // Global behaviour
            var globalList = new RenveFenStyleList();
            // Only settings with a start value, an end value and a style are kept, ordered by
            // RagPriority, so the client can apply the bands in priority order. Each risk level
            // gets its own list.
            globalList.LowRiskStyleList = db.RiskRagSettings
                .Where(r => r.RagType == RagType.Low)
                .Where(r => r.StartValue != null && r.EndValue != null && r.StyleReferenceID != null)
                .OrderBy(r => r.RagPriority)
                .ToList();
            globalList.HighRiskStyleList = db.RiskRagSettings
                .Where(r => r.RagType == RagType.High)
                .Where(r => r.StartValue != null && r.EndValue != null && r.StyleReferenceID != null)
                .OrderBy(r => r.RagPriority)
                .ToList();
            globalList.NormalRiskStyleList = db.RiskRagSettings
                .Where(r => r.RagType == RagType.Normal)
                .Where(r => r.StartValue != null && r.EndValue != null && r.StyleReferenceID != null)
                .OrderBy(r => r.RagPriority)
                .ToList();

            return globalList;
        }
#endif

        public static void GlobalStartup(IRenveFenDbContext db)
        {
            // Blocks the caller until the async startup finishes, so synchronous startup code can
            // call it.
            RenveFen.Utilities.Extensions.TaskExtensions.RunViaSyncContext(() => GlobalStartup_Async(db));
        }

#if OTHER_VERSION // built from GlobalLogic.PrintDataAndProxyGetters.cs / GlobalLogic.FetchExchangeRate.cs / GlobalLogic.ValidTaxPeriodAndVersionInfo.cs / GlobalLogic.ExportedDataAndGlobalStyleList.cs / GlobalLogic.LastTaxYearAndOpenTRApprovedCalc.cs (the GlobalLogic pieces)
        public static async Task RebuildStyleList(IRenveFenDbContext db)
        {
            // The table is emptied before rebuilding, so every style row comes from the current
            // report rows. If a later step fails, the table stays empty until the next rebuild.
            await DbCommon
                .InitAsync(db)
                .ExecuteSqlAsync(@"TRUNCATE TABLE [DTC].[StyleReference]");

            // The format is included because every row's ReportRowFormat is read below.
            var reportRows = await db
                .ReportRows
                .Include(r => r.ReportRowFormat)
                .ToListAsync();

            var xpo_dtcStyleReferences = new List<StyleReference>();
            //Reset the style list
            foreach (var row in reportRows)
            {
                var styleRef = new StyleReference();
                var rrf = row.ReportRowFormat;

                // A missing colour is stored as -1, meaning no colour. The value must fit in a
                // short, or Convert throws.
                styleRef.BackColour = Convert.ToInt16(rrf.BackColour.HasValue ? rrf.BackColour.Value : -1);
                styleRef.ValueColour = Convert.ToInt16(rrf.ValueColour.HasValue ? rrf.ValueColour.Value : -1);
                // Boolean flags are stored as 0 or 1.
                styleRef.Italic = Convert.ToByte(rrf.Italic);
                styleRef.Bold = Convert.ToByte(rrf.Bold);
                styleRef.Underline = Convert.ToByte(rrf.Underline);
                // Border codes 8 to 11 all store a mask of 0. Any other code is stored as given
                // and must lie in 0–255, or Convert.ToByte throws.
                switch (rrf.Border)
                {
                    case 8:
                        styleRef.BorderMask = Convert.ToByte(rrf.Border - 8);
                        break;
                    case 9:
                        styleRef.BorderMask = Convert.ToByte(rrf.Border - 9);
                        break;
                    case 10:
                        styleRef.BorderMask = Convert.ToByte(rrf.Border - 10);
                        break;
                    case 11:
                        styleRef.BorderMask = Convert.ToByte(rrf.Border - 11);
                        break;
                    default:
                        styleRef.BorderMask = Convert.ToByte(rrf.Border);
                        break;
                }


                // The prefix is displayed before the label value, and is mostly used to signify that a value has some special context, such as a label prefix of "Check Total:"
                switch (rrf.PrefixFormat)
                {
                    // The four custom prefix formats are stored as codes 1 to 4, together with the
                    // prefix pattern. Any other format leaves LabelPrefix and its pattern at the
                    // new object's defaults.
                    case (byte)TaxPeriodCustomFormat.Eight:
                        styleRef.LabelPrefix = (byte)1;
                        styleRef.LabelPrefixPattern = rrf.Prefix;
                        break;
                    case (byte)TaxPeriodCustomFormat.Nine:
                        styleRef.LabelPrefix = (byte)2;
                        styleRef.LabelPrefixPattern = rrf.Prefix;
                        break;
                    case (byte)TaxPeriodCustomFormat.Ten:
                        styleRef.LabelPrefix = (byte)3;
                        styleRef.LabelPrefixPattern = rrf.Prefix;
                        break;
                    case (byte)TaxPeriodCustomFormat.Eleven:
                        styleRef.LabelPrefix = (byte)4;
                        styleRef.LabelPrefixPattern = rrf.Prefix;
                        break;
                }

                // The suffix is displayed after the label value, and is mostly used to signify display values, such as date values of when the exchange rates were used,
                // or carry forward / original / re-screwed values display
                switch (rrf.SuffixFormat)
                {
                    // The suffix uses the same 1 to 4 mapping as the prefix, and any other format
                    // is likewise left at the defaults.
                    case (byte)TaxPeriodCustomFormat.Eight:
                        styleRef.LabelSuffix = (byte)1;
                        styleRef.LabelSuffixPattern = rrf.Suffix;
                        break;
                    case (byte)TaxPeriodCustomFormat.Nine:
                        styleRef.LabelSuffix = (byte)2;
                        styleRef.LabelSuffixPattern = rrf.Suffix;
                        break;
                    case (byte)TaxPeriodCustomFormat.Ten:
                        styleRef.LabelSuffix = (byte)3;
                        styleRef.LabelSuffixPattern = rrf.Suffix;
                        break;
                    case (byte)TaxPeriodCustomFormat.Eleven:
                        styleRef.LabelSuffix = (byte)4;
                        styleRef.LabelSuffixPattern = rrf.Suffix;
                        break;
                }

                styleRef.IndentCategory = Convert.ToInt16(rrf.IndentCategory);
                styleRef.IndentDefault = Convert.ToInt16(rrf.IndentDefault);
                styleRef.IndentControlType = Convert.ToInt16(rrf.IndentControlType);

                styleRef.IndentLower = Convert.ToInt16(rrf.IndentLimitLower);
                styleRef.IndentUpper = Convert.ToInt16(rrf.IndentLimitUpper);
                styleRef.IndentCheckBox = Convert.ToInt16(rrf.IndentCheckBox);
                styleRef.IndentImage = Convert.ToInt16(rrf.IndentImage);
                styleRef.ShowLabel = Convert.ToInt16(rrf.ShowLabel);
                styleRef.ParentReportRow = row.ParentReportRowID;
                styleRef.ReportRowID = row.ReportRowID;
                styleRef.ReportRowFormatID = rrf.ReportRowFormatID;
                styleRef.FixedIndent = row.FixedIndent;
                styleRef.ColumnSpan = Convert.ToInt32(row.ColumnSpan);
                styleRef.RowSpan = Convert.ToInt32(row.RowSpan);
                styleRef.RoundType = rrf.RoundType;
                // A missing rounding precision is stored as 0.
                styleRef.RoundPrecision = rrf.RoundPrecision.GetValueOrDefault();
                xpo_dtcStyleReferences.Add(styleRef);
            }

            // One style row per report row is bulk-inserted into the table emptied above.
            await DbCommon
                .InitAsync(db)
                .BulkCopyAsync("DTC", "StyleReference", xpo_dtcStyleReferences);
        }
#endif
    }
}
