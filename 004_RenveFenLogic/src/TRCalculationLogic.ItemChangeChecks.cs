using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Data;
using System.Text.RegularExpressions;
using Company = RenveFen.Framework.Model.Entities.Company;

namespace RenveFen.Logic
{
    public static partial class TRCalculationLogic
    {
        /// <summary>
        /// Matches "JN" followed only by spaces, ignoring case. For example "jn  " matches, but
        /// "JN1" and " JN" do not.
        /// </summary>
        internal static readonly Regex REGEX_NEWJN = new Regex(@"^JN( )*$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Returns true when any supplied value differs from the item's current one. A null
        /// argument means "not supplied" and is skipped, so calling with only drValue compares the
        /// DR value alone and nothing else.
        /// </summary>
        public static bool TRJournalItemChange(TRJournalItem journalItem, decimal? drValue = null, decimal? crValue = null, decimal? ytdDRValue = null, decimal? ytdCRValue = null, decimal? fcDRValue = null, decimal? fcCRValue = null, decimal? fcYTDDRValue = null, decimal? fcYTDCRValue = null)
        {
            bool result = false;

            // Check if there is any change and returns result
            if ((drValue != null && journalItem.DRValue != drValue) ||
                (crValue != null && journalItem.CRValue != crValue) ||
                (ytdDRValue != null && journalItem.YearToDateDRValue != ytdDRValue) ||
                (ytdCRValue != null && journalItem.YearToDateCRValue != ytdCRValue) ||
                (fcDRValue != null && journalItem.FCDRValue != fcDRValue) ||
                (fcCRValue != null && journalItem.FCCRValue != fcCRValue) ||
                (fcYTDDRValue != null && journalItem.FCYearToDateDRValue != fcYTDDRValue) ||
                (fcYTDCRValue != null && journalItem.FCYearToDateCRValue != fcYTDCRValue))
            {
                result = true;
            }
            return result;
        }

#if OTHER_VERSION // the copies built are TRCalculationLogic.CalculateTRJournal.cs, TRCalculationLogic.CalculateTRDTJournal.cs and TRCalculationLogic.CalculateAllTRDTJournals.cs (this copy only forwards to IndirectTaxReturnCalculationLogic/TravelReturnHelpers, which exist nowhere)
        /// <summary>
        /// Every public change method here follows the same order: load the record, check the tax
        /// return year's edit lock, and only then delegate. If the lock does not match, the method
        /// returns quietly without throwing, so callers cannot tell a skipped run from a successful
        /// one.
        /// </summary>
        public static async Task CalculateTRJournal(IRenveFenDbContext db, int trYearID, LockInfo lockInfo)
        {
            App currentApp = db.CurrentApp;
            LogonUser logonUser = db.LogonUser;

            // SingleAsync throws InvalidOperationException when the year does not exist, and this
            // happens before the lock is checked.
            TRYear trYear = await (from year in db.TRYear
                                   where year.TRYearID == trYearID
                                   select year).SingleAsync();

            // If this tax return year's lock info does not match the current user's one, return without performing the operation.
            if (!(await db.LockMatches(new ModelObjectID { ID = trYear.TRYearID, ModelType = ModelType.TRYear }, lockInfo)))
            {
                return;
            }

            await IndirectTaxReturnCalculationLogic.CalculateTRJournal(db, trYear);
        }

        public static async Task CalculateTRDTJournal(IRenveFenDbContext db, long trDTItemID, LockInfo lockInfo)
        {
            App currentApp = db.CurrentApp;
            LogonUser logonUser = db.LogonUser;

            TRDTItem trDTItem = await (from dtItem in db.TRDTItem
                                       where dtItem.TRDTItemID == trDTItemID
                                       select dtItem).SingleAsync();

            // If this tax return year's lock info does not match the current user's one, return without performing the operation.
            if (!(await db.LockMatches(new ModelObjectID { ID = trDTItem.TRDTCItem.TRYearID, ModelType = ModelType.TRYear }, lockInfo)))
            {
                return;
            }

            await IndirectTaxReturnCalculationLogic.CalculateTRDTJournal(db, trDTItem);
        }

        public static async Task CalculateAllTRDTJournals(IRenveFenDbContext db, int trYearID, LockInfo lockInfo)
        {
            App currentApp = db.CurrentApp;
            LogonUser logonUser = db.LogonUser;

            // If this tax year's lock info does not match the current user's one, return without performing the operation.
            if (!(await db.LockMatches(new ModelObjectID { ID = trYearID, ModelType = ModelType.TRYear }, lockInfo)))
            {
                return;
            }

            // GetTRYearByID is not given db, so the year may be loaded outside this context.
            await IndirectTaxReturnCalculationLogic.CalculateAllTRDTJournals(db, (await TravelReturnHelpers.GetTRYearByID(trYearID)));
        }
#endif

        /// <summary>
        /// Unlike TRJournalItemChange, every value here is required and all eight, local and
        /// foreign currency, opening and closing, are compared.
        /// </summary>
        private static bool trDTCItemChange(TRDTCItem dtcItem, decimal newCCA, decimal newCTB, decimal newOCA, decimal newOTB, decimal newFCCCA, decimal newFCCTB, decimal newFCOCA, decimal newFCOTB)
        {
            bool result = false;

            // Check if there is any change and returns result
            if (newCCA != dtcItem.ClosingCA ||
                newCTB != dtcItem.ClosingTB ||
                newOCA != dtcItem.OpeningCA ||
                newOTB != dtcItem.OpeningTB ||
                newFCCCA != dtcItem.FCClosingCA ||
                newFCCTB != dtcItem.FCClosingTB ||
                newFCOCA != dtcItem.FCOpeningCA ||
                newFCOTB != dtcItem.FCOpeningTB)
            {
                result = true;
            }
            return result;
        }

#if OTHER_VERSION // the copy built is TRCalculationLogic.CalculateTRDTC.cs (this copy only forwards to IndirectTaxReturnCalculationLogic/TravelReturnHelpers, which exist nowhere)
        public static async Task CalculateTRDTC(IRenveFenDbContext db, int trYearID, LockInfo lockInfo)
        {
            TRYear trYear = await (from year in db.TRYear
                                   where year.TRYearID == trYearID
                                   select year).SingleAsync();

            // If this tax return year's lock info does not match the current user's one, return without performing the operation.
            if (!(await db.LockMatches(new ModelObjectID { ID = trYear.TRYearID, ModelType = ModelType.TRYear }, lockInfo)))
            {
                return;
            }

            await IndirectTaxReturnCalculationLogic.CalculateTRDTC(db, trYear);
            // Deferred tax journals are recalculated after the deferred tax computation so they
            // reflect its new figures. Passing null as the lock is acceptable only because the
            // year's lock was already checked above; CalculateAllTRDTJournals passes that null
            // straight to LockMatches, so its result depends on how LockMatches treats a null
            // lock.
            await CalculateAllTRDTJournals(db, trYear.TRYearID, null);
        }
#endif

        private static bool trCTCItemChange(TRCTCItem trCTCItem, decimal newValue, decimal newFCValue)
        {
            bool result = false;

            // Check if there is any change and returns result
            if (newValue != trCTCItem.NewCalculationValue ||
                newFCValue != trCTCItem.NewFCCalculationValue)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Builds the inputs for the assessable loss limitation calculation of one tax return
        /// year's current tax computation and returns the calculator's result. It performs no lock
        /// check and reads synchronously, so it changes nothing itself.
        /// </summary>
        public static Helpers.AssessableLossLimitationCalculator.AssessableLossLimitationCompanyData GetAssessableLossLimitationDataForTaxReturnCtc(IRenveFenDbContext db, int taxReturnYearId,
                    Company thisCompany)
        {
            var contextWithAssessableLossData = new
            {
                taxReturnYearId
            };

            bool isSouthAfricanJurisdictionCompany = Helpers.AssessableLossGeneralUtils.IsSouthAfricanJurisdictionCompany(db, thisCompany);

            var trYear = (from y in db.TRYear
                          where y.TRYearID == contextWithAssessableLossData.taxReturnYearId
                          select y).Single();

            var isDesignatedEntity = CompanyLogic.IsADesignatedEntity(db, thisCompany.CompanyID);

            // MinusOne is the value passed on when the company does not qualify, so that the
            // calculator can tell it apart from a real percentage such as 80.
            decimal DCGSubsidiaryRequiredParticipationPercentage = decimal.MinusOne;
            // Stays zero unless the company qualifies, in which case it becomes 1000000.
            decimal DCGSubsidiaryRequiredMinAssessableLossLivingYears = default;

            // Operator precedence matters here: && binds tighter than ||, so the condition reads
            // (South African and not a division) or designated entity. A designated entity gets
            // the limits even when it is a division or outside that jurisdiction; adding brackets
            // around the || part would change who qualifies.
            if (isSouthAfricanJurisdictionCompany
                && !(thisCompany.IsCompanyDivision(trYear)) // we don't currently care about assessable loss divisions
                || isDesignatedEntity)
            {
                DCGSubsidiaryRequiredParticipationPercentage = 80M;
                DCGSubsidiaryRequiredMinAssessableLossLivingYears = 1000000M;
            }

            var assessableLossData = Helpers.AssessableLossLimitationCalculator.CalculateTaxReturnCtc(db,
                contextWithAssessableLossData.taxReturnYearId,
                DCGSubsidiaryRequiredParticipationPercentage,
                DCGSubsidiaryRequiredMinAssessableLossLivingYears);

            return assessableLossData;
        }
#if OTHER_VERSION // the copies built are TRCalculationLogic.CalculateNormalTRCTC.cs, TRCalculationLogic.CalculateSpecialTRCTC.cs and TRCalculationLogic.CalculateTRCTC.cs (this copy only forwards to IndirectTaxReturnCalculationLogic/TravelReturnHelpers, which exist nowhere)
        public static async Task CalculateNormalTRCTC(IRenveFenDbContext db, int trYearID, LockInfo lockInfo)
        {
            App currentApp = db.CurrentApp;
            LogonUser logonUser = db.LogonUser;

            TRYear trYear = await (from year in db.TRYear
                                   where year.TRYearID == trYearID
                                   select year).SingleAsync();

            // If this tax return year's lock info does not match the current user's one, return without performing the operation.
            if (!(await db.LockMatches(new ModelObjectID { ID = trYear.TRYearID, ModelType = ModelType.TRYear }, lockInfo)))
            {
                return;
            }

            await IndirectTaxReturnCalculationLogic.CalculateNormalTRCTC(db, trYear);
        }

        public static async Task CalculateSpecialTRCTC(IRenveFenDbContext db, int trYearID, LockInfo lockInfo)
        {
            TRYear trYear = await (from year in db.TRYear
                                   where year.TRYearID == trYearID
                                   select year).SingleAsync();

            // If this tax return year's lock info does not match the current user's one, return without performing the operation.
            if (!(await db.LockMatches(new ModelObjectID { ID = trYear.TRYearID, ModelType = ModelType.TRYear }, lockInfo)))
            {
                return;
            }

            await IndirectTaxReturnCalculationLogic.CalculateSpecialTRCTC(db, trYear);
        }

        public static async Task CalculateTRCTC(IRenveFenDbContext db, int trYearID, LockInfo lockInfo)
        {
            TRYear trYear = await (from year in db.TRYear
                                   where year.TRYearID == trYearID
                                   select year).SingleAsync();

            // If this tax return year's lock info does not match the current user's one, return without performing the operation.
            if (!(await db.LockMatches(new ModelObjectID { ID = trYear.TRYearID, ModelType = ModelType.TRYear }, lockInfo)))
            {
                return;
            }

            await IndirectTaxReturnCalculationLogic.CalculateTRCTC(db, trYear);
        }
#endif

#if OTHER_VERSION // the copies built are TRCalculationLogic.CreateItemDocumentXML.cs (CreateItemDocumentXML) and RenveFen.Logic.cs (GetItemDocumentXML)
        /// <summary>
        /// Returns an empty GridResult instead of throwing when the lock does not match.
        /// </summary>
        internal static async Task<GridResult> CreateItemDocumentXML(IRenveFenDbContext db, int trYearID, int calculationGroupID,
            long? calculationItemID, LockInfo lockInfo, string[] roles)
        {
            App currentApp = db.CurrentApp;
            LogonUser logonUser = db.LogonUser;

            TRYear trYear = await (from year in db.TRYear
                                   where year.TRYearID == trYearID
                                   select year).SingleAsync();

            // If this tax return year's lock info does not match the current user's one, return an empty result.
            if (!(await db.LockMatches(new ModelObjectID { ID = trYear.TRYearID, ModelType = ModelType.TRYear }, lockInfo)))
            {
                return new GridResult();
            }

            return await trYear.CreateItemDocumentXML(db, calculationGroupID: calculationGroupID, calculationItemID: calculationItemID, roles: roles);
        }

        /// <summary>
        /// Returns an empty string when the lock does not match, so an empty result can also mean
        /// that access was refused.
        /// </summary>
        public static async Task<string> GetItemDocumentXML(IRenveFenDbContext db, int trYearID, int calculationGroupID,
            long? calculationItemID, LockInfo lockInfo, string[] roles)
        {
            App currentApp = db.CurrentApp;
            LogonUser logonUser = db.LogonUser;

            TRYear trYear = await (from year in db.TRYear
                                   where year.TRYearID == trYearID
                                   select year).SingleAsync();

            // If this tax return year's lock info does not match the current user's one, return empty string.
            if (!(await db.LockMatches(new ModelObjectID { ID = trYear.TRYearID, ModelType = ModelType.TRYear }, lockInfo)))
            {
                return string.Empty;
            }

            TRCTCItem trCTCItem = await (from trCTC in db.TRCTCItem
                                         where trCTC.TRYearID == trYearID &&
                                         trCTC.CalculationGroupID == calculationGroupID &&
                                         trCTC.TRCTCItemID == calculationItemID
                                         select trCTC).SingleOrDefaultAsync();
            // SingleOrDefaultAsync returns null when no item matches the year, group and item ID,
            // including when calculationItemID is null, and an empty string is then returned.
            // It also throws if more than one item matches.
            return trCTCItem?.CreateItemDocumentXML(db, roles) ?? string.Empty;
        }
#endif

        /// <summary>
        /// value is nullable, so a null value counts as a change whenever the stored
        /// CalculationValue is not null.
        /// </summary>
        private static bool trRTCItemChange(TRRTCItem trRTCItem, decimal newValue, decimal? value)
        {
            bool result = false;

            // Check if there is any change and returns result
            if (newValue != trRTCItem.NewCalculationValue || value != trRTCItem.CalculationValue)
            {
                result = true;
            }
            return result;
        }

#if OTHER_VERSION // the copy built is TRCalculationLogic.CalculateTRRTC.cs (this copy only forwards to IndirectTaxReturnCalculationLogic/TravelReturnHelpers, which exist nowhere)
        public static async Task CalculateTRRTC(IRenveFenDbContext db,
             int trYearID,
             LockInfo lockInfo)
        {
            TRYear trYear = await (from year in db.TRYear
                                   where year.TRYearID == trYearID
                                   select year).SingleAsync();

            // If this tax return year's lock info does not match the current user's one, return without performing the operation.
            if (!(await db.LockMatches(new ModelObjectID { ID = trYear.TRYearID, ModelType = ModelType.TRYear }, lockInfo)))
            {
                return;
            }

            await IndirectTaxReturnCalculationLogic.CalculateTRRTC(db, trYear);

        }
#endif

#if OTHER_VERSION // the copy built is TRCalculationLogic.AddDocumentsAndComments.cs
        /// <summary>
        /// The comment is attached to the year under calculationType, group and optional item. The
        /// year is loaded first so the lock check can use its ID.
        /// </summary>
        public static async Task AddGeneralComment(IRenveFenDbContext db, int trYearID, string calculationType, int calculationGroupID, long? calculationItemID, string comment, LockInfo lockInfo)
        {
            App currentApp = db.CurrentApp;
            LogonUser logonUser = db.LogonUser;

            TRYear trYear = await (from year in db.TRYear
                                   where year.TRYearID == trYearID
                                   select year).SingleAsync();

            // If this tax year's lock info does not match the current user's one, return without performing the operation.
            if (!(await db.LockMatches(new ModelObjectID { ID = trYear.TRYearID, ModelType = ModelType.TRYear }, lockInfo)))
            {
                return;
            }

            await trYear.AddGeneralComment(calculationType, calculationGroupID, calculationItemID, comment);

            return;
        }
#endif

#if OTHER_VERSION // the copy built is TRCalculationLogic.CommentAndDocumentEdits.cs
        public static async Task UpdateGeneralComment(IRenveFenDbContext db, long trCommentID, string comment, LockInfo lockInfo)
        {
            App currentApp = db.CurrentApp;
            LogonUser logonUser = db.LogonUser;

            TRComment trComment = await (from tRComment in db.TRComment
                                         where tRComment.TRCommentID == trCommentID
                                         select tRComment).SingleAsync();

            // If this tax return year's lock info does not match the current user's one, return without performing the operation.
            if (!(await db.LockMatches(new ModelObjectID { ID = trComment.TRYearID, ModelType = ModelType.TRYear }, lockInfo)))
            {
                return;
            }

            await trComment.UpdateGeneralComment(comment);
        }
#endif
    }
}
