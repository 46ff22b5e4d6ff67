/*
 * Each method builds one new entity from its arguments and stamps the creating and modifying user
 * from lockInfo.UserID. Most methods also stamp the creation and modification times from one
 * reading of the local clock. The entity is then added to the matching set on the
 * IRenveFenDbContext passed in, and is written only when save is true. With save false the row is
 * only tracked, and a later SaveChanges by the caller writes it together with anything else
 * pending. No method returns the new entity or its key, checks an ID it is given, or looks for an
 * existing row, so repeated calls add duplicate rows unless the store refuses them.
 */
using System;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using CICRate = RenveFen.Framework.Model.Entities.CICRate;
using Company = RenveFen.Framework.Model.Entities.Company;
using CompanyCurrency = RenveFen.Framework.Model.Entities.CompanyCurrency;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using ProvHeader = RenveFen.Framework.Model.Entities.ProvHeader;
using RTCHeader = RenveFen.Framework.Model.Entities.RTCHeader;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
    static partial class CreateHelper
    {
        /// <summary>
        /// Every current and Original value, in both local and FC form, is copied exactly as
        /// passed. Nothing is derived here, so a caller that wants the originals to match the
        /// current figures on a new item must pass the same numbers twice. The many positional
        /// decimals share one type, so swapping two of them still compiles.
        /// </summary>
        public static void createDTCItem(int calcHeaderID, int calculationGroupID, long? calculationItemID, long? linkedDTCItemID, decimal closingCA, decimal closingTB, decimal closingRate, decimal openingCA, decimal openingTB, decimal openingRate, decimal originalClosingCA, decimal originalClosingTB, decimal originalClosingRate, decimal originalOpeningCA, decimal originalOpeningTB, decimal originalOpeningRate, string defaultJournal, bool isNonMonetary, decimal fcClosingCA, decimal fcClosingTB, decimal fcOpeningCA, decimal fcOpeningTB, decimal originalFCClosingCA, decimal originalFCClosingTB, decimal originalFCOpeningCA, decimal originalFCOpeningTB, LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            DTCItem x = new DTCItem();

            x.CalcHeaderID = calcHeaderID;
            x.CalculationGroupID = calculationGroupID;
            x.CalculationItemID = calculationItemID;
            x.LinkedDTCItemID = linkedDTCItemID;
            x.ClosingCA = closingCA;
            x.ClosingTB = closingTB;
            x.ClosingRate = closingRate;
            x.OpeningCA = openingCA;
            x.OpeningTB = openingTB;
            x.OpeningRate = openingRate;
            x.OriginalClosingCA = originalClosingCA;
            x.OriginalClosingTB = originalClosingTB;
            x.OriginalClosingRate = originalClosingRate;
            x.OriginalOpeningCA = originalOpeningCA;
            x.OriginalOpeningTB = originalOpeningTB;
            x.OriginalOpeningRate = originalOpeningRate;
            x.DefaultJournal = defaultJournal;
            x.IsNonMonetary = isNonMonetary;
            x.FCClosingCA = fcClosingCA;
            x.FCClosingTB = fcClosingTB;
            x.FCOpeningCA = fcOpeningCA;
            x.FCOpeningTB = fcOpeningTB;
            x.OriginalFCClosingCA = originalFCClosingCA;
            x.OriginalFCClosingTB = originalFCClosingTB;
            x.OriginalFCOpeningCA = originalFCOpeningCA;
            x.OriginalFCOpeningTB = originalFCOpeningTB;
            // If lockInfo is null, reading UserID throws before Add runs, so nothing is tracked on
            // the context.
            x.CreatedByUserID = lockInfo.UserID;
            x.DateCreated = DateTime.Now;
            x.ModifiedByUserID = lockInfo.UserID;
            // Copying DateCreated, rather than reading DateTime.Now again, keeps both stamps
            // identical on a new row. Two separate reads could differ by a few ticks.
            x.DateModified = x.DateCreated;

            // Adding only marks the row for insertion. Its store-generated key stays unset until a
            // SaveChanges writes it.
            db.DTCItem.Add(x);

            // In Entity Framework, SaveChanges writes every pending change on the context, not
            // only this row. So save true also commits whatever earlier calls made with save
            // false.
            if (save)
                db.SaveChanges();
        }

        /// <summary>
        /// Links one DTC item to one CTC item under a calc header. Both item IDs are non-nullable
        /// longs, so both items must already have been saved and given their keys before this call.
        /// </summary>
        public static void createDTCMapping(int calcHeaderID, long dtcItemID, long ctcItemID, LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            DTCMapping x = new DTCMapping();

            x.CalcHeaderID = calcHeaderID;
            x.DTCItemID = dtcItemID;
            x.CTCItemID = ctcItemID;
            x.CreatedByUserID = lockInfo.UserID;
            x.DateCreated = DateTime.Now;
            x.ModifiedByUserID = lockInfo.UserID;
            x.DateModified = x.DateCreated;

            // With save false, the mapping waits for the caller's SaveChanges like every other
            // create here.
            db.DTCMapping.Add(x);
            if (save)
                db.SaveChanges();
        }

        /// <summary>
        /// Stores only the company and tax period plus audit fields. A second call with the same
        /// pair adds another header unless the store has a rule against it.
        /// </summary>
        public static void createGLRHeader(int companyID, int taxPeriodID, LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            GLRHeader x = new GLRHeader();

            x.CompanyID = companyID;
            x.TaxPeriodID = taxPeriodID;
            x.CreatedByUserID = lockInfo.UserID;
            x.DateCreated = DateTime.Now;
            x.ModifiedByUserID = lockInfo.UserID;
            x.DateModified = x.DateCreated;

            // The header's key is unknown here when save is false. Items that need glrHeaderID can
            // be created only after a save.
            db.GLRHeader.Add(x);
            if (save)
                db.SaveChanges();
        }

        /// <summary>
        /// Keeps three amounts, original, current and captured, each in local and FC form, all
        /// stored as given. The sequence is stored unchanged, with no renumbering against other
        /// items of the header.
        /// </summary>
        public static void createGLRItem(int glrHeaderID, string accountNumber, string description, decimal originalAmount, decimal currentAmount, decimal fcOriginalAmount, decimal fcCurrentAmount, decimal capturedAmount, decimal fcCapturedAmount, int sequence, LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            GLRItem x = new GLRItem();

            x.GLRHeaderID = glrHeaderID;
            x.AccountNumber = accountNumber;
            x.Description = description;
            x.OriginalAmount = originalAmount;
            x.CurrentAmount = currentAmount;
            x.FCOriginalAmount = fcOriginalAmount;
            x.FCCurrentAmount = fcCurrentAmount;
            x.CapturedAmount = capturedAmount;
            x.FCCapturedAmount = fcCapturedAmount;
            // Sequence is whatever the caller supplies. Two items of one header may share a value,
            // since nothing here compares them.
            x.Sequence = sequence;
            x.CreatedByUserID = lockInfo.UserID;
            x.DateCreated = DateTime.Now;
            x.ModifiedByUserID = lockInfo.UserID;
            x.DateModified = x.DateCreated;

            db.GLRItem.Add(x);
            if (save)
                db.SaveChanges();
        }

        /// <summary>
        /// The GLR item is required, while the DISBS and DDT item IDs are nullable. A mapping may
        /// point at either, both or neither, and null is stored as passed.
        /// </summary>
        public static void createGLRMapping(int glrHeaderID, long glrItemID, long? disbsItemID, long? ddtItemID, LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            GLRMapping x = new GLRMapping();

            x.GLRHeaderID = glrHeaderID;
            x.GLRItemID = glrItemID;
            x.DISBSItemID = disbsItemID;
            x.DDTItemID = ddtItemID;
            x.CreatedByUserID = lockInfo.UserID;
            x.DateCreated = DateTime.Now;
            x.ModifiedByUserID = lockInfo.UserID;
            x.DateModified = x.DateCreated;

            db.GLRMapping.Add(x);
            if (save)
                db.SaveChanges();
        }

        /// <summary>
        /// Follows the same company and tax-period shape as createGLRHeader, and a second call with
        /// the same pair likewise adds another header.
        /// </summary>
        public static void createCTLHeader(int companyID, int taxPeriodID, LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            CTLHeader x = new CTLHeader();

            x.CompanyID = companyID;
            x.TaxPeriodID = taxPeriodID;
            x.CreatedByUserID = lockInfo.UserID;
            x.DateCreated = DateTime.Now;
            x.ModifiedByUserID = lockInfo.UserID;
            x.DateModified = x.DateCreated;

            db.CTLHeader.Add(x);
            if (save)
                db.SaveChanges();
        }

        /// <summary>
        /// taxYearID is stored independently of the header's tax period. Nothing here checks that
        /// the year belongs to that period or company.
        /// </summary>
        public static void createCTLItem(int ctlHeaderID, int calculationGroupID, long? calculationItemID, int taxYearID, decimal value, decimal fcValue, LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            CTLItem x = new CTLItem();

            x.CTLHeaderID = ctlHeaderID;
            x.CalculationGroupID = calculationGroupID;
            x.CalculationItemID = calculationItemID;
            x.TaxYearID = taxYearID;
            x.Value = value;
            // value and fcValue are both taken from the caller. No exchange rate is applied
            // between them.
            x.FCValue = fcValue;
            x.CreatedByUserID = lockInfo.UserID;
            x.DateCreated = DateTime.Now;
            x.ModifiedByUserID = lockInfo.UserID;
            x.DateModified = x.DateCreated;


            db.CTLItem.Add(x);
            if (save)
                db.SaveChanges();
        }

        /// <summary>
        /// The short parameter names map onto longer property names: rpem goes to
        /// RoyaltyPctExclMin, rp to RoyaltyPct, tc to TransitionalCredit, and royalty to Royalty,
        /// each with Refined and Unrefined forms. All eight are decimals passed by position, so
        /// exchanging a Refined and an Unrefined argument is not caught by the compiler.
        /// </summary>
        public static void createRTCHeader(
            int calcHeaderID, 
            decimal rpemRefined,
            decimal rpemUnrefined,
            decimal rpRefined,
            decimal rpUnrefined,
            decimal tcRefined,
            decimal tcUnrefined,
            decimal royaltyRefined,
            decimal royaltyUnrefined,
            LockInfo lockInfo,
            IRenveFenDbContext db,
            bool save = true)
        {
            RTCHeader x = new RTCHeader();

            x.CalcHeaderID = calcHeaderID;
            x.RoyaltyPctExclMinRefined = rpemRefined;
            x.RoyaltyPctExclMinUnrefined = rpemUnrefined;
            x.RoyaltyPctRefined = rpRefined;
            x.RoyaltyPctUnrefined = rpUnrefined;
            x.TransitionalCreditRefined = tcRefined;
            x.TransitionalCreditUnrefined = tcUnrefined;
            x.RoyaltyRefined = royaltyRefined;
            x.RoyaltyUnrefined = royaltyUnrefined;
            x.CreatedByUserID = lockInfo.UserID;
            x.DateCreated = DateTime.Now;
            x.ModifiedByUserID = lockInfo.UserID;
            x.DateModified = x.DateCreated;

            db.RTCHeader.Add(x);
            if (save)
                db.SaveChanges();
        }

        /// <summary>
        /// companyIncomeCategoryID and calculationItemID are nullable. An item can stand for a
        /// whole calculation group without a category or line.
        /// </summary>
        public static void createRTCItem(
            int rtcHeaderID,
            int calculationGroupID,
            long? calculationItemID,
            int? companyIncomeCategoryID,
            decimal calculationValue,
            LockInfo lockInfo,
            IRenveFenDbContext db,
            bool save = true)
        {
            RTCItem x = new RTCItem();

            x.RTCHeaderID = rtcHeaderID;
            x.CalculationGroupID = calculationGroupID;
            x.CalculationItemID = calculationItemID;
            x.CompanyIncomeCategoryID = companyIncomeCategoryID;
            x.CalculationValue = calculationValue;
            x.CreatedByUserID = lockInfo.UserID;
            x.DateCreated = DateTime.Now;
            x.ModifiedByUserID = lockInfo.UserID;
            x.DateModified = x.DateCreated;

            db.RTCItem.Add(x);
            if (save)
                db.SaveChanges();
        }


        /// <summary>
        /// Unlike the other headers, this one is keyed by company alone, with no tax period. The
        /// accepted argument is stored as IsAccepted.
        /// </summary>
        public static void createRTLOBHeader(
            int companyID,
            bool accepted,
            int? lastAcceptedTaxYearID,
            LockInfo lockInfo,
            IRenveFenDbContext db,
            bool save = true)
        {
            RTLOBHeader x = new RTLOBHeader();

            x.CompanyID = companyID;
            x.IsAccepted = accepted;
            // A null lastAcceptedTaxYearID is stored as null, giving a header with no accepted
            // year recorded.
            x.LastAcceptedTaxYearID = lastAcceptedTaxYearID;
            x.CreatedByUserID = lockInfo.UserID;
            x.DateCreated = DateTime.Now;
            x.ModifiedByUserID = lockInfo.UserID;
            x.DateModified = x.DateCreated;


            db.RTLOBHeader.Add(x);
            if (save)
                db.SaveChanges();
        }

        /// <summary>
        /// Stores two separate rates, TaxRate and GoldMiningTaxRate, for one income category in one
        /// tax period. Neither rate is range-checked or derived from the other.
        /// </summary>
        public static void createCicRate(
            int taxPeriodID,
            int companyIncomeCategoryID,
            decimal taxRate,
            decimal GoldminingtaxRate,
            LockInfo lockInfo,
            IRenveFenDbContext db,
            bool save = true)
        {
            CICRate x = new CICRate();

            x.TaxPeriodID = taxPeriodID;
            x.CompanyIncomeCategoryID = companyIncomeCategoryID;
            x.TaxRate = taxRate;
            // The parameter GoldminingtaxRate, spelled with that casing, is written to the
            // GoldMiningTaxRate property.
            x.GoldMiningTaxRate = GoldminingtaxRate;
            x.CreatedByUserID = lockInfo.UserID;
            x.DateCreated = DateTime.Now;
            x.ModifiedByUserID = lockInfo.UserID;
            x.DateModified = x.DateCreated;

            db.CICRate.Add(x);
            if (save)
                db.SaveChanges();
        }


        /// <summary>
        /// Follows the same shape as createRTLItem but hangs off an RTLOB header. The item carries
        /// its own taxYearID and a single value.
        /// </summary>
        public static void createRTLOBItem(
            int rtlobHeaderID,
            int calculationGroupID,
            long? calculationItemID,
            int taxYearID,
            decimal value,
            LockInfo lockInfo,
            IRenveFenDbContext db,
            bool save = true)
        {
            RTLOBItem x = new RTLOBItem();

            x.RTLOBHeaderID = rtlobHeaderID;
            x.CalculationGroupID = calculationGroupID;
            x.CalculationItemID = calculationItemID;
            x.TaxYearID = taxYearID;
            x.Value = value;
            x.CreatedByUserID = lockInfo.UserID;
            x.DateCreated = DateTime.Now;
            x.ModifiedByUserID = lockInfo.UserID;
            x.DateModified = x.DateCreated;

            db.RTLOBItem.Add(x);
            if (save)
                db.SaveChanges();
        }


        /// <summary>
        /// Follows the same shape as createGLRHeader and createCTLHeader: one header per call for a
        /// company and tax period.
        /// </summary>
        public static void createRTLHeader(int companyID, int taxPeriodID, LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            RTLHeader x = new RTLHeader();

            x.CompanyID = companyID;
            x.TaxPeriodID = taxPeriodID;
            x.CreatedByUserID = lockInfo.UserID;
            x.DateCreated = DateTime.Now;
            x.ModifiedByUserID = lockInfo.UserID;
            x.DateModified = x.DateCreated;

            db.RTLHeader.Add(x);
            if (save)
                db.SaveChanges();
        }


        /// <summary>
        /// taxYearID and value are stored as given. An RTL header can hold items for several tax
        /// years, since nothing ties the year to the header's period.
        /// </summary>
        public static void createRTLItem(int rtlHeaderID, int calculationGroupID, long? calculationItemID, int taxYearID, decimal value, LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            RTLItem x = new RTLItem();

            x.RTLHeaderID = rtlHeaderID;
            x.CalculationGroupID = calculationGroupID;
            x.CalculationItemID = calculationItemID;
            x.TaxYearID = taxYearID;
            x.Value = value;
            x.CreatedByUserID = lockInfo.UserID;
            x.DateCreated = DateTime.Now;
            x.ModifiedByUserID = lockInfo.UserID;
            x.DateModified = x.DateCreated;

            db.RTLItem.Add(x);
            if (save)
                db.SaveChanges();
        }

        /// <summary>
        /// mineType is stored through MineTypeID, so the enum value itself becomes the stored ID.
        /// isRefined is nullable, and a null means the category is neither marked refined nor
        /// unrefined.
        /// </summary>
        public static void createCompanyIncomeCategory(
            int companyID,
            string categoryCode,
            string categoryDescription,
            int sequence,
            MineTypeEnum mineType,
            int mineNumber,
            bool isNewMine,
            bool isIsolated,
            bool? isRefined,
            LockInfo lockInfo,
            IRenveFenDbContext db,
            bool save = true)
        {
            CompanyIncomeCategory x = new CompanyIncomeCategory();

            x.CompanyID = companyID;
            x.CategoryCode = categoryCode;
            x.CategoryDescription = categoryDescription;
            x.Sequence = sequence;
            x.MineTypeID = mineType;
            // mineNumber, isNewMine and isIsolated are copied without cross-checks. For example, a
            // mine number of 0 is stored as is.
            x.MineNumber = mineNumber;
            x.IsNewMine = isNewMine;
            x.IsIsolated = isIsolated;
            x.IsRefined = isRefined;
            x.CreatedByUserID = lockInfo.UserID;
            x.DateCreated = DateTime.Now;
            x.ModifiedByUserID = lockInfo.UserID;
            x.DateModified = x.DateCreated;

            db.CompanyIncomeCategory.Add(x);
            if (save)
                db.SaveChanges();
        }

        /// <summary>
        /// inclusionPercentage is stored without a range check, so it can fall outside any expected
        /// bounds. acquisitionDate and disposalDate may each be null and are not compared with each
        /// other.
        /// </summary>
        public static void createCompany(string companyName,
            bool isForConsolidation,
            bool isForeign,
            bool isDivision,
            DateTime? acquisitionDate,
            DateTime? disposalDate,
            decimal inclusionPercentage,
            string companyReference,
            bool useCBC,
            int? taxJurisdictionID,
            int? incorporatedInID,
            int? classifierTemplateID,
            bool useRoyalty,
            LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            Company x = new Company();

            x.CompanyName = companyName;
            x.IsForConsolidation = isForConsolidation;
            x.IsForeign = isForeign;
            x.IsDivision = isDivision;
            x.AcquisitionDate = acquisitionDate;
            x.DisposalDate = disposalDate;
            x.InclusionPercentage = inclusionPercentage;
            x.CompanyReference = companyReference;
            x.UseCBC = useCBC;
            // The three nullable foreign keys are copied as is. A null leaves the company without
            // a jurisdiction, incorporation place or classifier template.
            x.TaxJurisdictionID = taxJurisdictionID;
            x.IncorporatedInID = incorporatedInID;
            x.ClassifierTemplateID = classifierTemplateID;
            x.UseRoyalty = useRoyalty;
            x.CreatedByUserID = lockInfo.UserID;
            x.DateCreated = DateTime.Now;
            x.ModifiedByUserID = lockInfo.UserID;
            x.DateModified = x.DateCreated;

            db.Company.Add(x);
            if (save)
                db.SaveChanges();
        }

        /// <summary>
        /// Records one currency entry for a company, ordered by sequence. The ChangeLC, ChangeFC
        /// and ChangeHI flags and Implemented are stored exactly as passed.
        /// </summary>
        public static void createCompanyCurrency(
            int companyID,
            int sequence,
            bool changeLC,
            bool changeFC,
            bool changeHI,
            int currencyID,
            DateTime? startDate,
            DateTime? endDate,
            decimal? spotRate,
            bool implemented,
            LockInfo lockInfo,
            IRenveFenDbContext db,
            bool save = true)
        {
            CompanyCurrency x = new CompanyCurrency();

            x.CompanyID = companyID;
            x.Sequence = sequence;
            x.ChangeLC = changeLC;
            x.ChangeFC = changeFC;
            x.ChangeHI = changeHI;
            x.CurrencyID = currencyID;
            // Neither startDate nor endDate is required, and they are not compared. spotRate may
            // be null when no rate is known.
            x.StartDate = startDate;
            x.EndDate = endDate;
            x.SpotRate = spotRate;
            x.Implemented = implemented;
            x.CreatedByUserID = lockInfo.UserID;
            x.DateCreated = DateTime.Now;
            x.ModifiedByUserID = lockInfo.UserID;
            x.DateModified = x.DateCreated;

            db.CompanyCurrency.Add(x);
            if (save)
                db.SaveChanges();
        }
        /// <summary>
        /// startDate and endDate are not compared with each other or with the parent tax year's
        /// range. taxRate is stored on the period itself.
        /// </summary>
        public static void createTaxPeriod(int taxYearID, string description, DateTime startDate,
            DateTime endDate, decimal taxRate, LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            TaxPeriod x = new TaxPeriod();

            x.TaxYearID = taxYearID;
            x.Description = description;
            x.StartDate = startDate;
            x.EndDate = endDate;
            x.TaxRate = taxRate;
            x.CreatedByUserID = lockInfo.UserID;
            x.DateCreated = DateTime.Now;
            x.ModifiedByUserID = lockInfo.UserID;
            x.DateModified = x.DateCreated;

            db.TaxPeriod.Add(x);
            if (save)
                db.SaveChanges();
        }

        /// <summary>
        /// displayOnly is stored alongside the date range and rate, and nothing here acts on it.
        /// The year is tied to a company through companyID.
        /// </summary>
        public static void createTaxYear(int companyID, string taxyearDescription, DateTime startDate, DateTime endDate, decimal taxRate, bool displayOnly,
            LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            TaxYear x = new TaxYear();

            x.CompanyID = companyID;
            x.Description = taxyearDescription;
            x.StartDate = startDate;
            x.EndDate = endDate;
            x.TaxRate = taxRate;
            x.DisplayOnly = displayOnly;
            x.CreatedByUserID = lockInfo.UserID;
            x.DateCreated = DateTime.Now;
            x.ModifiedByUserID = lockInfo.UserID;
            x.DateModified = x.DateCreated;

            db.TaxYear.Add(x);
            if (save)
                db.SaveChanges();
        }


        /// <summary>
        /// Writes a provision header and then a CalculationStateHistory row recording its initial
        /// state. Unlike the other methods, the header's DateCreated and DateModified are not set
        /// here.
        /// </summary>
        public static void createProvHeader(int provTaxPeriodID, int calculationStateID, DateTime? taxPeriodEndDate, int sequence, int? groupID, decimal estimatedTaxPayable, LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
            ProvHeader x = new ProvHeader();

            x.ProvTaxPeriodID = provTaxPeriodID;
            x.CalculationStateID = calculationStateID;
            x.TaxPeriodEndDate = taxPeriodEndDate;
            x.Sequence = sequence;
            x.GroupID = groupID;
            x.EstimatedTaxPayable = estimatedTaxPayable;
            x.CreatedByUserID = lockInfo.UserID;
            // Only the user stamps are filled, and the time fields are left at whatever the entity
            // defaults to.
            x.ModifiedByUserID = lockInfo.UserID;

            // With save true, this first save gives x its store key. For example, if the store
            // assigns 57, the history row below gets ProvHeaderID 57.
            db.ProvHeader.Add(x);
            if (save)
                db.SaveChanges();

            // The history row takes ProvHeaderID from the new header. Entity Framework fills a
            // store-generated key only once SaveChanges has written the header, so with save false
            // the row is also linked to the header itself, and the caller's save fills in its key.
            db.CalculationStateHistory.Add(new CalculationStateHistory() { ProvHeaderID = x.ProvHeaderID, ProvHeader = x, PreviousState = null, NewStateID = x.CalculationStateID, ChangedUserID = lockInfo.UserID });
            // This save is separate from the first one. If it throws, the header already written
            // above stays stored without its history row.
            if (save)
                db.SaveChanges();
        }

        public static void createProvItem(int provHeaderID, int provEstimationTypeID, decimal accrualValue, decimal provisionalValue, decimal rebateValue, bool useInEstimate, LockInfo lockInfo, IRenveFenDbContext db, bool save = true)
        {
        }
    }
}
