using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using Z.EntityFramework.Plus;
using Company = RenveFen.Framework.Model.Entities.Company;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using JournalTemplate = RenveFen.Framework.Model.Entities.JournalTemplate;

// ReSharper disable InconsistentNaming

namespace RenveFen.Logic.Calculations.Migrations
{
    public class JournalsHelper
    {
        /// <summary>
        /// So that we easily ideintify the journal templates which are specific to a particular item (like Work in Process)
        /// as opposed to those that can be consolidated on a more high level (like Labour Cost, Spend, Materials)
        /// true for things we need to keep still split out by item.
        /// False for those that needed to be split by item for reporting purposes, but then consolidated when configuring templates
        /// </summary>
        private static readonly IReadOnlyList<string> ItemSpecificJournalCodes = new List<string>
        {
            "JN_02", // Issue of raw materials - specific: true
            "Adj_NCTC" // Calculation Adjustments During The Year User Defined Only: true
        };

        #region ctor

        /// <summary>
        /// Constructor with default database context (for Migrations Application use)
        /// </summary>
        public JournalsHelper(MigrationHelper migrationHelper)
        {
            _migrationHelper = migrationHelper;
            _dbContext = migrationHelper.DbContext;
        }

        #endregion ctor

        #region properties

        protected MigrationHelper MigrationHelper
        {
            get
            {
                return _migrationHelper;
            }
        }

        protected IRenveFenDbContext DbContext
        {
            get
            {
                return _dbContext;
            }
        }
        #endregion properties

        public JournalTemplate AddDefaultJournalTemplate(JournalTemplate journalTemplate)
        {
            // A template that already has a key is rejected; only the field values are copied into
            // a fresh entity.
            if (journalTemplate.JournalTemplateID != 0) throw new ArgumentException("Only new journal templates can bew used.");

            var retval = this.MigrationHelper.FixEntityBasics(new JournalTemplate
            {
                Active = journalTemplate.Active,
                Code = journalTemplate.Code,
                Description = journalTemplate.Description,
                DRDisplayText = journalTemplate.DRDisplayText,
                CRDisplayText = journalTemplate.CRDisplayText
            });
            DbContext.JournalTemplate.Add(retval);
            return retval;
        }

        public CompanyJournal AddCompanyJournalTemplate(CompanyJournal journalTemplate, Company company)
        {
            if (journalTemplate.CompanyJournalID > 0)
                throw new ArgumentException("Only new journal templates can bew used.");

            // Ensure every journal template has a unique ID, even if it doesn't get saved straight away
            var retval = MigrationHelper.AssignNewTemporaryId(MigrationHelper.FixEntityBasics(new CompanyJournal
            {
                Active = journalTemplate.Active,
                Code = journalTemplate.Code,
                Description = journalTemplate.Description,
                DRDisplayText = journalTemplate.DRDisplayText,
                CRDisplayText = journalTemplate.CRDisplayText,
                Company = company
            }));
            DbContext.CompanyJournal.Add(retval);
            return retval;
        }

        public async Task UpdateCompanyJournalTemplate(string code, string newDescription, string newCreditDisplayText, string newDebitDisplayText)
        {
            // StartsWith matching updates every company journal whose code begins with the given
            // code, including the item-specific composites derived from it. This is a bulk update
            // run directly in the database, bypassing tracked entities.
            await this.DbContext.CompanyJournal.Where(x => x.Code.StartsWith(code))
                .UpdateAsync(x => new CompanyJournal
                {
                    Description = newDescription, CRDisplayText = newCreditDisplayText,
                    DRDisplayText = newDebitDisplayText, ModifiedByUserID = this.MigrationHelper.SuperAdminUserId, DateModified = DateTime.Now
                });
        }

        private static CompanyJournal ToCompanyJournal(JournalTemplate journalTemplate)
        {
            return new CompanyJournal
            {
                Active = journalTemplate.Active,
                Code = journalTemplate.Code,
                Description = journalTemplate.Description,
                DRDisplayText = journalTemplate.DRDisplayText,
                CRDisplayText = journalTemplate.CRDisplayText
            };
        }

        /// <summary>
        /// Used by various Migrations to add a new journal for a range of templates that were split out by item,
        /// But don't make sense to split by item for the way they process data. 
        /// There's also an extra migration function that will update all future calcs too.
        /// </summary>
        public async Task CreateJournalTemplateAndAddAndReplaceCompanyJournalsForCurrentAndFutureCalcs(
            JournalTemplate journalTemplate, Func<CompanyJournal,bool> matchPredicate, IProgress<GenericLogStyleProgressUpdate> progress = null)
        {
            // This MUST be done first, even before migrations, because it is required for core functionality to continue.
            AddDefaultJournalTemplate(journalTemplate);

            var companyJournal = ToCompanyJournal(journalTemplate);
            await AddAndReplaceCompanyJournalTemplateForCurrentAndFutureCalcs(matchPredicate, companyJournal, progress);
        }

        /// <summary>
        /// Used by calc app to add a new journal template for an existing journal,
        /// remap journal entries from the existing journal to the new one,
        /// and remove the old template from the database entirely if it is no longer needed by any journal items.
        /// </summary>
        /// <param name="companyJournal"></param>
        /// <param name="matchPredicate"></param>
        /// <param name="progress"></param>
        /// <returns></returns>
        public async Task AddAndReplaceCompanyJournalTemplateForCurrentAndFutureCalcs(Func<CompanyJournal,bool> matchPredicate,
            CompanyJournal companyJournal, IProgress<GenericLogStyleProgressUpdate> progress = null)
        {
            // Only unsaved templates are accepted, because a copy is created per company with a
            // new temporary ID.
            if (companyJournal.CompanyJournalID > 0)
                throw new ArgumentException("Only new journal templates can be used.");

            var lastTaxPeriods = (await this.MigrationHelper.GetLastTaxPeriodsForEachCompany(x => x.Include(y => y.CalcHeader.Select(z =>
                    z.TaxJournalHeader.Select(a => a.TaxJournalItem.Select(b => b.CompanyJournal))))
                .Include(z => z.TaxYear.Company)));

            // Each company's latest tax period is loaded with its calc headers, journal headers,
            // journal items and their company journals, so the predicate runs in memory over those
            // loaded journals. A null predicate means nothing is remapped, but every company still
            // gets the new template. Journals whose ID is zero or negative (not yet saved) are
            // dropped after matching.
            var existingJournalsForCompanies = matchPredicate == null ? new List<CompanyJournal>() : lastTaxPeriods.SelectMany(x => x.CalcHeader)
                .SelectMany(x => x.TaxJournalHeader)
                .SelectMany(x => x.TaxJournalItem)
                .Select(x => x.CompanyJournal)
                .Where(matchPredicate)
                .ToList()
                .Where(x => x.CompanyJournalID > 0)
                .Distinct()
                .ToList();

            var counter = 0;
            foreach (var taxPeriod in lastTaxPeriods)
            {
                // Counter is reported before it is incremented, so the first company shows as 0 of
                // N.
                progress?.Report(new GenericLogStyleProgressUpdate($"Remapping journal entries for {taxPeriod.TaxYear.Company.CompanyName}... {counter++} of {lastTaxPeriods.Count}", GenericEventType.Info));

                var companyJournalForCurrentCompany = this.AddCompanyJournalTemplate(companyJournal, taxPeriod.TaxYear.Company);

                foreach (var existingJournal in existingJournalsForCompanies
                    .Where(x => x.Company == taxPeriod.TaxYear.Company)
                    .ToList())
                {
                    // SingleOrDefault throws if an existing code starts with more than one entry
                    // of ItemSpecificJournalCodes. Any prefix added to that list must not be a
                    // prefix of another entry.
                    var compositeKeyOfExistingJournalType = ItemSpecificJournalCodes.SingleOrDefault(existingJournal.Code.StartsWith);
                    var targetJournal = companyJournalForCurrentCompany;
                    if (compositeKeyOfExistingJournalType != null)
                    {
                        var newCompositeJournal = new CompanyJournal
                        {
                            Active = companyJournal.Active,
                            Description = companyJournal.Description,
                            CRDisplayText = companyJournal.CRDisplayText,
                            DRDisplayText = companyJournal.DRDisplayText,
                            Code = $"{companyJournal.Code}{existingJournal.Code.Replace(compositeKeyOfExistingJournalType, String.Empty)}"
                        };
                        newCompositeJournal = MigrationHelper.AssignNewTemporaryId(newCompositeJournal);
                        // Fix entity basics etc for each new journal type
                        newCompositeJournal = MigrationHelper.FixEntityBasics(newCompositeJournal);

                        // The composite template receives only this journal's items; other
                        // journals of this company still use the per-company template.
                        targetJournal = this.AddCompanyJournalTemplate(newCompositeJournal, taxPeriod.TaxYear.Company);
                    }
                    foreach (var taxJournalItem in existingJournal.TaxJournalItem)
                    {
                        // Both the ID and the navigation are set because the target may only have
                        // a temporary ID until it is saved.
                        taxJournalItem.CompanyJournalID = targetJournal.CompanyJournalID;
                        taxJournalItem.CompanyJournal = targetJournal;
                        targetJournal.TaxJournalItem.Add(taxJournalItem);
                    }
                    // Removal from the old journal runs as a second pass so that the old journal's
                    // collection is not changed while it is being iterated above. Every item now
                    // on the new journal is removed, including items moved there from other
                    // journals; Remove on an absent item does nothing.
                    foreach (var taxJournalItem in targetJournal.TaxJournalItem)
                    {
                        existingJournal.TaxJournalItem.Remove(taxJournalItem);
                    }

                    var existingJournalItemIds = targetJournal.TaxJournalItem.Select(i => i.TaxJournalItemID)
                        .ToList();
                    // This query runs against the database, so it sees only saved assignments.
                    // Items that were just moved are excluded by ID, and the old template is
                    // deleted only when no other item still references it.
                    if (DbContext.TaxJournalItem
                            .Count(i => i.CompanyJournalID == existingJournal.CompanyJournalID && !existingJournalItemIds.Contains(i.TaxJournalItemID))
                        == 0)
                    {
                        DbContext.CompanyJournal.Remove(existingJournal);
                    }
                }
            }
        }
        #region fields

        private readonly MigrationHelper _migrationHelper;
        private readonly IRenveFenDbContext _dbContext;

        #endregion fields
    }
}
