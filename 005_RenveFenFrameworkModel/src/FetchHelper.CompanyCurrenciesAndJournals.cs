using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Framework.Model
{

    public static partial class FetchHelper
    {
        #region Public Methods

        /// <summary>
        /// Loads every company under the provision header, then orders them by the companies of
        /// groupID. The SQL returns companies for the header only; the group is applied in
        /// _SortGroupCompanies.
        /// </summary>
        public static List<Company> SelectCompaniesByProvHeaderAndGroup(this IRenveFenDbContext db, Int32 provHeaderID, Int32 groupID)
        {
            using LoggingScope trace = new LoggingScope(Log.Logger, new
            {
                db,
                provHeaderID,
                groupID
            }, TraceLevel.Level1).Enter();
            
            List<Company> result = db.Database.SqlQuery<Company>(
                                         COMPANIES_SELECT_BY_PROVHEADER,
                                         provHeaderID)
                                     .ToList();

            // The trace records the sorted list, so the log matches what the caller receives.
            List<Company> sorted = _SortGroupCompanies(db, groupID, result);
            
            trace.Leave(sorted);
            return sorted;
        }

        /// <summary>
        /// Returns an empty list, not null, when no company matches the business activity.
        /// </summary>
        public static List<Company> SelectCompaniesByBusinessActivity(this IRenveFenDbContext db, Int32 businessActivityID)
        {
            using LoggingScope trace = new LoggingScope(Log.Logger, new { db, businessActivityID },
                TraceLevel.Level1).Enter();
            
            List<Company> data = db.Database.SqlQuery<Company>(
                                         COMPANIES_SELECT_BY_BUSINESSACTIVITY,
                                         businessActivityID)
                                     .ToList();

            trace.Leave(data);
            return data;
        }

        /// <summary>
        /// Returns the local currency row for the company as of startDate, or a new empty
        /// CompanyCurrency when none matches, so the result is never null. SingleOrDefault throws
        /// if the query returns more than one row.
        /// </summary>
        public static CompanyCurrency SelectLC(this IRenveFenDbContext db, Int32 companyID, DateTime startDate)
        {
            using LoggingScope trace = new LoggingScope(Log.Logger, new { db, companyID, startDate },
                TraceLevel.Level1).Enter();
            
            //Check value of startDate
            DateTime sqlMinimum = new DateTime(1753, 1, 1);

            // SQL Server datetime cannot hold dates before 1753-01-01. Without this clamp,
            // DateTime.MinValue (for example from a null date passed to IsLocalCurrencyChange)
            // would overflow the parameter.
            if (startDate < sqlMinimum)
                startDate = sqlMinimum;

            var data = db.Database.SqlQuery<CompanyCurrency>(
                              COMPANYCURRENCY_SELECT_LC_BY_COMPANY_STARTDATE,
                              companyID,
                              startDate)
                         .SingleOrDefault() ?? new CompanyCurrency();

            trace.Leave(data);
            return data;
        }

        /// <summary>
        /// Same contract as SelectLC, but for the foreign currency row. It returns an empty
        /// CompanyCurrency when nothing matches and throws on more than one row.
        /// </summary>
        public static CompanyCurrency SelectFC(this IRenveFenDbContext db, Int32 companyID, DateTime startDate)
        {
            using LoggingScope trace = new LoggingScope(Log.Logger, new { db, companyID, startDate },
                TraceLevel.Level1).Enter(); 
            
            //Check value of startDate
            DateTime sqlMinimum = new DateTime(1753, 1, 1);

            // Keeps the parameter inside the SQL Server datetime range, as in SelectLC.
            if (startDate < sqlMinimum)
                startDate = sqlMinimum;

            var data = db.Database.SqlQuery<CompanyCurrency>(
                              COMPANYCURRENCY_SELECT_FC_BY_COMPANY_STARTDATE,
                              companyID,
                              startDate)
                         .SingleOrDefault() ?? new CompanyCurrency();

            trace.Leave(data);
            return data;
        }

#if OTHER_VERSION // other version of IsLocalCurrencyChange (its body is written for the other entity set); the copy built is the one in FetchHelper.CBCsAndCTLBalances.cs
        /// <summary>
        /// Returns (change flag, LC row, FC row). Only the row whose StartDate is strictly later is
        /// returned filled; the other stays an empty CompanyCurrency. With equal dates both come
        /// back empty and only the flag can be true. A null startDate becomes DateTime.MinValue,
        /// which SelectLC raises to 1753-01-01.
        /// </summary>
        public static async Task<Tuple<Boolean, CompanyCurrency, CompanyCurrency>> IsLocalCurrencyChange( this IRenveFenDbContext db,
                                                                                                           Int32 companyID,
                                                                                                           Int32 taxPeriodID,
                                                                                                           DateTime? startDate)
        {
            using LoggingScope trace = new LoggingScope(Log.Logger, new { db, companyID, taxPeriodID, startDate },
                TraceLevel.Level1).Enter();
            
            // Retrieve company's currencies for the specific Tax Period and StartDate.
            CompanyCurrency currLC = db.SelectLC(companyID,
                                                          startDate.GetValueOrDefault());
            // FC falls back to the LC row, so without tax journal items both sides are the same
            // row and the flag comes out false.
            CompanyCurrency currFC = currLC;

            // The FC row is read only when at least one tax journal item exists for the currency
            // of the LC row in this tax period. The count is awaited, but SelectLC and SelectFC
            // run synchronously.
            if (await db.CountTaxJournalItems(companyID,
                                              db.SelectCurrencyIDForEntity(currFC),
                                              taxPeriodID,
                                              startDate.GetValueOrDefault())
                > 0)
                currFC = db.SelectFC(companyID,
                                              startDate.GetValueOrDefault());
            
            //Determine if the start date is less than the date for the latest LC or FC change
            CompanyCurrency modifiedCurrLC = new CompanyCurrency();
            CompanyCurrency modifiedCurrFC = new CompanyCurrency();
            Boolean IsDateChangePresent = false;

            // StartDate is nullable; a null becomes DateTime.MinValue here, so a found row with a
            // date always counts as later than an empty one.
            if (DateTime.Compare(currLC.StartDate.GetValueOrDefault(),
                                 currFC.StartDate.GetValueOrDefault()) > 0)
                {
                modifiedCurrLC = currLC;

                // A change is flagged only when the later row's Sequence differs from the other
                // row's. Two rows with the same Sequence give false even if their dates differ.
                IsDateChangePresent = (modifiedCurrLC.Sequence != currFC.Sequence);
                }
            else if (DateTime.Compare(currLC.StartDate.GetValueOrDefault(),
                                     currFC.StartDate.GetValueOrDefault()) < 0)
                {
                modifiedCurrFC = currFC;

                IsDateChangePresent = (modifiedCurrFC.Sequence != currLC.Sequence);
                }
            else if (DateTime.Compare(currLC.StartDate.GetValueOrDefault(),
                                     currFC.StartDate.GetValueOrDefault()) == 0)
                {
                // The dates are equal, for example when FC is still the LC row or both lookups
                // found nothing. Only a Sequence difference sets the flag.
                IsDateChangePresent = (currLC.Sequence != currFC.Sequence);
                }

            // Callers get empty currency objects rather than null, so they must use the flag or
            // StartDate, not a null check, to see which side changed.
            Tuple<Boolean, CompanyCurrency, CompanyCurrency> result = new Tuple<Boolean, CompanyCurrency, CompanyCurrency>(IsDateChangePresent, modifiedCurrLC, modifiedCurrFC);
            
            trace.Leave(result);
            return result;
        }
#endif

        public static List<CompanyJournal> SelectCompanyJournalsByJournal(this IRenveFenDbContext db,
                                                                           Int32 taxJournalHeaderID)
        {
            using LoggingScope trace = new LoggingScope(Log.Logger, new { db, taxJournalHeaderID },
                TraceLevel.Level1).Enter();
            
            List<CompanyJournal> data = db.Database.SqlQuery<CompanyJournal>(COMPANYJOURNALS_SELECT_BY_JOURNALHEADER,
                                                                                  taxJournalHeaderID)
                                           .ToList();

            trace.Leave(data);
            return data;
        }

        public static List<CompanyJournal> SelectCompanyJournalsByJournalAndCalculationGroup(this IRenveFenDbContext db,
                                                                                               Int32 taxJournalHeaderID,
                                                                                               Int32 calculationGroupID)
        {
            using LoggingScope trace = new LoggingScope(Log.Logger, new { db, taxJournalHeaderID, calculationGroupID }, 
                TraceLevel.Level1).Enter();
            
            List<CompanyJournal> data = db.Database.SqlQuery<CompanyJournal>(COMPANYJOURNALS_SELECT_BY_JOURNALHEADER_CALCGROUP,
                                                                                  taxJournalHeaderID,
                                                                                  calculationGroupID)
                                           .ToList();

            trace.Leave(data);
            return data;
        }
        
        /// <summary>
        /// calculationItemID is nullable and passed as is to the SQL parameter.
        /// </summary>
        public static List<CompanyJournal> SelectCompanyJournalsByJournalAndCalculationItem(this IRenveFenDbContext db,
                                                                                            Int32 taxJournalHeaderID,
                                                                                            Int64? calculationItemID)
        {
            using LoggingScope trace = new LoggingScope(Log.Logger, new { db, taxJournalHeaderID, calculationItemID }, 
                TraceLevel.Level1).Enter();
            
            List<CompanyJournal> data = db.Database.SqlQuery<CompanyJournal>(COMPANYJOURNALS_SELECT_BY_JOURNALHEADER_CALCITEM,
                                                                                  taxJournalHeaderID,
                                                                                  calculationItemID)
                                           .ToList();

            trace.Leave(data);
            return data;
        }

        public static List<CompanyJournal> SelectCompanyJournalsByTaxReturn(this IRenveFenDbContext db,
                                                                             Int32 trYearID)
        {
            using LoggingScope trace = new LoggingScope(Log.Logger, new { db, trYearID }, 
                TraceLevel.Level1).Enter();
            
            List<CompanyJournal> data = db.Database.SqlQuery<CompanyJournal>(COMPANYJOURNALS_SELECT_BY_TRYEAR,
                                                                                  trYearID)
                                           .ToList();

            trace.Leave(data);
            return data;
        }

        /// <summary>
        /// Same nullable calculationItemID handling as the journal header variant, but filtered by
        /// the tax return year.
        /// </summary>
        public static List<CompanyJournal> SelectCompanyJournalsByTaxReturnAndCalculationItem(this IRenveFenDbContext db,
                                                                                               Int32 trYearID,
                                                                                               Int64? calculationItemID)
        {
            using LoggingScope trace = new LoggingScope(Log.Logger, new { db, trYearID, calculationItemID }, 
                TraceLevel.Level1).Enter();
            
            List<CompanyJournal> data = db.Database.SqlQuery<CompanyJournal>(COMPANYJOURNALS_SELECT_BY_TRYEAR_CALCITEM,
                                                                                  trYearID,
                                                                                  calculationItemID)
                                           .ToList();

            trace.Leave(data);
            return data;
        }

        #endregion # Public Methods #

    }
}
