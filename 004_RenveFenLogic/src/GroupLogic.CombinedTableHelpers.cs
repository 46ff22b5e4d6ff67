/*
 * Helpers for building group-level TR/RTC, RTC and CTC reports. Comparison functions order report
 * column groups, columns, groups and items by values read from each element's MetaData, such as
 * TRPart, income type, an int sequence or a TemplateGroup, so every element being sorted must
 * carry those values. Key builders produce zero-padded strings, so that sorted dictionaries of
 * DataRows come out in sequence order. The merge helpers then collapse rows that share one
 * sequence into a single total row. The nested classes are holders that collect each company's
 * inputs for these reports, and several of their constructors create their collection members
 * empty.
 */
using System;
using System.Collections.Generic;
using System.Data;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
	public static partial class GroupLogic
	{
        /// <summary>
        /// Shared logger for the whole GroupLogic class, created once when the type is initialised.
        /// </summary>
        private static LoggerAdapter Logger = LogManagerAdapter.GetLogger(typeof(GroupLogic));

        /// <summary>
        /// Orders TR/RTC column groups by part, then income type, then sequence.
        /// </summary>
        internal static int CompareTRRTCColumnGroups(Reporting.ColumnGroup left, Reporting.ColumnGroup right)
        {
            // Ordering is decided by part first, so income type and sequence are compared only
            // inside the same part. A default part sorts first and TRPart.Difference sorts last.
            TRPart leftPart = left.MetaData.Find<TRPart>();
            TRPart rightPart = right.MetaData.Find<TRPart>();

            if (leftPart == rightPart)
            {
                RTCLogic.RTCIncomeType leftIncomeType = left.MetaData.Find<RTCLogic.RTCIncomeType>();
                RTCLogic.RTCIncomeType rightIncomeType = right.MetaData.Find<RTCLogic.RTCIncomeType>();

                if (leftIncomeType == rightIncomeType)
                {
                    // Reached only when both part and income type match. The int stored in
                    // MetaData is the column group's sequence, so sequences 2 and 5 give -3 and
                    // the left group comes first.
                    int leftSequence = left.MetaData.Find<int>();
                    int rightSequence = right.MetaData.Find<int>();
                    return leftSequence - rightSequence;
                }

                // A default income type sorts before any set income type within the same part.
                if (leftIncomeType == default(RTCLogic.RTCIncomeType))
                {
                    return -1;
                }

                return 1;
            }

            // This is checked before the right side, so a left default part always sorts first.
            if (leftPart == default(TRPart))
            {
                return -1;
            }

            if (rightPart == default(TRPart))
            {
                return 1;
            }

            // Both parts are set and differ here. Difference goes after the other part, so Accrual
            // against Difference gives -1, and Difference against Accrual gives 1.
            if (leftPart == TRPart.Difference)
            {
                return 1;
            }

            return -1;
        }

        internal static int CompareTRRTCColumns(Reporting.Column left, Reporting.Column right)
        {
            // Columns are ordered only by the int sequence in their MetaData. A negative result
            // puts the left column first.
            int leftSequence = left.MetaData.Find<int>();
            int rightSequence = right.MetaData.Find<int>();
            return leftSequence - rightSequence;
        }

        internal static int CompareTRRTCGroups(Reporting.Group left, Reporting.Group right)
        {
            TemplateGroup leftGroup = left.MetaData.Find<TemplateGroup>();
            TemplateGroup rightGroup = right.MetaData.Find<TemplateGroup>();

            // Groups with the same code count as equal whatever their sequence. Otherwise the
            // TemplateGroup sequence decides the order.
            if (leftGroup.GroupCode.Equals(rightGroup.GroupCode))
            {
                return 0;
            }

            return leftGroup.Sequence - rightGroup.Sequence;
        }

        internal static int CompareTRRTCItems(Reporting.Item left, Reporting.Item right)
        {
            // Ordinal comparison orders item codes by character value, independent of culture.
            return string.Compare(left.Code, right.Code, StringComparison.Ordinal);
        }

        internal static string FormatTRRTCItemName(string groupCode, string text, int sequence)
        {
            // && binds tighter than ||, so the test reads (RTC_E with sequence below 5) or RTC_J
            // or RTC_K. For example, sequence 3 with text "Sales" in RTC_J gives "003:Sales".
            // Sequence 7 in RTC_E fails the test and returns the text unchanged.
            if (groupCode == "RTC_E" && sequence < 5 || (groupCode == "RTC_J" || groupCode == "RTC_K"))
            {
                return string.Format("{0:000}:{1}", sequence, text);
            }

            return text;
        }

        /// <summary>
        /// Finds the child with the given code, or adds it with a zero value.
        /// </summary>
        internal static T GetOrAddTRRTCChild<T>(Reporting.ICodedObjectParent<T> parent, string code, string newName, object[] newMetaData) where T : Reporting.Item
        {
            // Existing children are returned as they are, so the name and metadata given here
            // apply only when a child is created.
            T child;

            if (parent.IndexOf(code) >= 0)
            {
                child = parent.GetChild(code);
            }
            else
            {
                // A new child gets a zero Decimal value, so later code that reads
                // GetValue<Decimal> and adds to it starts from 0.
                child = parent.AddChild(code, newName, newMetaData);
                child.InitialiseData(0, typeof(Decimal));
            }

            return child;
        }

        internal static void AddTRRTCInclusionValue(Reporting.Data existingData, Decimal newValue, Decimal inclusionPercentage, Reporting.Data totalData)
        {
            // The percentage is a whole-number percent. A new value of 200 at 75 gives 200 × 0.75
            // = 150.
            Decimal includedValue = newValue * (inclusionPercentage / 100M);
            // The same included amount is added to the item's data and to the running total, so
            // the total stays equal to the sum of the included values added through this method.
            existingData.SetValue(existingData.GetValue<Decimal>() + includedValue);
            totalData.SetValue(totalData.GetValue<Decimal>() + includedValue);
        }

        /// <summary>
        /// Orders RTC column groups by income type, then sequence.
        /// </summary>
        internal static int CompareRTCColumnGroups(Reporting.ColumnGroup left, Reporting.ColumnGroup right)
        {
            // Same rule as the TR/RTC comparer without the part level: a default income type sorts
            // first, and within one income type the int sequence decides.
            RTCLogic.RTCIncomeType leftIncomeType = left.MetaData.Find<RTCLogic.RTCIncomeType>();
            RTCLogic.RTCIncomeType rightIncomeType = right.MetaData.Find<RTCLogic.RTCIncomeType>();

            if (leftIncomeType == rightIncomeType)
            {
                int leftSequence = left.MetaData.Find<int>();
                int rightSequence = right.MetaData.Find<int>();
                return leftSequence - rightSequence;
            }

            if (leftIncomeType == default(RTCLogic.RTCIncomeType))
            {
                return -1;
            }

            return 1;
        }

        internal static int CompareRTCColumns(Reporting.Column left, Reporting.Column right)
        {
            // Orders RTC columns by the int sequence stored in their MetaData.
            int leftSequence = left.MetaData.Find<int>();
            int rightSequence = right.MetaData.Find<int>();
            return leftSequence - rightSequence;
        }

        internal static int CompareRTCGroups(Reporting.Group left, Reporting.Group right)
        {
            TemplateGroup leftGroup = left.MetaData.Find<TemplateGroup>();
            TemplateGroup rightGroup = right.MetaData.Find<TemplateGroup>();

            // Equal group codes count as the same group, and otherwise TemplateGroup sequence sets
            // the order.
            if (leftGroup.GroupCode.Equals(rightGroup.GroupCode))
            {
                return 0;
            }

            return leftGroup.Sequence - rightGroup.Sequence;
        }

        internal static int CompareRTCItems(Reporting.Item left, Reporting.Item right)
        {
            // Ordinal comparison of item codes, the same as the TR/RTC item comparer.
            return string.Compare(left.Code, right.Code, StringComparison.Ordinal);
        }

        internal static string GetRTCTemplateGroupKey(TemplateGroup templateGroup)
        {
            // Three-digit padding makes string order follow sequence for sequences below 1000.
            // Sequence 7 with code "RTC_A" gives "007RTC_A", which sorts before "012RTC_B".
            return string.Format("{0:000}{1}", templateGroup.Sequence, templateGroup.GroupCode);
        }

        internal static string GetRTCCompanyTotalKey(string totalType, Company company)
        {
            // Joins the total type and company ID with "::". For example, type "Sales" and company
            // 12 give "Sales::12".
            return string.Format("{0}::{1}", totalType, company.CompanyID);
        }

        internal static string GetRTCCategoryTotalKey(string totalType, Company company, CompanyIncomeCategory cic)
        {
            // Company and category IDs are both read from the category record. For example,
            // "Sales", company 12 and category 3 give "Sales::12::3".
            return string.Format("{0}::{1}::{2}", totalType, cic.CompanyID, cic.CompanyIncomeCategoryID);
        }

        internal static string GetRTCTotalKey(string totalType)
        {
            // Group-wide total key, such as "Sales" giving "SalesTotal".
            return totalType + "Total";
        }

        /// <summary>
        /// Gets the section code for the given TR part.
        /// </summary>
        internal static string GetTRPartCode(TRPart part)
        {
            // The codes returned here are the section types that GetCTCSectionValue switches on.
            if (part == default(TRPart))
            {
                return "TR";
            }

            if (part == TRPart.Accrual)
            {
                return "TA";
            }

            // Every part other than the default and Accrual maps to "D".
            return "D";
        }

        private static void AddCTCRowIfMissing(SortedDictionary<string, DataRow> rowGroup, string key, string description, int sequence, DataTable ctcTable)
        {
            // Only the first call for a key creates a row. Later calls leave its description and
            // sequence unchanged. NewRow builds a row with the table's schema but does not add it
            // to the table's Rows.
            if (!rowGroup.ContainsKey(key))
            {
                rowGroup[key] = ctcTable.NewRow();
                rowGroup[key]["Item"] = description;
                rowGroup[key]["Sequence"] = sequence;
            }
        }

        internal static string GetCTCGroupKey(TemplateGroup group)
        {
            // Zero-padded sequence then group code, so groups in a sorted dictionary follow
            // sequence order for sequences below 1000.
            return string.Format("{0:000}{1}", group.Sequence, group.GroupCode);
        }

        internal static string GetCTCItemKey(int itemCounter, int seq, string description)
        {
            // Counter, sequence and description are padded to 2 and 3 digits. For example, (4, 12,
            // "Interest") gives "04:012:Interest", so items sort by counter, then sequence, then
            // text.
            return string.Format("{0:00}:{1:000}:{2}", itemCounter, seq, description);
        }

        internal static string GetCTCRoyaltyAdjustmentKey(int itemCounter)
        {
            // Sequence 0 puts the royalty adjustment ahead of the other items that share its
            // counter.
            return GetCTCItemKey(itemCounter, 0, "Group royalty adjustment");
        }

        internal static string GetCTCCompanyTotalKey(string totalType, Company company)
        {
            // Joins the total type and company ID with "::", in the same format as the RTC company
            // total key.
            return string.Format("{0}::{1}", totalType, company.CompanyID);
        }

        internal static string GetCTCCategoryTotalKey(string totalType, Company company, CompanyIncomeCategory cic)
        {
            // Category IDs come from the category record, in the same format as the RTC category
            // total key.
            return string.Format("{0}::{1}::{2}", totalType, cic.CompanyID, cic.CompanyIncomeCategoryID);
        }

        internal static string GetCTCTotalKey(string totalType)
        {
            // Group-wide CTC total key, formed by adding "Total" to the type.
            return totalType + "Total";
        }

        /// <summary>
        /// Gets the value for the section: TR, TA or the difference between them.
        /// </summary>
        internal static Decimal? GetCTCSectionValue(string sectionType, Decimal trValue, Decimal? taValue)
        {
            // "TA" passes a null value through as null, while "D" treats a missing TA value as 0.
            // TR 100 with no TA gives 100. Any other section type returns null.
            switch (sectionType)
            {
                case "TR":
                    return trValue;
                case "TA":
                    return taValue;
                case "D":
                    return trValue - taValue.GetValueOrDefault();
                default:
                    return null;
            }
        }

        /// <summary>
        /// Gets the section value after applying the company's inclusion percentage.
        /// </summary>
        internal static Decimal? GetCTCInclusionSectionValue(string sectionType, Decimal trValue, Decimal? taValue, Company company)
        {
            // The percentage is applied before the section is chosen, so "D" is the difference of
            // the included values. At 50%, TR 200 and TA 80 give 100 - 40 = 60.
            Decimal includedTRValue = trValue * (company.InclusionPercentage / 100M);
            // Multiplying a null Decimal? yields null, so a missing TA value stays missing.
            Decimal? includedTAValue = taValue * (company.InclusionPercentage / 100M);

            return GetCTCSectionValue(sectionType, includedTRValue, includedTAValue);
        }

        /// <summary>
        /// Replaces the rows with the given sequence by a single row holding their column totals.
        /// </summary>
        internal static List<DataRow> MergeCTCSequenceRows(List<DataRow> collection, string displayText, int seqNo)
        {
            // The collection must hold at least one row, because the first row supplies the table
            // schema for the merged row. All rows must come from a table with "Item" and
            // "Sequence" columns.
            List<DataRow> result = new List<DataRow>();
            int columnCount = collection[0].Table.Columns.Count;
            DataRow mergedRow = collection[0].Table.NewRow();

            mergedRow["Item"] = displayText;
            mergedRow["Sequence"] = seqNo;
            mergedRow[2] = 0;

            // Indexes 0 and 1 keep the values set above. Each other index gets the sum of that
            // column over the rows whose Sequence equals seqNo. Null cells are skipped, and
            // non-null cells must hold Decimal values for the cast.
            for (int column = 0; column < columnCount; column++)
            {
                if (column != 0 && column != 1)
                {
                    Decimal columnTotal = 0;

                    foreach (DataRow row in collection)
                    {
                        if (row["Sequence"] != DBNull.Value && (int)row["Sequence"] == seqNo && row[column] != DBNull.Value)
                        {
                            columnTotal += (Decimal)row[column];
                        }
                    }

                    mergedRow[column] = columnTotal;
                }
            }

            Boolean mergedRowAdded = false;

            // The merged row takes the place of the first matching row, and the later matches are
            // dropped. Rows with no sequence or another sequence keep their order. Sequences [1,
            // 5, 5, 2] merged on 5 give [1, merged, 2]. If no row matches, the result holds the
            // same rows as the input.
            foreach (DataRow row in collection)
            {
                if (row["Sequence"] == DBNull.Value)
                {
                    result.Add(row);
                }
                else if ((int)row["Sequence"] != seqNo)
                {
                    result.Add(row);
                }
                else if (!mergedRowAdded)
                {
                    mergedRowAdded = true;
                    result.Add(mergedRow);
                }
            }

            return result;
        }

        private static void AddCTCExportRowIfMissing(SortedDictionary<string, DataRow> rowGroup, string key, string description, int sequence, DataTable ctcTable)
        {
            // Creates the detached row for a key only once. Later calls for the same key keep the
            // first description and sequence.
            if (!rowGroup.ContainsKey(key))
            {
                rowGroup[key] = ctcTable.NewRow();
                rowGroup[key]["Item"] = description;
                rowGroup[key]["Sequence"] = sequence;
            }
        }

        internal static string GetCTCExportGroupKey(TemplateGroup group)
        {
            // Zero-padded sequence then group code, the same format as GetCTCGroupKey.
            return string.Format("{0:000}{1}", group.Sequence, group.GroupCode);
        }

        internal static string GetCTCExportItemKey(int itemCounter, int seq, string description)
        {
            // Same "counter:sequence:description" format as GetCTCItemKey. For example, (1, 5,
            // "Fees") gives "01:005:Fees".
            return string.Format("{0:00}:{1:000}:{2}", itemCounter, seq, description);
        }

        internal static string GetCTCExportRoyaltyAdjustmentKey(int itemCounter)
        {
            // Sequence 0 places the royalty adjustment first among the items with its counter.
            return GetCTCExportItemKey(itemCounter, 0, "Group royalty adjustment");
        }

        internal static string GetCTCExportCompanyKey(Company company)
        {
            // Company name comes before the ID, so sorted keys order companies by name. The ID
            // separates companies that share a name.
            return string.Format("{0}::{1}", company.CompanyName, company.CompanyID);
        }

        internal static string GetCTCExportCategoryKey(Company company, CompanyIncomeCategory cic)
        {
            // Company name and category description are joined with no separator, then the IDs
            // follow after "::". Keys therefore sort by name and description first.
            return string.Format("{0}{1}::{2}::{3}", company.CompanyName, cic.CategoryDescription, cic.CompanyID, cic.CompanyIncomeCategoryID);
        }

        /// <summary>
        /// Replaces the rows with the given sequence by a single row holding their column totals.
        /// </summary>
        internal static List<DataRow> MergeCTCExportSequenceRows(List<DataRow> collection, string displayText, int seqNo)
        {
            // Needs at least one row, and the first row's table supplies the schema. The table
            // must have "Item", "Sequence" and "Total" columns.
            List<DataRow> result = new List<DataRow>();
            int columnCount = collection[0].Table.Columns.Count;
            DataRow mergedRow = collection[0].Table.NewRow();

            mergedRow["Item"] = displayText;
            mergedRow["Sequence"] = seqNo;
            mergedRow["Total"] = 0;

            // Indexes 0 and 2 keep the values set above. Each other index, including any column
            // set by name earlier, is overwritten with its total over the rows whose Sequence
            // equals seqNo.
            for (int column = 0; column < columnCount; column++)
            {
                if (column == 0 || column == 2)
                {
                    continue;
                }

                Decimal columnTotal = 0;

                foreach (DataRow row in collection)
                {
                    if (row["Sequence"] != DBNull.Value && (int)row["Sequence"] == seqNo && row[column] != DBNull.Value)
                    {
                        columnTotal += (Decimal)row[column];
                    }
                }

                mergedRow[column] = columnTotal;
            }

            Boolean mergedRowAdded = false;

            // The merged row replaces the first row with the sequence, and later rows with it are
            // dropped. Other rows keep their order. If nothing matches, no merged row is added.
            foreach (DataRow row in collection)
            {
                if (row["Sequence"] == DBNull.Value)
                {
                    result.Add(row);
                }
                else if ((int)row["Sequence"] != seqNo)
                {
                    result.Add(row);
                }
                else if (!mergedRowAdded)
                {
                    mergedRowAdded = true;
                    result.Add(mergedRow);
                }
            }

            return result;
        }

        internal static string GetCTCExportTemplateGroupKey(TemplateGroup templateGroup)
        {
            // Zero-padded sequence then group code, so keys sort by sequence for values below
            // 1000.
            return string.Format("{0:000}{1}", templateGroup.Sequence, templateGroup.GroupCode);
        }

        /// <summary>
        /// Temporary class to collate data
        /// </summary>
        private class CompanyGroupCBCData
        {
            public Company Company { get; set; }
            public Boolean StartMatchesTaxYear { get; set; }
            public TaxPeriod FirstTaxPeriod { get; set; }
            public TaxPeriod LastTaxPeriod { get; set; }
            public List<TaxYear> TaxYears { get; set; }
            public Currency FunctionalCurrency { get; set; }
            public Dictionary<Int32, TaxPeriod> LastTaxPeriods { get; set; }

            public Dictionary<Int32, CBC> CBCs { get; set; }
            public TaxPeriod PreviousTaxPeriod { get; set; }
            public CBC PreviousCBC { get; set; }

            // For output
            public CBC MostRecentCBC { get; set; }
            public CBCNote MostRecentCBCNote { get; set; }
            public CalcHeader MostRecentCalculation { get; set; }

            public CompanyGroupCBCData()
            {
                // Only the two dictionaries are created here. TaxYears and the other reference
                // members stay null until a caller assigns them.
                this.LastTaxPeriods = new Dictionary<Int32, TaxPeriod>();
                this.CBCs = new Dictionary<int, CBC>();
            }
        }

        /// <summary>
        /// Per-company inputs for the combined TR/RTC report. The constructor creates the three
        /// lists empty so callers can add to them directly.
        /// </summary>
        public class CompanyGroupTRRTCData : BaseCompanyRTCData
        {
            public TRYear TRYear { get; set; }
            public TRRTCHeader TRRTC { get; set; }
            public List<CalculationGroup> TRRTCCalcGroups { get; set; }
            public List<CalculationItem> TRRTCCalcItems { get; set; }
            public List<TRRTCItem> TRRTCItems { get; set; }
            public Boolean CalcCreatedAfterVersion180 { get; set; }

            public CompanyGroupTRRTCData()
            {
                this.TRRTCCalcGroups = new List<CalculationGroup>();
                this.TRRTCCalcItems = new List<CalculationItem>();
                this.TRRTCItems = new List<TRRTCItem>();
            }
        }

        /// <summary>
        /// Pairs a built TR/RTC report with its capex display flags, which are looked up by income
        /// type and then by an int key. Both members are set only by the constructor, which stores
        /// the references it is given.
        /// </summary>
        public class CombinedTRRTC
        {
            public Reporting.Report Report { get; }
            public Dictionary<RTCLogic.RTCIncomeType, Dictionary<int, bool>> ShowCapex { get; }

            public CombinedTRRTC(Reporting.Report report, Dictionary<RTCLogic.RTCIncomeType, Dictionary<int, bool>> showCapex)
            {
                this.Report = report;
                this.ShowCapex = showCapex;
            }
        }

        /// <summary>
        /// Per-company inputs for the group RTC report. The lists start empty, while the headers,
        /// tax period and CBC stay null until assigned.
        /// </summary>
        public class CompanyGroupRTCData : BaseCompanyRTCData
        {
            public TaxPeriod TaxPeriod { get; set; }
            public CalcHeader CalcHeader { get; set; }
            public List<CalculationGroup> RTCCalcGroups { get; set; }
            public List<CalculationItem> RTCCalcItems { get; set; }
            public RTCHeader RTC { get; set; }
            public List<RTCItem> RTCItems { get; set; }
            public CBC CBC { get; set; }
            public Boolean CalcCreatedAfterVersion180 { get; set; }
            public Boolean IsDesignatedEntity { get; set; }

            public CompanyGroupRTCData()
            {
                this.RTCCalcGroups = new List<CalculationGroup>();
                this.RTCCalcItems = new List<CalculationItem>();
                this.RTCItems = new List<RTCItem>();
            }
        }

        /// <summary>
        /// Pairs a built RTC report with its capex display flags by income type and int key. Both
        /// are fixed at construction.
        /// </summary>
        public class CombinedRTC
        {
            public Reporting.Report Report { get; }
            public Dictionary<RTCLogic.RTCIncomeType, Dictionary<int, bool>> ShowCapex { get; }

            public CombinedRTC(Reporting.Report report, Dictionary<RTCLogic.RTCIncomeType, Dictionary<int, bool>> showCapex)
            {
                this.Report = report;
                this.ShowCapex = showCapex;
            }
        }

        /// <summary>
        /// Per-company inputs for the TR/CTC report, including rates and exchange rates. The six
        /// lists start empty, and all other members stay at their defaults until set.
        /// </summary>
        public class CompanyGroupTRCTCData
        {
            public Company Company { get; set; }
            public List<Group> Groups { get; set; }
            public TRYear TRYear { get; set; }
            public CalcHeader Calculation { get; set; }
            public TaxPeriod CalculationTaxPeriod { get; set; }
            public Boolean RoyaltyAvailable { get; set; }
            public List<CompanyIncomeCategory> CICs { get; set; }
            public List<CICRate> CICRates { get; set; }
            public List<CalculationGroup> CTCCalcGroups { get; set; }
            public List<CalculationItem> CTCCalcItems { get; set; }
            public List<TRCTCItem> TRCTCItems { get; set; }
            public ExchangeRate LCFCExchangeRate { get; set; }
            public Currency FunctionalCurrency { get; set; }
            public ExchangeRate FCRCExchangeRate { get; set; }
            public Boolean IsDesignatedEntity { get; set; }
            public Boolean CalcCreatedAfter142 { get; set; }
            public Boolean CalcCreatedAfter180 { get; set; }

            public CompanyGroupTRCTCData()
            {
                this.Groups = new List<Group>();
                this.CICs = new List<CompanyIncomeCategory>();
                this.CICRates = new List<CICRate>();
                this.CTCCalcGroups = new List<CalculationGroup>();
                this.CTCCalcItems = new List<CalculationItem>();
                this.TRCTCItems = new List<TRCTCItem>();
            }
        }

        /// <summary>
        /// Per-company inputs for the group CTC report, including DISBS items and mappings. The
        /// constructor creates all ten lists empty.
        /// </summary>
        public class CompanyGroupCTCData
        {
            public Company Company { get; set; }
            public Boolean IsDesignatedEntity { get; set; }
            public Boolean CalcCreatedAfter142 { get; set; }
            public List<Group> Groups { get; set; }
            public TaxPeriod TaxPeriod { get; set; }
            public CalcHeader CalcHeader { get; set; }
            public Boolean RoyaltyAvailable { get; set; }
            public List<CompanyIncomeCategory> CICs { get; set; }
            public List<CICRate> CICRates { get; set; }
            public List<CalculationGroup> CTCCalcGroups { get; set; }
            public List<CalculationItem> CTCCalcItems { get; set; }
            public List<CTCItem> CTCItems { get; set; }
            public List<DISBSItem> DISBSItems { get; set; }
            public List<DISBSMapping> DISBSMappings { get; set; }
            public List<CalculationGroup> DISBSCalcGroups { get; set; }
            public List<CalculationItem> DISBSCalcItems { get; set; }
            public ExchangeRate LCFCExchangeRate { get; set; }
            public Currency FunctionalCurrency { get; set; }
            public ExchangeRate FCRCExchangeRate { get; set; }
            public CBC CBC { get; set; }
            public Boolean CalcCreatedAfter180 { get; set; }

            public CompanyGroupCTCData()
            {
                this.Groups = new List<Group>();
                this.CICs = new List<CompanyIncomeCategory>();
                this.CICRates = new List<CICRate>();
                this.CTCCalcGroups = new List<CalculationGroup>();
                this.CTCCalcItems = new List<CalculationItem>();
                this.CTCItems = new List<CTCItem>();
                this.DISBSItems = new List<DISBSItem>();
                this.DISBSMappings = new List<DISBSMapping>();
                this.DISBSCalcGroups = new List<CalculationGroup>();
                this.DISBSCalcItems = new List<CalculationItem>();
            }
        }

        internal partial class CompanyGroupCTLData
        {
            /// <summary>
            /// Working state for collating a company's CTL data over its tax years. It holds the
            /// period range, journal items and CTL headers keyed by Int32, the previous period's
            /// values and the most recent CTL with its calculation.
            /// </summary>
            public Company Company { get; set; }
            public Boolean StartMatchesTaxYear { get; set; }
            public TaxPeriod FirstTaxPeriod { get; set; }
            public TaxPeriod LastTaxPeriod { get; set; }
            public List<TaxYear> TaxYears { get; set; }
            public Currency FunctionalCurrency { get; set; }
            public Dictionary<Int32, List<TaxJournalItem>> JournalItems { get; set; }
            public Dictionary<Int32, List<TaxPeriod>> LocalCurrencyChangeTaxPeriodGroups { get; set; }
            public Dictionary<Int32, TaxPeriod> LastTaxPeriods { get; set; }
            public Dictionary<Int32, List<CalcHeader>> LocalCurrencyChangeCalculations { get; set; }
            public Dictionary<Int32, CTLHeader> CTLs { get; set; }
            public Dictionary<Int32, CTCItem> CTC_N { get; set; }
            public List<CompanyJournal> CompanyJournals { get; set; }
            public CTLOBHeader CTLOB { get; set; }
            public TaxPeriod PreviousTaxPeriod { get; set; }
            public List<TaxJournalItem> PreviousJournalItems { get; set; }
            public CTCItem PreviousCTC_N { get; set; }
            public CTLHeader MostRecentCTL { get; set; }
            public List<CalculationGroup> MostRecentCTLCalcGroups { get; set; }
            public List<CalculationItem> MostRecentCTLCalcItems { get; set; }
            public List<CTLItem> MostRecentCTLItems { get; set; }
            public CalcHeader MostRecentCalculation { get; set; }
            public List<CBC> CBCs { get; set; }
        }
    }
}
