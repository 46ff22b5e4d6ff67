/*
 * Reads tax journal headers and items for an IRenveFenDbContext as extension methods, mostly by
 * running raw SQL held in class constants with positional parameters. The Select methods go
 * through Database.SqlQuery or AsNoTracking, so their results are detached and edits to them are
 * not saved. The Track methods use the entity set's SqlQuery instead, so the context tracks what
 * they return for a later SaveChanges. Single-row lookups use SingleOrDefault, so more than one
 * matching row throws, and most of them substitute an empty or newly created entity when nothing
 * matches.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;

using RenveFen.Framework.Model.Entities;

using Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    public static partial class DatabaseSelector
    {
        #region TaxJournalHeader
        public static TaxJournalHeader SelectTaxJournalHeader(this IRenveFenDbContext db, int taxJournalHeaderID)
        {
            // A missing header yields a new TaxJournalHeader with default values rather than null,
            // so callers cannot test for null to detect a miss.
            TaxJournalHeader found = db.Database.SqlQuery<TaxJournalHeader>(TAXJOURNALHEADER_SELECT, taxJournalHeaderID).SingleOrDefault() ?? new TaxJournalHeader();
            return found;
        }

        public static TaxJournalHeader SelectTaxJournalHeaderByCalculation(this IRenveFenDbContext db, int calcHeaderID)
        {
            TaxJournalHeader found = db.Database.SqlQuery<TaxJournalHeader>(TAXJOURNALHEADER_SELECT_BY_CALCHEADER, calcHeaderID).SingleOrDefault() ?? new TaxJournalHeader();
            return found;
        }
        #endregion

        #region TaxJournalItem
        public static TaxJournalItem SelectTaxJournalItem(this IRenveFenDbContext db, long taxJournalItemID)
        {
            // Unlike the other single-row lookups, no fallback is applied here, so an ID with no
            // row returns null.
            TaxJournalItem found = db.Database.SqlQuery<TaxJournalItem>(TAXJOURNALITEM_SELECT, taxJournalItemID).SingleOrDefault();
            return found;
        }

        public static List<TaxJournalItem> SelectTaxJournalItems(this IRenveFenDbContext db, int taxJournalHeaderID)
        {
            // The related entities are loaded in the same query, and AsNoTracking leaves them
            // detached along with the items.
            var query = db.TaxJournalItem
                .Include(x => x.TaxJournalHeader)
                .Include(x => x.CalculationItem)
                .Include(x => x.CalculationItem.CalculationGroup)
                .Include(x => x.CalculationGroup)
                .Include(x => x.CompanyJournal)
                .Include(x => x.TaxPeriod)
                .Where(x => x.TaxJournalHeaderID == taxJournalHeaderID).AsNoTracking().ToList();

            return query;
        }

        public static TaxJournalItem SelectTaxJournalItemByJournalAndCompanyJournal(this IRenveFenDbContext db, int taxJournalHeaderID, long companyJournalID)
        {
            TaxJournalItem found = db.Database.SqlQuery<TaxJournalItem>(TAXJOURNALITEM_SELECT_BY_JOURNALHEADER_COMPANYJOURNAL, taxJournalHeaderID, companyJournalID).SingleOrDefault() ?? new TaxJournalItem();
            return found;
        }

        public static List<TaxJournalItem> SelectTaxJournalItemsNonFC(this IRenveFenDbContext db, int taxJournalHeaderID)
        {
            // ToList gives an empty list, never null, when no rows match.
            List<TaxJournalItem> found = db.Database.SqlQuery<TaxJournalItem>(TAXJOURNALITEMS_SELECT_NON_FC_BY_JOURNALHEADER, taxJournalHeaderID).ToList();
            return found;
        }

        public static List<TaxJournalItem> SelectTaxJournalItemsByJournalAndCalculationGroup(this IRenveFenDbContext db, int taxJournalHeaderID, int calculationGroupID)
        {
            List<TaxJournalItem> found = db.Database.SqlQuery<TaxJournalItem>(TAXJOURNALITEMS_SELECT_BY_JOURNALHEADER_CALCGROUP, taxJournalHeaderID, calculationGroupID).ToList();
            return found;
        }

        public static List<TaxJournalItem> SelectTaxJournalItemsByJournalAndCalculationItem(this IRenveFenDbContext db, int taxJournalHeaderID, long? calculationItemID)
        {
            List<TaxJournalItem> found = db.Database.SqlQuery<TaxJournalItem>(TAXJOURNALITEMS_SELECT_BY_JOURNALHEADER_CALCITEM, taxJournalHeaderID, calculationItemID).ToList();
            return found;
        }

        public static TaxJournalItem TrackTaxJournalItem(this IRenveFenDbContext db, long taxJournalItemID)
        {
            // A row found here is attached and tracked. Otherwise Create builds an instance that
            // is not yet added to the set, so the caller must add it before SaveChanges will
            // insert it.
            TaxJournalItem found = db.TaxJournalItem.SqlQuery(TAXJOURNALITEM_SELECT, taxJournalItemID).SingleOrDefault() ?? db.TaxJournalItem.Create();
            return found;
        }
        public static TaxJournalItem TrackTaxJournalItemByJournalAndCompanyJournal(this IRenveFenDbContext db, int taxJournalHeaderID, long companyJournalID)
        {
            // Same tracking and fallback as TrackTaxJournalItem, keyed on the header and company
            // journal pair.
            TaxJournalItem found = db.TaxJournalItem.SqlQuery(TAXJOURNALITEM_SELECT_BY_JOURNALHEADER_COMPANYJOURNAL, taxJournalHeaderID, companyJournalID).SingleOrDefault() ?? db.TaxJournalItem.Create();
            return found;
        }
        #endregion
    }
}
