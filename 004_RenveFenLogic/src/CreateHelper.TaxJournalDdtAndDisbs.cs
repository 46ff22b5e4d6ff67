/*
 * Creates and registers new CTLOB, tax journal, DDT and DISBS records on an IRenveFenDbContext,
 * with one factory method for each entity type. Each method builds an instance from the matching
 * set and adds it to the context. It then passes LogLogic.LogChange the context's TransactionID,
 * an ID read from the entity, the lock's UserID and an action that assigns the given values. Most
 * of these actions also hand the entity, the LockInfo and the save flag to
 * LogLogic.ModifyLockInfo. With save true the method calls SaveChanges itself; otherwise the
 * record stays pending until the caller saves the same context.
 */
namespace RenveFen.Logic
{
    using System.Web;
    using RenveFen.Data;
    using RenveFen.Framework.Model;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Tracer.Serilog.Adapters;

    internal static partial class CreateHelper
    {
        // Metodo per creare un record inserendo subito un record di log
        public static CTLOBItem CreateCTLOBItem(IRenveFenDbContext db, int ctlobHeaderID, int calculationGroupID, long? calculationItemID, int taxYearID, decimal value, decimal fcValue, LockInfo lockInfo, bool save = false)
        {
            // Create only builds the instance from the set, so the record is added to the context
            // here; with save true it is also saved before it is returned.
            CTLOBItem entity = db.CTLOBItem.Create();
            // The entity is added to the context before LogChange runs, so it is already tracked
            // when the assignments in the action are applied. With save false, nothing is written
            // here; the record reaches the database only when the caller later saves this same
            // context.
            db.CTLOBItem.Add(entity);
            // The ID handed to the log is read from the fresh instance at this point, before any
            // of the values below are assigned and before SaveChanges.
            LogLogic.LogChange(db.TransactionID, entity.CTLOBItemID, lockInfo.UserID, entity, item =>
                {
                    item.CTLOBHeaderID = ctlobHeaderID;
                    item.CalculationGroupID = calculationGroupID;
                    item.CalculationItemID = calculationItemID;
                    item.TaxYearID = taxYearID;
                    item.Value = value;
                    item.FCValue = fcValue;
                    // The same save flag goes to ModifyLockInfo and decides the SaveChanges call
                    // below, so the stamping and the write always agree on whether this is a
                    // saving call.
                    LogLogic.ModifyLockInfo(item, lockInfo, save); // the model stamps the lock's user as CreatedByUserID/ModifiedByUserID
                    // item.GroupCompanyID = lockInfo.GroupCompanyID; (no such field in the model)
                    // item.ModificationInfo = lockInfo.ModificationInfo; (stamped by ModifyLockInfo above)
                    // item.Opzionale = ""; (no such field in the model)
                });
            // For example, a caller can create a header and ten items with save false and then
            // save once. With save true, each of those eleven calls would save separately.
            if (save) db.SaveChanges();
            return entity;
        }

        /// <summary>
        /// The header holds only the calculation header link and the lock stamping. Callers pass
        /// its ID as taxJournalHeaderID when they create items with CreateTaxJournalItem.
        /// </summary>
        public static TaxJournalHeader CreateTaxJournalHeader(IRenveFenDbContext db,
            int calcHeaderID, LockInfo lockInfo, bool save = false)
        {
            TaxJournalHeader entity = db.TaxJournalHeader.Create();
            db.TaxJournalHeader.Add(entity);
            LogLogic.LogChange(db.TransactionID, entity.TaxJournalHeaderID, lockInfo.UserID, entity, item =>
                {
                    item.CalcHeaderID = calcHeaderID;
                    LogLogic.ModifyLockInfo(item, lockInfo, save); // the model stamps the lock's user as CreatedByUserID/ModifiedByUserID
                    // item.GroupCompanyID = lockInfo.GroupCompanyID; (no such field in the model)
                    // item.ModificationInfo = lockInfo.ModificationInfo; (stamped by ModifyLockInfo above)
                    // item.Opzionale = ""; (no such field in the model)
                });
            if (save) db.SaveChanges();
            return entity;
        }

        /// <summary>
        /// All eight value columns, four plain and four FC-prefixed, are stored exactly as given
        /// and nothing is computed from them here. Passing null for calculationGroupID,
        /// calculationItemID or taxPeriodID leaves that field null.
        /// </summary>
        public static TaxJournalItem CreateTaxJournalItem(IRenveFenDbContext db, int taxJournalHeaderID,
            bool isForeignCurrency, long companyJournalID,
            int? calculationGroupID, long? calculationItemID,
            decimal yearToDateDRValue, decimal yearToDateCRValue, decimal drValue, decimal crValue, int? taxPeriodID,
            decimal fcYearToDateDRValue, decimal fcYearToDateCRValue, decimal fcDRValue, decimal fcCRValue,
            LockInfo lockInfo, bool save = false)
        {
            TaxJournalItem entity = db.TaxJournalItem.Create();
            db.TaxJournalItem.Add(entity);
            LogLogic.LogChange(db.TransactionID, entity.TaxJournalHeaderID, lockInfo.UserID, entity, item =>
                {
                    item.TaxJournalHeaderID = taxJournalHeaderID;
                    item.IsForeignCurrency = isForeignCurrency;
                    item.CompanyJournalID = companyJournalID;
                    item.CalculationGroupID = calculationGroupID;
                    item.CalculationItemID = calculationItemID;
                    item.YearToDateDRValue = yearToDateDRValue;
                    item.YearToDateCRValue = yearToDateCRValue;
                    item.DRValue = drValue;
                    item.CRValue = crValue;
                    item.TaxPeriodID = taxPeriodID;
                    item.FCYearToDateDRValue = fcYearToDateDRValue;
                    item.FCYearToDateCRValue = fcYearToDateCRValue;
                    item.FCDRValue = fcDRValue;
                    item.FCCRValue = fcCRValue;
                    LogLogic.ModifyLockInfo(item, lockInfo, save); // the model stamps the lock's user as CreatedByUserID/ModifiedByUserID
                    // item.GroupCompanyID = lockInfo.GroupCompanyID; (no such field in the model)
                    // item.ModificationInfo = lockInfo.ModificationInfo; (stamped by ModifyLockInfo above)
                    // item.Opzionale = ""; (no such field in the model)
                });
            if (save) db.SaveChanges();
            return entity;
        }

        /// <summary>
        /// The code makes no check for an existing header with the same companyID and taxPeriodID,
        /// so every call adds another DDTHeader to the context.
        /// </summary>
        public static DDTHeader CreateDDTHeader(IRenveFenDbContext db, int companyID, int taxPeriodID, LockInfo lockInfo, bool save = false)
        {
            DDTHeader entity = db.DDTHeader.Create();
            db.DDTHeader.Add(entity);
            LogLogic.LogChange(db.TransactionID, entity.DDTHeaderID, lockInfo.UserID, entity, item =>
                {
                    item.CompanyID = companyID;
                    item.TaxPeriodID = taxPeriodID;
                    LogLogic.ModifyLockInfo(item, lockInfo, save); // the model keeps the modification info as ModifiedByUserID/DateModified
                });
            if (save) db.SaveChanges();
            return entity;
        }

        /// <summary>
        /// Current-year values are required, while previous-year values are nullable. A null
        /// previous-year value is stored as null rather than zero, so callers can tell "no prior
        /// year" apart from a prior value of 0.
        /// </summary>
        public static DDTItem CreateDDTItem(IRenveFenDbContext db, int ddtViewId, int calculationGroupID, long calculationItemID, decimal currentYearValue, decimal? previousYearValue, decimal fcCurrentYearValue, decimal? fcPreviousYearValue, LockInfo lockInfo, bool save = false)
        {
            DDTItem entity = db.DDTItem.Create();
            db.DDTItem.Add(entity);
            LogLogic.LogChange(db.TransactionID, entity.DDTItemID, lockInfo.UserID, entity, item =>
                {
                    item.DDTViewID = ddtViewId;
                    item.CalculationGroupID = calculationGroupID;
                    item.CalculationItemID = calculationItemID;
                    item.CurrentYearValue = currentYearValue;
                    item.PreviousYearValue = previousYearValue;
                    item.FCCurrentYearValue = fcCurrentYearValue;
                    item.FCPreviousYearValue = fcPreviousYearValue;
                    LogLogic.ModifyLockInfo(item, lockInfo, save); // the model keeps the creation info as CreatedByUserID/DateCreated
                });
            if (save) db.SaveChanges();
            return entity;
        }

        /// <summary>
        /// Only raw IDs are stored, linking dtcItemID to ddtItemID within the view given by
        /// ddtViewId. Callers therefore pass the DDT item's ID value, not the entity.
        /// </summary>
        public static DDTMapping CreateDDTMapping(IRenveFenDbContext db, int ddtViewId, long dtcItemID, long ddtItemID, LockInfo lockInfo, bool save = false)
        {
            DDTMapping entity = db.DDTMapping.Create();
            db.DDTMapping.Add(entity);
            // This is the one method here that does not call ModifyLockInfo. Its lockInfo only
            // supplies the UserID for the log entry.
            LogLogic.LogChange(db.TransactionID, entity.DDTMappingID, lockInfo.UserID, entity, item =>
                {
                    item.DDTViewID = ddtViewId;
                    item.DTCItemID = dtcItemID;
                    item.DDTItemID = ddtItemID;
                });
            if (save) db.SaveChanges();
            return entity;
        }

        /// <summary>
        /// Has the same shape as CreateDDTHeader, but for the DISBS set: it takes a company and a
        /// tax period, applies the lock stamping and does not check for an existing header.
        /// </summary>
        public static DISBSHeader CreateDISBSHeader(IRenveFenDbContext db, int companyID, int taxPeriodID, LockInfo lockInfo, bool save = false)
        {
            DISBSHeader entity = db.DISBSHeader.Create();
            db.DISBSHeader.Add(entity);
            LogLogic.LogChange(db.TransactionID, entity.DISBSHeaderID, lockInfo.UserID, entity, item =>
                {
                    item.CompanyID = companyID;
                    item.TaxPeriodID = taxPeriodID;
                    LogLogic.ModifyLockInfo(item, lockInfo, save); // the model keeps the modification info as ModifiedByUserID/DateModified
                });
            if (save) db.SaveChanges();
            return entity;
        }

        /// <summary>
        /// Mirrors CreateDDTItem field for field, with disbsViewId stored as DISBSViewID. Nullable
        /// previous-year values pass through unchanged.
        /// </summary>
        public static DISBSItem CreateDISBSItem(IRenveFenDbContext db, int disbsViewId, int calculationGroupID, long calculationItemID, decimal currentYearValue, decimal? previousYearValue, decimal fcCurrentYearValue, decimal? fcPreviousYearValue, LockInfo lockInfo, bool save = false)
        {
            DISBSItem entity = db.DISBSItem.Create();
            db.DISBSItem.Add(entity);
            LogLogic.LogChange(db.TransactionID, entity.DISBSItemID, lockInfo.UserID, entity, item =>
                {
                    item.DISBSViewID = disbsViewId;
                    item.CalculationGroupID = calculationGroupID;
                    item.CalculationItemID = calculationItemID;
                    item.CurrentYearValue = currentYearValue;
                    item.PreviousYearValue = previousYearValue;
                    item.FCCurrentYearValue = fcCurrentYearValue;
                    item.FCPreviousYearValue = fcPreviousYearValue;
                    LogLogic.ModifyLockInfo(item, lockInfo, save); // the model keeps the creation info as CreatedByUserID/DateCreated
                });
            // The returned entity is the same instance that was added to the context, whether or
            // not SaveChanges has run.
            if (save) db.SaveChanges();
            return entity;
        }
    }
}
