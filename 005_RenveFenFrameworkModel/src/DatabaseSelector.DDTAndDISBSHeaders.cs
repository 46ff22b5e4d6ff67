using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model
    {
    public static partial class DatabaseSelector
        {
        /// <summary>
        /// Ritorna un particolare DDTHeader relativo ad azienda e periodo d'imposta specificati
        /// </summary>
        /// <param name="db">Istanza del contesto DataFromWeb</param>
        /// <param name="companyID">ID dell'azienda</param>
        /// <param name="taxPeriodID">ID del periodo d'imposta</param>
        /// <returns></returns>
        public static DDTHeader SelectDDTHeaderByCompanyTaxPeriod(this IRenveFenDbContext db, int companyID, int taxPeriodID)
            {
            #region No TaxPeriod

            // non ho il periodo d'imposta (caso freschi di setup):
            // inutile ricercare qualsiasi intestazione, ne restituisco una vuota
            if (taxPeriodID == 0)
                return new DDTHeader();

            #endregion No TaxPeriod

            // cerco prima di tutto per azienda+periodo
            var header = db.DDTHeader
                           .AsNoTracking()
                           .SingleOrDefault(x => x.CompanyID == companyID
                                                 && x.TaxPeriodID == taxPeriodID);

            // SingleOrDefault above throws if the company has two headers for the same tax period,
            // so company plus period must stay unique.
            if (header != null)
                // se ho trovato qualcosa, esco immediatamente
                return header;

            // non ho trovato niente, provo tramite associazione delle tabelle DDTHeader e TaxPeriod
            // senza considerare il periodo d'imposta, e prendo l'intestazione dell'azienda col p.i. meno recente
            header = (
                        from dh in db.DDTHeader.AsNoTracking()
                        join tp in db.TaxPeriod.AsNoTracking() on dh.TaxPeriodID equals tp.TaxPeriodID
                        where dh.CompanyID == companyID
                        orderby tp.StartDate // from oldest to newest
                        select dh
                    ).FirstOrDefault();

            // evito di ritornare null, ritorno una nuova istanza
            return header ?? new DDTHeader();
            }

        /// <summary>
        /// Only Select() - No tracking, no modifications, can read-only!
        /// </summary>
        /// <param name="db">Istanza del contesto DataFromWeb</param>
        /// <param name="ddtItemID">ID della riga</param>
        /// <returns></returns>
        public static DDTItem SelectDDTItem(this IRenveFenDbContext db, long ddtItemID)
            {
            // SingleOrDefault throws InvalidOperationException if more than one row matches, so
            // DDTItemID is relied on to be unique; zero matches yields null and falls through to
            // the empty instance.
            var item = db.DDTItem
                         .AsNoTracking()
                         .SingleOrDefault(x => x.DDTItemID == ddtItemID);

            // An empty DDTItem is returned instead of null, so callers must tell "not found" apart
            // by its default key values rather than by a null check.
            return item ?? new DDTItem();
            }

        /// <summary>
        /// Ritorna l'unica istanza specificata dall'utente.<br />
        /// Con tracking, modificabile!
        /// </summary>
        /// <param name="db">Istanza del contesto DataFromWeb</param>
        /// <param name="ddtItemID">ID della riga</param>
        /// <returns></returns>
        public static DDTItem TrackDDTItem(this IRenveFenDbContext db, long ddtItemID)
            {
            // Without AsNoTracking the entity is attached to the context, so changes made by the
            // caller are written by the next SaveChanges on this same context.
            var item = db.DDTItem
                         .SingleOrDefault(x => x.DDTItemID == ddtItemID);

            // The empty DDTItem created here is not attached to the context, so edits to it are
            // never saved unless the caller adds it explicitly.
            return item ?? new DDTItem();
            }

        /// <summary>
        /// Ritorna l'unica istanza specificata dall'utente.<br />
        /// Con tracking, modificabile!
        /// </summary>
        /// <param name="db">Istanza del contesto DataFromWeb</param>
        /// <param name="ddtMappingID">ID della mappatura</param>
        /// <returns></returns>
        public static DDTMapping TrackDDTMapping(this IRenveFenDbContext db, long ddtMappingID)
            {
            // Tracked like TrackDDTItem: the returned mapping belongs to this context and is saved
            // with it; duplicates on DDTMappingID make SingleOrDefault throw.
            var item = db.DDTMapping
                         .SingleOrDefault(x => x.DDTMappingID == ddtMappingID);

            // On a miss the new DDTMapping is detached; modifying it has no effect on the database
            // by itself.
            return item ?? new DDTMapping();
            }

        /// <summary>
        /// Ritorna la lista specificata dall'utente.<br />
        /// Con tracking, modificabile!
        /// </summary>
        /// <param name="db">Istanza del contesto DataFromWeb</param>
        /// <param name="ddtItemID">ID della riga</param>
        /// <returns></returns>
        public static List<DDTMapping> TrackDDTMappingsByDDTItem(this IRenveFenDbContext db, long ddtItemID)
            {
            // All mappings of the item are loaded and tracked; an item with no mappings gives an
            // empty list, never null.
            var maps = db.DDTMapping
                         .Where(x => x.DDTItemID == ddtItemID)
                         .ToList();

            return maps;
            }

        #region Tagliandi Acquisti Benzina/Disel

        /// <summary>
        /// Only Select() - No tracking, no modifications, can read-only!
        /// </summary>
        /// <param name="db">Istanza del contesto DataFromWeb</param>
        /// <param name="disbsHeaderID">ID dell'intestazione</param>
        /// <returns></returns>
        public static DISBSHeader SelectDISBSHeader(this IRenveFenDbContext db, int disbsHeaderID)
            {
            // Read-only lookup: the header is detached, so changes to it are not persisted by
            // SaveChanges.
            var header = db.DISBSHeader
                           .AsNoTracking()
                           .SingleOrDefault(x => x.DISBSHeaderID == disbsHeaderID);

            // An empty DISBSHeader stands in for "not found", keeping callers free of null checks.
            return header ?? new DISBSHeader();
            }

        /// <summary>
        /// Ritorna un particolare DISBSHeader relativo ad azienda e periodo d'imposta specificati
        /// </summary>
        /// <param name="db">Istanza del contesto DataFromWeb</param>
        /// <param name="companyID">ID dell'azienda</param>
        /// <param name="taxPeriodID">ID del periodo d'imposta</param>
        /// <returns></returns>
        public static DISBSHeader SelectDISBSHeaderByCompanyTaxPeriod(this IRenveFenDbContext db, int companyID, int taxPeriodID)
            {
            #region No TaxPeriod

            // non ho il periodo d'imposta (caso freschi di setup):
            // inutile ricercare qualsiasi intestazione, ne restituisco una vuota
            if (taxPeriodID == 0)
                return new DISBSHeader();

            #endregion No TaxPeriod

            // cerco prima di tutto per azienda+periodo
            var header = db.DISBSHeader
                           .AsNoTracking()
                           .SingleOrDefault(x => x.CompanyID == companyID
                                                 && x.TaxPeriodID == taxPeriodID);

            // Same rule as the DDT lookup: a duplicate header for company plus period makes
            // SingleOrDefault throw instead of reaching this check.
            if (header != null)
                // se ho trovato qualcosa, esco immediatamente
                return header;

            // non ho trovato niente, provo tramite associazione delle tabelle DISBSHeader e TaxPeriod
            // senza considerare il periodo d'imposta, e prendo l'intestazione dell'azienda col p.i. meno recente
            header = (
                        from dh in db.DISBSHeader.AsNoTracking()
                        join tp in db.TaxPeriod.AsNoTracking() on dh.TaxPeriodID equals tp.TaxPeriodID
                        where dh.CompanyID == companyID
                        orderby tp.StartDate // from oldest to newest
                        select dh
                    ).FirstOrDefault();

            // evito di ritornare null, ritorno una nuova istanza
            return header ?? new DISBSHeader();
            }

        #endregion Tagliandi Acquisti Benzina/Disel
        }
    }
