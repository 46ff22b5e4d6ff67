/*
 * Builds new GLR, CTL, RTC and RTLOB entities (headers, items and one mapping type) on the
 * caller's context, one factory method per entity. Each method takes the same steps in the same
 * order: create the instance, add it to its set, then hand LogLogic.LogChange a delegate that
 * fills the fields and calls LogLogic.ModifyLockInfo. That call is keyed by the context's
 * TransactionID, the new entity's id and lockInfo.UserID. Items and mappings take their parent's
 * id as a plain value and do not look up the parent. The save flag commits immediately only in the
 * methods that call SaveChanges.
 */
using RenveFen.Data;
using RenveFen.Framework.Model;

namespace RenveFen.Logic
{
    internal static partial class CreateHelper
    {
        /// <summary>
        /// The three amount pairs (original, current, captured, each with an FC counterpart) are
        /// copied as given, and nothing checks one against another. Sequence is stored unchanged,
        /// and no uniqueness within the header is enforced here.
        /// </summary>
        public static RenveFen.Framework.Model.Entities.GLRItem CreateGLRItem(RenveFen.Framework.Model.IRenveFenDbContext db, int glrHeaderID, string accountNumber, string description, decimal originalAmount, decimal currentAmount, decimal fcOriginalAmount, decimal fcCurrentAmount, decimal capturedAmount, decimal fcCapturedAmount, int sequence, RenveFen.Data.LockInfo lockInfo, bool save = false)
        {
            // DbSet.Create only builds the entity instance and does not add it to the set, so it is
            // added here; it is saved here only when save is true.
            var glrItem = db.GLRItem.Create();
            db.GLRItem.Add(glrItem);

            // The id passed here is read before any SaveChanges in this method, so it is whatever
            // the freshly created instance holds at that point. All field assignments sit inside
            // the delegate, so whether and when they reach the entity is up to LogChange.
            LogLogic.LogChange<RenveFen.Framework.Model.Entities.GLRItem>(db.TransactionID, glrItem.GLRItemID, lockInfo.UserID, glrItem, delegate (RenveFen.Framework.Model.Entities.GLRItem o)
            {
                o.GLRHeaderID = glrHeaderID;
                o.AccountNumber = accountNumber;
                o.Description = description;
                o.OriginalAmount = originalAmount;
                o.CurrentAmount = currentAmount;
                o.FCOriginalAmount = fcOriginalAmount;
                o.FCCurrentAmount = fcCurrentAmount;
                o.CapturedAmount = capturedAmount;
                o.FCCapturedAmount = fcCapturedAmount;
                o.Sequence = sequence;
                // ModifyLockInfo runs after the business fields are set and receives the same save
                // flag the caller passed.
                LogLogic.ModifyLockInfo(o, lockInfo, save);
            });

            // SaveChanges commits every pending change tracked by the context, not only this item,
            // so other unsaved entities on the same context are written too.
            if (save) db.SaveChanges();

            return (glrItem);
        }

        /// <summary>
        /// Links a GLR item to a DISBS item and/or a DDT item. Both targets are nullable, so a
        /// mapping with neither set is accepted as it stands.
        /// </summary>
        public static RenveFen.Framework.Model.Entities.GLRMapping CreateGLRMapping(RenveFen.Framework.Model.IRenveFenDbContext db, int glrHeaderID, long glrItemID, long? disbsItemID, long? ddtItemID, RenveFen.Data.LockInfo lockInfo, bool save = false)
        {
            var glrMapping = db.GLRMapping.Create();
            db.GLRMapping.Add(glrMapping);

            LogLogic.LogChange<RenveFen.Framework.Model.Entities.GLRMapping>(db.TransactionID, glrMapping.GLRMappingID, lockInfo.UserID, glrMapping, delegate (RenveFen.Framework.Model.Entities.GLRMapping o)
            {
                o.GLRHeaderID = glrHeaderID;
                o.GLRItemID = glrItemID;
                o.DISBSItemID = disbsItemID;
                o.DDTItemID = ddtItemID;
                LogLogic.ModifyLockInfo(o, lockInfo, save);
            });

            // This method never calls SaveChanges; save reaches only ModifyLockInfo. The mapping
            // is written when the context is next saved by the caller.
            return (glrMapping);
        }

        /// <summary>
        /// Nothing checks for an existing header with the same company and tax period, so calling
        /// this twice adds two headers.
        /// </summary>
        public static RenveFen.Framework.Model.Entities.CTLHeader CreateCTLHeader(RenveFen.Framework.Model.IRenveFenDbContext db, int companyID, int taxPeriodID, RenveFen.Data.LockInfo lockInfo, bool save = false)
        {
            var ctlHeader = db.CTLHeader.Create();
            db.CTLHeader.Add(ctlHeader);

            LogLogic.LogChange<RenveFen.Framework.Model.Entities.CTLHeader>(db.TransactionID, ctlHeader.CTLHeaderID, lockInfo.UserID, ctlHeader, delegate (RenveFen.Framework.Model.Entities.CTLHeader o)
            {
                o.CompanyID = companyID;
                o.TaxPeriodID = taxPeriodID;
                LogLogic.ModifyLockInfo(o, lockInfo, save);
            });

            if (save) db.SaveChanges();
            return (ctlHeader);
        }

        /// <summary>
        /// CalculationItemID may be null while CalculationGroupID is required; value and fcValue
        /// are stored as a separate pair without conversion.
        /// </summary>
        public static RenveFen.Framework.Model.Entities.CTLItem CreateCTLItem(RenveFen.Framework.Model.IRenveFenDbContext db, int ctlHeaderID, int calculationGroupID, long? calculationItemID, int taxYearID, decimal value, decimal fcValue, RenveFen.Data.LockInfo lockInfo, bool save = false)
        {
            var ctlItem = db.CTLItem.Create();
            db.CTLItem.Add(ctlItem);

            LogLogic.LogChange<RenveFen.Framework.Model.Entities.CTLItem>(db.TransactionID, ctlItem.CTLItemID, lockInfo.UserID, ctlItem, delegate (RenveFen.Framework.Model.Entities.CTLItem o)
            {
                o.CTLHeaderID = ctlHeaderID;
                o.CalculationGroupID = calculationGroupID;
                o.CalculationItemID = calculationItemID;
                o.TaxYearID = taxYearID;
                o.Value = value;
                o.FCValue = fcValue;
                LogLogic.ModifyLockInfo(o, lockInfo, save);
            });

            // As with the mapping, this method never calls SaveChanges; the item stays pending
            // until the caller saves the context.
            return (ctlItem);
        }

        /// <summary>
        /// All eight figures are decimals given in refined/unrefined pairs, so a swapped argument
        /// goes unnoticed by the compiler. The rpem pair is written to RoyaltyPctExclMin*, the rp
        /// pair to RoyaltyPct*, the tc pair to TransitionalCredit* and the royalty pair to
        /// Royalty*.
        /// </summary>
        public static RenveFen.Framework.Model.Entities.RTCHeader CreateRTCHeader(RenveFen.Framework.Model.IRenveFenDbContext db, int calcHeaderID, decimal rpemRefined, decimal rpemUnrefined, decimal rpRefined, decimal rpUnrefined, decimal tcRefined, decimal tcUnrefined, decimal royaltyRefined, decimal royaltyUnrefined, RenveFen.Data.LockInfo lockInfo, bool save = false)
        {
            var rtcHeader = db.RTCHeader.Create();
            db.RTCHeader.Add(rtcHeader);

            LogLogic.LogChange<RenveFen.Framework.Model.Entities.RTCHeader>(db.TransactionID, rtcHeader.RTCHeaderID, lockInfo.UserID, rtcHeader, delegate (RenveFen.Framework.Model.Entities.RTCHeader o)
            {
                o.CalcHeaderID = calcHeaderID;
                o.RoyaltyPctExclMinRefined = rpemRefined;
                o.RoyaltyPctExclMinUnrefined = rpemUnrefined;
                o.RoyaltyPctRefined = rpRefined;
                o.RoyaltyPctUnrefined = rpUnrefined;
                o.TransitionalCreditRefined = tcRefined;
                o.TransitionalCreditUnrefined = tcUnrefined;
                o.RoyaltyRefined = royaltyRefined;
                o.RoyaltyUnrefined = royaltyUnrefined;
                LogLogic.ModifyLockInfo(o, lockInfo, save);
            });

            if (save) db.SaveChanges();
            return (rtcHeader);
        }

        /// <summary>
        /// companyIncomeCategoryID and calculationItemID are both nullable, so an item can be tied
        /// to a calculation group alone.
        /// </summary>
        public static RenveFen.Framework.Model.Entities.RTCItem CreateRTCItem(RenveFen.Framework.Model.IRenveFenDbContext db, int rtcHeaderID, int calculationGroupID, long? calculationItemID, int? companyIncomeCategoryID, decimal calculationValue, RenveFen.Data.LockInfo lockInfo, bool save = false)
        {
            var rtcItem = db.RTCItem.Create();
            db.RTCItem.Add(rtcItem);

            LogLogic.LogChange<RenveFen.Framework.Model.Entities.RTCItem>(db.TransactionID, rtcItem.RTCItemID, lockInfo.UserID, rtcItem, delegate (RenveFen.Framework.Model.Entities.RTCItem o)
            {
                o.RTCHeaderID = rtcHeaderID;
                o.CalculationGroupID = calculationGroupID;
                o.CalculationItemID = calculationItemID;
                o.CompanyIncomeCategoryID = companyIncomeCategoryID;
                o.CalculationValue = calculationValue;
                LogLogic.ModifyLockInfo(o, lockInfo, save);
            });

            if (save) db.SaveChanges();
            return (rtcItem);
        }

        /// <summary>
        /// accepted is stored as IsAccepted, and lastAcceptedTaxYearID may be null, for instance
        /// when no year has yet been accepted.
        /// </summary>
        public static RenveFen.Framework.Model.Entities.RTLOBHeader CreateRTLOBHeader(RenveFen.Framework.Model.IRenveFenDbContext db, int companyID, bool accepted, int? lastAcceptedTaxYearID, RenveFen.Data.LockInfo lockInfo, bool save = false)
        {
            var rtlobHeader = db.RTLOBHeader.Create();
            db.RTLOBHeader.Add(rtlobHeader);

            LogLogic.LogChange<RenveFen.Framework.Model.Entities.RTLOBHeader>(db.TransactionID, rtlobHeader.RTLOBHeaderID, lockInfo.UserID, rtlobHeader, delegate (RenveFen.Framework.Model.Entities.RTLOBHeader o)
            {
                o.CompanyID = companyID;
                o.IsAccepted = accepted;
                o.LastAcceptedTaxYearID = lastAcceptedTaxYearID;
                LogLogic.ModifyLockInfo(o, lockInfo, save);
            });

            if (save) db.SaveChanges();
            return (rtlobHeader);
        }

        /// <summary>
        /// Mirrors CreateCTLItem but has no FC value; each item records one value for a calculation
        /// group and tax year.
        /// </summary>
        public static RenveFen.Framework.Model.Entities.RTLOBItem CreateRTLOBItem(RenveFen.Framework.Model.IRenveFenDbContext db, int rtlobHeaderID, int calculationGroupID, long? calculationItemID, int taxYearID, decimal value, RenveFen.Data.LockInfo lockInfo, bool save = false)
        {
            var rtlobItem = db.RTLOBItem.Create();
            db.RTLOBItem.Add(rtlobItem);

            LogLogic.LogChange<RenveFen.Framework.Model.Entities.RTLOBItem>(db.TransactionID, rtlobItem.RTLOBItemID, lockInfo.UserID, rtlobItem, delegate (RenveFen.Framework.Model.Entities.RTLOBItem o)
            {
                o.RTLOBHeaderID = rtlobHeaderID;
                o.CalculationGroupID = calculationGroupID;
                o.CalculationItemID = calculationItemID;
                o.TaxYearID = taxYearID;
                o.Value = value;
                LogLogic.ModifyLockInfo(o, lockInfo, save);
            });

            // No SaveChanges here either; the item persists only when the context is saved later.
            return (rtlobItem);
        }
    }
}
