/*
 * Loads the stored trial balances of a calculation and returns them in shapes the workbook layer
 * uses: one version alone, a version merged row by row with a comparison version, an XML grid, a
 * unique sheet name, or the rows of a worksheet. GetMergedTrialBalanceInfo first resolves the
 * source version. It then picks a comparison trial balance according to the calculation type. It
 * parses both stored CSV files, merges them on the source key column, and returns the merged CSV
 * together with version metadata. The methods share no state; each call reads from the database
 * context it is given.
 */
using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using Newtonsoft.Json;
using MergedReport = RenveFen.Framework.Model.Entities.MergedReport;

namespace RenveFen.Logic
{
    public static partial class WorkbookLogic
    {
        #region GetMergedTrailBalanceInfo
        /// <summary>
        /// Gets the merged comparison of the selected trial balance to the previous one
        /// and the version metadata
        /// </summary>
        /// <returns>The tuple containing the info and the merged report as trial balance</returns>
        public static async Task<(TBVersionInfo info, TrialBalance mergedReport)> GetMergedTrialBalanceInfo(
			IRenveFenDbContext db, string calculationType, int calculationID, int version, int compareVersion)
        {
            // The info object collects the period-comparison flags, the previous period
            // description and the list of versions, while the merge result is built separately
            // below.
            TBVersionInfo info = new TBVersionInfo();
            MergedReport sourceTrialBalance = null;
            if (version == -1)
            {
                MergedReport trialBalance = await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(db, calculationType, calculationID);
                sourceTrialBalance = trialBalance;
                // When the latest version is requested, the passed compareVersion is replaced by
                // the version just before it. For example, a latest version of 4 gives 3, and a
                // latest version of 1 gives 0, which the next check turns into -1.
                compareVersion = trialBalance.Version.Value - 1;
            }
            else
            {
                sourceTrialBalance = DatabaseSelector.SelectTrialBalanceByCalculationTypeIDAndVersion(
                    db, calculationType, calculationID, version);
            }
            // Normalises any non-positive comparison version to -1, which the type-specific
            // branches below treat as "not chosen yet".
            if (compareVersion <= 0) { compareVersion = -1; }
            info.IsPreviousPeriodTBDifferent = false;
            MergedReport compareTrialBalance = null;

            switch (calculationType)
            {
                case CALCULATION_TYPE_ACCRUAL:
                    RenveFen.Framework.Model.Entities.TaxPeriod taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, calculationID);
                    RenveFen.Framework.Model.Entities.TaxPeriod taxPeriodPrevious = FetchHelper.SelectTaxPeriodPreviousByTaxPeriod(db, taxPeriod);
                    // The previous period can be compared only when it lies in the same tax year
                    // and is a different period, so the first period of a year cannot be compared.
                    info.CanCompareToPreviousPeriod =
                        taxPeriodPrevious.TaxYearID == taxPeriod.TaxYearID && taxPeriodPrevious.TaxPeriodID != taxPeriod.TaxPeriodID;
                    if (info.CanCompareToPreviousPeriod)
                        info.PreviousPeriodDescription = taxPeriodPrevious.Description;
                    else
                        info.PreviousPeriodDescription = string.Empty;
                    (compareVersion, compareTrialBalance, info.IsPreviousPeriodTBDifferent) = await FindComparativeTB(db,
                        calculationType, taxPeriodPrevious.TaxPeriodID, calculationID, info.CanCompareToPreviousPeriod, sourceTrialBalance, compareVersion);
                    break;
                case CALCULATION_TYPE_PROVISIONAL:
                    RenveFen.Framework.Model.Entities.ProvHeader provHeader = await DatabaseSelector.SelectProvHeader(db, calculationID);
                    RenveFen.Framework.Model.Entities.ProvTaxPeriod provTaxPeriod = DatabaseSelector.SelectProvTaxPeriod(db, provHeader.ProvTaxPeriodID);
                    RenveFen.Framework.Model.Entities.ProvTaxPeriod provTaxPeriodPrevious = FetchHelper.SelectProvTaxPeriodPreviousByProvTaxPeriod(db, provHeader.ProvTaxPeriodID);
                    // The comparison uses the latest header of the previous provisional period, so
                    // FindComparativeTB receives a header ID here, not a period ID.
                    RenveFen.Framework.Model.Entities.ProvHeader provHeaderPrevious = DatabaseSelector.SelectProvHeaderLatestForProvTaxPeriod(db, provTaxPeriodPrevious.ProvTaxPeriodID);
                    info.CanCompareToPreviousPeriod =
                        provTaxPeriodPrevious.ProvTaxYearID == provTaxPeriod.ProvTaxYearID && provTaxPeriodPrevious.ProvTaxPeriodID != provTaxPeriod.ProvTaxPeriodID;
                    if (info.CanCompareToPreviousPeriod)
                        info.PreviousPeriodDescription = provTaxPeriodPrevious.Description;
                    else
                        info.PreviousPeriodDescription = string.Empty;
                    (compareVersion, compareTrialBalance, info.IsPreviousPeriodTBDifferent) = await FindComparativeTB(db,
                        calculationType, provHeaderPrevious.ProvHeaderID, calculationID, info.CanCompareToPreviousPeriod, sourceTrialBalance, compareVersion);
                    break;
                case CALCULATION_TYPE_TAXRETURN:
                    // Tax returns compare against the calculation's own earlier versions. With
                    // source version 1, -1 becomes 0 and then 1, so version 1 is compared with
                    // itself.
                    if (compareVersion == -1)
                    {
                        compareVersion = sourceTrialBalance.Version.Value - 1;
                    }
                    if (compareVersion == 0)
                    {
                        compareVersion = 1; // No point to adjust
                    }
                    RenveFen.Framework.Model.Entities.TRYear year = DatabaseSelector.SelectTRYear(db, calculationID);
                    CalcHeader calcHeader = await CalculationLogic.GetClosestApprovedAccrualCalculation(db, year.CompanyID, year.EndDate);
                    // Each handled calculation type must set compareTrialBalance. For any other
                    // type it stays null, and reading OriginalFile below throws.
                    compareTrialBalance = DatabaseSelector.SelectTrialBalanceByCalculationTypeIDAndVersion(
                   db, calculationType, calculationID, compareVersion);
                    break;

            }


            // All stored versions of the calculation, newest first, are condensed into a sequence
            // string for display.
            List<int> tbVersions = DatabaseSelector.SelectTrialBalancesByCalculationTypeAndID(db, calculationType, calculationID).Select(tb => tb.Version.Value).OrderByDescending(ver => ver).ToList();

            info.TBVersions = MiscUtils.GenerateIntSequenceString(tbVersions);

            List<string[]> originalData = FileUtils.ParseCsv(compareTrialBalance.OriginalFile);
            List<string[]> compMerge = FileUtils.ParseCsv(sourceTrialBalance.OriginalFile);
            // Rows of both files are matched by the source's KeyColumn, which is applied to the
            // comparison file as well. The second predicate flags null or empty keys.
            var merger = new Merger<string[], string>(originalData, compMerge, x => x[sourceTrialBalance.KeyColumn], x => string.IsNullOrEmpty(x));
            var mergedData = merger.MergeData();
            // The keys of the merger's second result are stored as InsertedRows so the caller can
            // mark those rows.
            var insertedRows = mergedData.Item2.Keys.ToList();
            // The metadata comes from the source trial balance, and then its file is replaced by
            // the merged CSV.
            var mergedTrialBalance = InitHelper.CopyFrom(new TrialBalance(), sourceTrialBalance);
            mergedTrialBalance.SetOriginalFile(FileUtils.WriteCSV(mergedData.Item1));
            mergedTrialBalance.InsertedRows = MiscUtils.GenerateIntSequenceString(insertedRows);
            mergedTrialBalance.ComparedVersion = compareVersion;
            return (info, mergedTrialBalance);
        }
		#endregion

		#region GetTrialBalance
		/// <summary>Returns the trial balance of the given version, or the latest one when the version is -1.</summary>
		public static async Task<TrialBalance> GetTrialBalance(IRenveFenDbContext db, string calculationType, int calculationID, int version)
		{
			// The same version resolution as GetMergedTrialBalanceInfo is used, but nothing is
			// merged.
			MergedReport sourceTrialBalance = null;
			if (version == -1)
			{
				MergedReport trialBalance = await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(db, calculationType, calculationID);
				sourceTrialBalance = trialBalance;
			}
			else
			{
				sourceTrialBalance = DatabaseSelector.SelectTrialBalanceByCalculationTypeIDAndVersion(
					db, calculationType, calculationID, version);
			}
			// InitHelper.CopyFrom fills a new TrialBalance from the MergedReport entity, so
			// callers receive the TrialBalance type.
			TrialBalance result = InitHelper.CopyFrom(new TrialBalance(), sourceTrialBalance);
			return result;
		}
		#endregion

		#region GetTrialBalanceXML
		/// <summary>
		/// Builds the trial balance grid and its grid definition, wraps both under a root element
		/// named "u", and returns the XML as an unformatted string.
		/// </summary>
		public static async Task<string> GetTrialBalanceXML(
            IRenveFenDbContext db, string calculationType, int calculationID, int version, int compareVersion, LockInfo lockInfo)
        {
            (XmlList grid, Grid gridDefinition) = await CreateTrialBalanceXML(db, calculationType, calculationID, version, compareVersion, lockInfo);
            XmlList xmlOut = new XmlList("u");
            xmlOut.Add(grid);
            xmlOut.Add(gridDefinition);
            return xmlOut.ToXML().ToString(SaveOptions.DisableFormatting);
        }

		#endregion

		#region GetUniqueWorkbookSheetName
		/// <summary>Returns a sheet name that does not yet exist in the rendered workbook</summary>
		public static async Task<string> GetUniqueWorkbookSheetName(IRenveFenDbContext db, string calculationType, int calculationId, string proposedName)
        {
            // Reads the sheet names of the rendered workbook cached for this calculation;
            // Global.CreateUniqueName then derives a name that does not clash with them.
            List<string> existing = (await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, calculationType, calculationId, 0))
                .RenderedWorkbook.Sheets.Select(s => s.Name).ToList();
            string desired = Utilities.Global.CreateUniqueName(proposedName, existing);
            return desired;
        }
        #endregion

        #region GetUsedRange
        /// <summary>
        /// Lazily yields one single-row range for each row of the worksheet's used range, each
        /// spanning the used columns. For example, a used range of B3:D5 yields B3:D3, B4:D4 and
        /// B5:D5.
        /// </summary>
        private static IEnumerable<CellRange> GetUsedRange(Worksheet worksheet)
        {
            // The used range is read only when enumeration starts, so it reflects the worksheet at
            // that moment.
            CellRange usedRange = worksheet.GetUsedRange();
            for (int rowOffset = 0; rowOffset < usedRange.RowCount; rowOffset++)
            {
                yield return worksheet.Range.FromLTRB(usedRange.LeftColumnIndex, usedRange.TopRowIndex + rowOffset,
                    usedRange.RightColumnIndex, usedRange.TopRowIndex + rowOffset);
            }
        }
        #endregion
    }
}
