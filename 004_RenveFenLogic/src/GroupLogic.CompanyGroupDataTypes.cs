/*
 * Holds bundles of per-company data that GroupLogic assembles and passes around during group
 * processing. Each class is a plain property bag whose constructor fills every collection it
 * initialises with an empty instance, so callers can add entries or enumerate without first
 * testing for null. Scalar references such as the company, tax periods, headers and currencies are
 * not set by any constructor here and stay null until the loading code assigns them. Most
 * collections come as a dictionary keyed by an int plus flat lists under Previous and MostRecent
 * prefixes, so one value can be looked up per key while a single earlier or latest set is kept
 * alongside.
 */
using MoreLinq;
using System.Collections.Generic;
using System.Dynamic;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using CBC = RenveFen.Framework.Model.Entities.CBC;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using Company = RenveFen.Framework.Model.Entities.Company;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using Currency = RenveFen.Framework.Model.Entities.Currency;
using Group = RenveFen.Framework.Model.Entities.Group;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using TemplateItem = RenveFen.Framework.Model.Entities.TemplateItem;

namespace RenveFen.Logic
{
	public static partial class GroupLogic
    {
		internal partial class CompanyGroupCTLData
        {
			/// <summary>
			/// Gives each collection this constructor touches an empty instance, so code that fills
			/// the object can call Add or use an indexer straight away instead of allocating first.
			/// </summary>
			public CompanyGroupCTLData()
            {
				// A freshly built instance has a zero count in every dictionary, so a lookup by
				// key must use TryGetValue or ContainsKey; the indexer throws KeyNotFoundException
				// for a key that was never added.
				JournalItems = new Dictionary<int, List<TaxJournalItem>>();
				LocalCurrencyChangeTaxPeriodGroups = new Dictionary<int, List<TaxPeriod>>();
				LastTaxPeriods = new Dictionary<int, TaxPeriod>();
				LocalCurrencyChangeCalculations = new Dictionary<int, List<CalcHeader>>();
                // LastTaxPeriods, CTLs and CTC_N map each key to one object rather than a list, so
                // assigning through the indexer twice with the same key keeps only the last value.
                CTLs = new Dictionary<int, CTLHeader>();
                CTC_N = new Dictionary<int, CTCItem>();
                CompanyJournals = new List<CompanyJournal>();
				PreviousJournalItems = new List<TaxJournalItem>();
				MostRecentCTLCalcGroups = new List<CalculationGroup>();
				MostRecentCTLCalcItems = new List<CalculationItem>();
				MostRecentCTLItems = new List<CTLItem>();
				CBCs = new List<CBC>();
			}
		}

        /// <summary>
        /// Public property bag whose constructor leaves Company, the tax periods, TaxYears,
        /// FunctionalCurrency and every header-style property null, so any reader of those members
        /// must handle null until they are assigned.
        /// </summary>
        public class CompanyGroupDDTData
        {
            public Company Company { get; set; }
            /// <summary>
            /// A bool auto-property, so it reads false until set; that default is indistinguishable
            /// from an explicit false.
            /// </summary>
            public bool StartMatchesTaxYear { get; set; }
            public TaxPeriod FirstTaxPeriod { get; set; }
            public TaxPeriod LastTaxPeriod { get; set; }
            /// <summary>
            /// Not created by the constructor, unlike the dictionaries below, so enumerating
            /// TaxYears on a new instance throws NullReferenceException.
            /// </summary>
            public List<TaxYear> TaxYears { get; set; }

			/// <summary>
			/// Here a single Currency is held for the whole object, whereas
			/// CompanyGroupRotatedDDTData keeps a CompanyCurrency per int key plus separate
			/// previous and most recent values.
			/// </summary>
			public Currency FunctionalCurrency { get; set; }
			public Dictionary<int, List<TaxPeriod>> LocalCurrencyChangeTaxPeriodGroups { get; set; }
            public Dictionary<int, List<DDTItem>> DDTItems { get; set; }
			public Dictionary<int, List<DDTMapping>> DDTMappings { get; set; }
            public Dictionary<int, List<CalculationGroup>> CalculationGroups { get; set; }
            public Dictionary<int, List<CalculationItem>> CalculationItems { get; set; }

            /// <summary>
            /// PreviousTaxPeriod and PreviousDDT stay null while the three lists under them start
            /// empty, so an empty list alone does not show whether previous data was loaded; the
            /// header must be checked too.
            /// </summary>
            public TaxPeriod PreviousTaxPeriod { get; set; }
            public DDTHeader PreviousDDT { get; set; }
            public List<DDTItem> PreviousDDTItems { get; set; }
            public List<CalculationGroup> PreviousCalculationGroups { get; set; }
            public List<CalculationItem> PreviousCalculationItems { get; set; }

            public DDTHeader MostRecentDDT { get; set; }
            public List<DDTItem> MostRecentDDTItems { get; set; }
            public List<DDTMapping> MostRecentDDTMappings { get; set; }

            public CalcHeader MostRecentCalculation { get; set; }
            public List<DTCOpeningBalance> MostRecentDTCOpeningBalances { get; set; }
            public List<DTCItem> MostRecentDTCItems { get; set; }
            /// <summary>
            /// Defaults to false, so a mismatch is only reported if loading code explicitly sets
            /// it.
            /// </summary>
            public bool MostRecentDTCMismatch { get; set; }

            public List<CBC> CBCs { get; set; }

			/// <summary>
			/// Both the keyed dictionaries and the Previous and MostRecent lists are allocated
			/// here, eight lists and five dictionaries in all, so only the non-collection members
			/// need assigning before use.
			/// </summary>
			public CompanyGroupDDTData()
			{
				LocalCurrencyChangeTaxPeriodGroups = new Dictionary<int, List<TaxPeriod>>();
                DDTItems = new Dictionary<int, List<DDTItem>>();
				DDTMappings = new Dictionary<int, List<DDTMapping>>();
                CalculationGroups = new Dictionary<int, List<CalculationGroup>>();
                CalculationItems = new Dictionary<int, List<CalculationItem>>();
                PreviousDDTItems = new List<DDTItem>();
                PreviousCalculationGroups = new List<CalculationGroup>();
                PreviousCalculationItems = new List<CalculationItem>();
                MostRecentDDTItems = new List<DDTItem>();
                MostRecentDDTMappings = new List<DDTMapping>();
                MostRecentDTCOpeningBalances = new List<DTCOpeningBalance>();
                MostRecentDTCItems = new List<DTCItem>();
                CBCs = new List<CBC>();
            }
        }

        /// <summary>
        /// Extends the DDT shape with journals, journal headers and items, DTC items and their own
        /// calculation groups and items, and tracks local and functional currency separately, each
        /// per key, as a previous value and as a most recent value.
        /// </summary>
        public class CompanyGroupRotatedDDTData
        {
            public Company Company { get; set; }
            public bool StartMatchesTaxYear { get; set; }
            public TaxPeriod FirstTaxPeriod { get; set; }
            public TaxPeriod LastTaxPeriod { get; set; }
            public List<TaxYear> TaxYears { get; set; }
            public List<CompanyJournal> CompanyJournals { get; set; }
            public Dictionary<int, List<TaxPeriod>> LocalCurrencyChangeTaxPeriodGroups { get; set; }
            /// <summary>
            /// Keyed to CompanyCurrency while PreviousLocalCurrency and MostRecentLocalCurrency
            /// hold Currency, so the per-key values and the two single values are different types
            /// and cannot be assigned to one another directly.
            /// </summary>
            public Dictionary<int, CompanyCurrency> LocalCurrency { get; set; }
            public Dictionary<int, CompanyCurrency> FunctionalCurrency { get; set; }
            public Dictionary<int, List<DDTItem>> DDTItems { get; set; }
            public Dictionary<int, List<DDTMapping>> DDTMappings { get; set; }
            public Dictionary<int, List<CalculationGroup>> DDTCalculationGroups { get; set; }
            public Dictionary<int, List<CalculationItem>> DDTCItems { get; set; }
            public Dictionary<int, List<DTCItem>> DTCItems { get; set; }
            /// <summary>
            /// JournalHeader maps each key to one header, so adding the same key twice with Add
            /// throws ArgumentException while the indexer overwrites.
            /// </summary>
            public Dictionary<int, TaxJournalHeader> JournalHeader { get; set; }
            public Dictionary<int, List<TaxJournalItem>> JournalItems { get; set; }
			public Dictionary<int, List<CalculationGroup>> DTCCalcGroups { get; set; }
            public Dictionary<int, List<CalculationItem>> DTCCalcItems { get; set; }

            public Currency PreviousLocalCurrency { get; set; }
            public Currency PreviousFunctionalCurrency { get; set; }
            public TaxPeriod PreviousTaxPeriod { get; set; }
            public DDTHeader PreviousDDT { get; set; }
            public List<DDTItem> PreviousDDTItems { get; set; }
            public List<DDTMapping> PreviousDDTMappings { get; set; }
            public List<CalculationGroup> PreviousDDTCalculationGroups { get; set; }
            public List<CalculationItem> PreviousDDTCItems { get; set; }
            public List<DTCItem> PreviousDTCItems { get; set; }
            /// <summary>
            /// PreviousJournalHeader and PreviousDDT are left null by the constructor although
            /// PreviousJournalItems and PreviousDDTItems are created empty.
            /// </summary>
            public TaxJournalHeader PreviousJournalHeader { get; set; }
            public List<TaxJournalItem> PreviousJournalItems { get; set; }
            public List<CalculationGroup> PreviousDTCalcGroups { get; set; }
            public List<CalculationItem> PreviousDTCalcItems { get; set; }
            

            public Currency MostRecentLocalCurrency { get; set; }
            public Currency MostRecentFunctionalCurrency { get; set; }
            public DDTHeader MostRecentDDT { get; set; }
            public List<DDTItem> MostRecentDDTItems { get; set; }
            public List<DDTMapping> MostRecentDDTMappings { get; set; }
            public List<DTCItem> MostRecentDTCItems { get; set; }
            /// <summary>
            /// False by default, like the matching flag on the other DDT and DISBS classes.
            /// </summary>
            public bool MostRecentDTCMismatch { get; set; }
            public CalcHeader MostRecentCalculation { get; set; }
            public List<TaxJournalItem> MostRecentJournalItems { get; set; }
            public List<CBC> CBCs { get; set; }

            /// <summary>
            /// Thirteen dictionaries and fourteen lists are allocated here; the currencies,
            /// headers, tax periods, TaxYears and MostRecentCalculation stay null.
            /// </summary>
            public CompanyGroupRotatedDDTData()
			{
				CompanyJournals = new List<CompanyJournal>();
                LocalCurrencyChangeTaxPeriodGroups = new Dictionary<int, List<TaxPeriod>>();
                LocalCurrency = new Dictionary<int, CompanyCurrency>();
                FunctionalCurrency = new Dictionary<int, CompanyCurrency>();
                DDTItems = new Dictionary<int, List<DDTItem>>();
                DDTMappings = new Dictionary<int, List<DDTMapping>>();
                DDTCalculationGroups = new Dictionary<int, List<CalculationGroup>>();
                DDTCItems = new Dictionary<int, List<CalculationItem>>();
                DTCItems = new Dictionary<int, List<DTCItem>>();
				JournalHeader = new Dictionary<int, TaxJournalHeader>();
				JournalItems = new Dictionary<int, List<TaxJournalItem>>();
				DTCCalcGroups = new Dictionary<int, List<CalculationGroup>>();
                DTCCalcItems = new Dictionary<int, List<CalculationItem>>();
                PreviousDDTItems = new List<DDTItem>();
                PreviousDDTMappings = new List<DDTMapping>();
                PreviousDDTCalculationGroups = new List<CalculationGroup>();
                PreviousDDTCItems = new List<CalculationItem>();
                PreviousDTCItems = new List<DTCItem>();
                PreviousJournalItems = new List<TaxJournalItem>();
                PreviousDTCalcGroups = new List<CalculationGroup>();
                PreviousDTCalcItems = new List<CalculationItem>();
                MostRecentDDTItems = new List<DDTItem>();
                MostRecentDDTMappings = new List<DDTMapping>();
                MostRecentDTCItems = new List<DTCItem>();
                MostRecentJournalItems = new List<TaxJournalItem>();
                CBCs = new List<CBC>();
            }
        }

        /// <summary>
        /// Private nested type, so only code inside GroupLogic, in any of its partial files, can
        /// name or create it.
        /// </summary>
        private class CompanyGroupDISBSData
        {
            public Company Company { get; set; }
            public bool StartMatchesTaxYear { get; set; }
            public TaxPeriod FirstTaxPeriod { get; set; }
            public TaxPeriod LastTaxPeriod { get; set; }
            public List<TaxYear> TaxYears { get; set; }

            public Currency FunctionalCurrency { get; set; }
            public Dictionary<int, List<TaxPeriod>> LocalCurrencyChangeTaxPeriodGroups { get; set; }

            /// <summary>
            /// Values are typed as IReadOnlyList, so holders of this object can read the template
            /// items for a key but cannot add or remove through this reference.
            /// </summary>
            public Dictionary<int, IReadOnlyList<TemplateItem>> DisbsETemplateItemsUsed { get; set; }
            public Dictionary<int, List<DISBSItem>> DISBSItems { get; set; }
            public Dictionary<int, List<DISBSSplitMappingItem>> SplitMappingItems { get; set; }
            /// <summary>
            /// Two-level map: the outer int selects an entry and the inner dictionary pairs an int
            /// with a decimal; for example Split[1][7] = 0.5m needs Split[1] to exist first,
            /// because the constructor creates only the outer dictionary.
            /// </summary>
            public Dictionary<int, Dictionary<int, decimal>> Split { get; set; }
            public Dictionary<int, List<CalculationGroup>> CalculationGroups { get; set; }
            public Dictionary<int, List<CalculationItem>> CalculationItems { get; set; }
            public Dictionary<int, List<DISBSMapping>> Mappings { get; set; }
            public Dictionary<int, List<CTCItem>> CTCItems { get; set; }
            public Dictionary<int, List<CompanyIncomeCategory>> CTCIncomeCategories { get; set; }
            public Dictionary<int, List<CTCItem>> CTCTaxRateItems { get; set; }
            public Dictionary<int, List<CalculationGroup>> CTCCalculationGroups { get; set; }
            public Dictionary<int, List<CalculationItem>> CTCCalculationItems { get; set; }

            public TaxPeriod PreviousTaxPeriod { get; set; }
            public DISBSHeader PreviousDISBS { get; set; }
            public List<DISBSItem> PreviousDISBSItems { get; set; }
            public List<DISBSSplitMappingItem> PreviousSplitMappingItems { get; set; }
            /// <summary>
            /// Same inner shape as one entry of Split, holding a single flat int-to-decimal map
            /// rather than a map per key.
            /// </summary>
            public Dictionary<int, decimal> PreviousSplit { get; set; }
            public List<CalculationGroup> PreviousCalculationGroups { get; set; }
            public List<CalculationItem> PreviousCalculationItems { get; set; }
            public List<DISBSMapping> PreviousMappings { get; set; }
            public List<CTCItem> PreviousCTCItems { get; set; }
            public List<CompanyIncomeCategory> PreviousCTCIncomeCategories { get; set; }
            public List<CTCItem> PreviousCTCTaxRateItems { get; set; }
            public List<CalculationGroup> PreviousCTCCalculationGroups { get; set; }
            public List<CalculationItem> PreviousCTCCalculationItems { get; set; }
            /// <summary>
            /// Not initialised by the constructor, unlike DisbsETemplateItemsUsed, so it is null
            /// until assigned.
            /// </summary>
            public IReadOnlyList<TemplateItem> PreviousDisbsETemplateItemsUsed { get; set; }

            public DISBSHeader MostRecentDISBS { get; set; }
            public CalcHeader MostRecentCalculation { get; set; }
            /// <summary>
            /// Defaults to false; MostRecentDISBS and MostRecentCalculation above it start null.
            /// </summary>
            public bool MostRecentDTCMismatch { get; set; }

            public List<CBC> CBCs { get; set; }

			/// <summary>
			/// Allocates thirteen dictionaries and eleven lists plus PreviousSplit;
			/// FunctionalCurrency, the tax periods, TaxYears and all header properties are left
			/// null.
			/// </summary>
			public CompanyGroupDISBSData()
			{
				LocalCurrencyChangeTaxPeriodGroups = new Dictionary<int, List<TaxPeriod>>();
                DISBSItems = new Dictionary<int, List<DISBSItem>>();
				SplitMappingItems = new Dictionary<int, List<DISBSSplitMappingItem>>();
				Split = new Dictionary<int, Dictionary<int, decimal>>();
                CalculationGroups = new Dictionary<int, List<CalculationGroup>>();
                CalculationItems = new Dictionary<int, List<CalculationItem>>();
                Mappings = new Dictionary<int, List<DISBSMapping>>();
                CTCItems = new Dictionary<int, List<CTCItem>>();
                CTCIncomeCategories = new Dictionary<int, List<CompanyIncomeCategory>>();
                CTCTaxRateItems = new Dictionary<int, List<CTCItem>>();
                CTCCalculationGroups = new Dictionary<int, List<CalculationGroup>>();
                CTCCalculationItems = new Dictionary<int, List<CalculationItem>>();
                DisbsETemplateItemsUsed = new Dictionary<int, IReadOnlyList<TemplateItem>>();
                PreviousDISBSItems = new List<DISBSItem>();
				PreviousSplitMappingItems = new List<DISBSSplitMappingItem>();
				// Created empty so a previous split can be filled by key without a separate null
				// check.
				PreviousSplit = new Dictionary<int, decimal>();
                PreviousCalculationGroups = new List<CalculationGroup>();
                PreviousCalculationItems = new List<CalculationItem>();
                PreviousMappings = new List<DISBSMapping>();
                PreviousCTCItems = new List<CTCItem>();
                PreviousCTCIncomeCategories = new List<CompanyIncomeCategory>();
                PreviousCTCTaxRateItems = new List<CTCItem>();
                PreviousCTCCalculationGroups = new List<CalculationGroup>();
                PreviousCTCCalculationItems = new List<CalculationItem>();
                CBCs = new List<CBC>();
            }
        }

        /// <summary>
        /// Abstract base holding the company together with its groups and income categories, so
        /// derived types share these three members and the list set-up below.
        /// </summary>
        public abstract class BaseCompanyRTCData
        {
            public Company Company { get; set; }
            public List<Group> Groups { get; set; }
            public List<CompanyIncomeCategory> CICs { get; set; }

            /// <summary>
            /// Protected, so only derived classes can run it; it leaves Company null and starts
            /// Groups and CICs as empty lists that derived constructors can fill.
            /// </summary>
            protected BaseCompanyRTCData()
            {
                Groups = new List<Group>();
                CICs = new List<CompanyIncomeCategory>();
            }
        }
    }
}
