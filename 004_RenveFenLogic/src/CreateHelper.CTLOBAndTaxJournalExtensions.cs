/*
 * Extension helpers that build new CTLOB header, CTLOB item and tax journal header entities from
 * the arguments. Each stamps the new entity with the lock user and the current time, adds it to
 * its context set and can save it. The receiver instance is never read. The AndSave wrappers pass
 * save true, while false leaves the entity added but unsaved so several can share one SaveChanges.
 */
using System;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Logic {
    static partial class CreateHelper {
        public static void CreateCTLOBItemAndSave(this CTLOBHeader ctlobHeader, int companyID, bool accepted, int? lastAcceptedTaxYearID, LockInfo lockInfo, IRenveFenDbContext db) {
            // Saves at once and drops the returned header, so a caller needing the new entity
            // should call CreateCTLOBHeader directly.
            ctlobHeader.CreateCTLOBHeader(companyID, accepted, lastAcceptedTaxYearID, lockInfo, db, true);
        }

        public static CTLOBHeader CreateCTLOBHeader(this CTLOBHeader ctlobHeader, int companyID, bool accepted, int? lastAcceptedTaxYearID, LockInfo lockInfo, IRenveFenDbContext db, bool save) {
            var newBit = new CTLOBHeader {
                CompanyID = companyID,
                IsAccepted = accepted,
                LastAcceptedTaxYearID = lastAcceptedTaxYearID,
                CreatedByUserID  = lockInfo.UserID,
                DateCreated = DateTime.Now,
                ModifiedByUserID = lockInfo.UserID
            };
            // Copied instead of reading DateTime.Now a second time, so the created and modified
            // times of a new row are identical.
            newBit.DateModified = newBit.DateCreated;
            db.CTLOBHeader.Add(newBit);
            if (save) {
                db.SaveChanges();
            }
            return newBit;
        }
        
        public static void CreateCTLOBItemAndSave(this CTLOBItem ctlobItem, int ctlobHeaderID, int calculationGroupID, long? calculationItemID, int taxYearID, decimal value, decimal fcValue, LockInfo lockInfo, IRenveFenDbContext db) {
            ctlobItem.CreateCTLOBItem(ctlobHeaderID, calculationGroupID, calculationItemID, taxYearID, value, fcValue, lockInfo, db, true);
        }

        public static CTLOBItem CreateCTLOBItem(this CTLOBItem ctlobItem, int ctlobHeaderID, int calculationGroupID, long? calculationItemID, int taxYearID, decimal value, decimal fcValue, LockInfo lockInfo, IRenveFenDbContext db, bool save) {
            var newBit = new CTLOBItem {
                CTLOBHeaderID     = ctlobHeaderID,
                CalculationGroupID    = calculationGroupID,
                CalculationItemID     = calculationItemID,
                TaxYearID             = taxYearID,
                Value                 = value,
                FCValue               = fcValue,
                CreatedByUserID       = lockInfo.UserID,
                DateCreated           = DateTime.Now,
                ModifiedByUserID      = lockInfo.UserID
            };
            // Same single-timestamp rule as the header, so DateModified equals DateCreated.
            newBit.DateModified = newBit.DateCreated;
            db.CTLOBItem.Add(newBit);
            if (save) {
                db.SaveChanges();
            }
            return newBit;
        }
    
        public static TaxJournalHeader CreateTaxJournalHeader(this TaxJournalHeader taxJournalHeader, int calcHeaderID, LockInfo lockInfo, IRenveFenDbContext db, bool save) {
            // Only the calc header link and the audit fields are set, and all other properties
            // keep their defaults.
            var tjh = new TaxJournalHeader {
                CalcHeaderID = calcHeaderID,
                CreatedByUserID = lockInfo.UserID,
                DateCreated = DateTime.Now,
                ModifiedByUserID = lockInfo.UserID,
            };
            tjh.DateModified = tjh.DateCreated;
            db.TaxJournalHeader.Add(tjh);
            if (save) {
                db.SaveChanges();
            }
            return tjh;
        }
    }
}
