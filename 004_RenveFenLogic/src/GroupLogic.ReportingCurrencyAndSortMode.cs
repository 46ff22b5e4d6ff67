using System;
using System.Linq;
using System.Threading.Tasks;
using System.Data;
using RenveFen.Framework.Model;
using RenveFen.Data;
using RenveFen.Framework.Model.Entities;
using System.Xml.Linq;
using RenveFen.Data.Grid;
using System.Data.Entity;
using RenveFen.Logic.Global;
using DevExpress.Office.Utils;
using RenveFen.Logic.Extensions;
using RenveFen.Utilities;
using System.Linq.Expressions;
using ERHeader = RenveFen.Framework.Model.Entities.ERHeader;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using Currency = RenveFen.Framework.Model.Entities.Currency;
using Group = RenveFen.Framework.Model.Entities.Group;

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        #region Structs
        /// <summary>
        /// Because this is a struct, FirstOrDefault returns a zeroed value instead of null when
        /// nothing matches, so all three IDs read as 0.
        /// </summary>
#if NOT_YET_COMPILING // its name clashes with the built nested class GroupLogic.CompanyGroupCTLData (GroupLogic.CombinedTableHelpers.cs/GroupLogic.CompanyGroupDataTypes.cs); only Dashboard (below, wrapped) uses it
        private struct CompanyGroupCTLData
        {
            public int CompanyGroupCTLID;
            public int CompanyGroupID;
            public int CompanyID;
        }
#endif
        #endregion

        #region Save Functions
        public async static Task ChangeReportingCurrency(IRenveFenDbContext db, int groupID, int currencyID, LockInfo lockInfo)
        {
            // The lock is taken before the try, so the finally block only releases a lock this
            // call actually obtained.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                Group group = db.TrackGroup(groupID);
                // The currency is assigned inside the delegate passed to LogChange, together with
                // the transaction and user IDs, so the change and its log entry are made in one
                // step.
                LogLogic.LogChange(db.TransactionID, group.GroupID, lockInfo.UserID, group, g =>
                {
                    g.ReportingCurrencyID = currencyID;
                });
                // Nothing is written until this save; a failure here leaves the group unchanged,
                // and the lock is still released.
                await db.SaveChangesAsync();
            }
            finally
            {
                // A once-off lock is released whether the save succeeds or throws, so a failed
                // change never leaves the screen locked.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }

        public async static Task ChangeSortMode(IRenveFenDbContext db, int groupID, GroupSortMode sortMode, LockInfo lockInfo)
        {
            // The lock is taken before the try, so the finally block only releases a lock this
            // call obtained.
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                Group group = db.TrackGroup(groupID);
                LogLogic.LogChange(db.TransactionID, group.GroupID, lockInfo.UserID, group, g =>
                {
                    g.SortMode = (byte)sortMode;
                });
                await db.SaveChangesAsync();
            }
            finally
            {
                // A once-off lock is released even when the save fails.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
        #endregion

        #region Group Dashboard
#if NOT_YET_COMPILING // another version: builds on the private struct CompanyGroupCTLData of this file, whose name clashes with the built nested class GroupLogic.CompanyGroupCTLData (GroupLogic.CombinedTableHelpers.cs/GroupLogic.CompanyGroupDataTypes.cs); nothing in the client calls Group/Dashboard
        public async static Task<GridResult> Dashboard(IRenveFenDbContext db, int groupID, LockInfo lockInfo, DateTime startDate, DateTime endDate)
        {
            //Fetch a XML report from the database
            TaxYear selectedTaxYear = null;
            Currency selectedCurrency = null;
            TaxYear financialYear = null;
            Currency functinalCurrency = null;
            ERHeader header = null;

            //Get the selected-companies
            var selectedGroups = await GetListOfCompaniesForGroup(db, groupID, false);

            //Get all companies - reference from the selected-companies
            var allGroups = await GetListOfCompaniesForGroup(db, groupID, true);

            // Get a list of GroupCTL that was and are not marked deleted
            var deletedGroups = GetListOfDeletedCompaniesForMainGroup(db, groupID);

            // Get the Reporting Currency
            var group = (from t in db.GetQuery<Group>() where t.GroupID == groupID select t).FirstOrDefault();

            if (group != null)
                selectedCurrency = (from c in db.GetQuery<Currency>() where c.CurrencyID == @group.ReportingCurrencyID select c).FirstOrDefault();

            //Check if there's a financial Year
            bool financialYearExist = ColumnExist(typeof(Group), "FinancialYear");

            if (financialYearExist)
                financialYear = await db.GetQueryAsync<TaxYear>().Where(t => t.TaxYearID == group.FinancialYearID).FirstOrDefaultAsync();

            // This also throws when the FinancialYear column is absent, because financialYear then
            // stays null.
            if (financialYear == null)
                throw new Exception("Please review the Group details. No Group financial year assigned");

            //Check if there's a function currency
            bool functionalCurrencyExist = ColumnExist(typeof(Group), "FunctionalCurrency");
            int? functionalCurrencyID = group?.ReportingCurrencyID;

            //Check if there's a reporting period
            bool reportingPeriodExist = ColumnExist(typeof(Group), "BaseReportingPeriod");

            if (reportingPeriodExist)
                selectedTaxYear = await db.GetQueryAsync<TaxYear>().Where(t => t.TaxYearID == group.BaseReportingPeriodID).FirstOrDefaultAsync();

            if (functionalCurrencyExist)
                functinalCurrency = await db.GetQueryAsync<Currency>().Where(t => t.CurrencyID == functionalCurrencyID).FirstOrDefaultAsync();

            if (functinalCurrency == null)
                throw new Exception("Please review the Group details. No Group functional period assigned");

            // Like the checks above, this throws whenever the column is missing or no tax year
            // matches.
            if (selectedTaxYear == null) throw new Exception("Please review the Group details. No Group report reporting period assigned");

            DateTime dashboardStart;
            DateTime dashboardEnd;

            if (DateTime.Compare(startDate, endDate) <= 0)
            {
                dashboardStart = startDate;
                dashboardEnd = endDate;
            }
            else
            {
                // These are rebuilt from year, month and day only, so any time of day on the tax
                // year dates is dropped.
                dashboardStart = new DateTime(selectedTaxYear.StartDate.Year, selectedTaxYear.StartDate.Month, selectedTaxYear.StartDate.Day);
                dashboardEnd = new DateTime(selectedTaxYear.EndDate.Year, selectedTaxYear.EndDate.Month, selectedTaxYear.EndDate.Day);
            }

            // Only show the Headers for the Group applicable to the selected date range
            var tpq = db.GetQuery<TaxPeriod>().Where(t => t.StartDate >= dashboardStart && t.EndDate <= dashboardEnd).ToList();

            // Get all the Companies
            XmlList xmlList = new XmlList();

            // Each row must add its values in this same order: Description, NCI%, CompanyID,
            // Activate, GroupCTLID, then one value per tax period in tpq order. Otherwise values
            // land under the wrong headers.
            xmlList.AddColumns("Description", "NCI%", "CompanyID", "Activate", "GroupCTLID");

            foreach (var taxperiod in tpq)
                xmlList.AddColumn(taxperiod.TaxPeriodID + "|" + taxperiod.Description);

            foreach (var company in selectedGroups)
            {
                // When no match exists, info has CompanyID and CompanyGroupCTLID both 0.
                // Dereferencing it never throws.
                CompanyGroupCTLData info = (from t in allGroups where t.CompanyID == company.CompanyID select t).FirstOrDefault();

                // get the header and its elements lines
                var headerQuery = db.GetQuery<ERHeader>();
                headerQuery = headerQuery.Where(r => r.CompanyID == company.CompanyID
                    && r.ProductID == Product.TaxCalculator.ProductID
                    && (r.ERARTypeID == (int)ERARType.DeferredTaxUpdatedCertified
                        || r.ERARTypeID == (int)ERARType.DeferredTaxAssessed
                        || r.ERARTypeID == (int)ERARType.DeferredTaxCertified
                        || r.ERARTypeID == (int)ERARType.DeferredTaxFiled
                        || r.ERARTypeID == (int)ERARType.DeferredTaxFinal
                        || r.ERARTypeID == (int)ERARType.DeferredTaxTransition
                        || r.ERARTypeID == (int)ERARType.DeferredTaxUpdated
                        || r.ERARTypeID == (int)ERARType.IFRSForeignTax
                        || r.ERARTypeID == (int)ERARType.IFRSFull
                        || r.ERARTypeID == (int)ERARType.IFRSPartial));

                if (functinalCurrency != null)
                    headerQuery = headerQuery.Where(h => h.CurrencyID == functinalCurrency.CurrencyID);

                headerQuery = headerQuery.Where(h => h.TaxYearID == financialYear.TaxYearID);

                // The header may be null. Each tax period below still adds one value, so every row
                // keeps as many cells as there are columns.
                header = await headerQuery.FirstOrDefaultAsync();

                //Check for exchange rates (is mainly for new companies where the Exchange rate was not loaded for all groups.
                if (header != null)
                    await ReportingLogic.AutoLoadExchangeRatesFromTaxYear(db, header.TaxYearID);

                xmlList.StartNewRow();
                xmlList.AddColumnValue(company.Description.ToString());

                // NCI% is "100" only for the company whose ID equals the group's
                // ActiveParentGroupID. Every other company gets "0".
                if (info.CompanyID == group.ActiveParentGroupID)
                    xmlList.AddColumnValue("100");
                else
                    xmlList.AddColumnValue("0");

                xmlList.AddColumnValue(company.CompanyID.ToString());
                // Activate is "True" unless this company's GroupCTL ID appears in the deleted
                // list.
                xmlList.AddColumnValue((!deletedGroups.Any(a => a == info.CompanyGroupCTLID)).ToString());
                xmlList.AddColumnValue(info.CompanyGroupCTLID.ToString());

                foreach (var taxperiod in tpq)
                {
                    CalcType calc = CalcType.Null;
                    CalcType calc2 = CalcType.Null;
                    CalcType calc3 = CalcType.Null;
                    CalcType calc4 = CalcType.Null;

                    string r = await ReportingLogic.GetTheCurrentValueOfTheDeferredTaxAccount(db, header, taxperiod, AccountType.CurrentCharge, calc, calc2, true);

                    // Convert.ToDecimal returns 0 for a null string and throws on non-numeric
                    // text. A zero result switches to the other lookup.
                    if (Convert.ToDecimal(r) != 0)
                    {
                        //get the closing balance
                        r = await ReportingLogic.GetTheCurrentValueOfTheDeferredTaxAccount(db, header, taxperiod, AccountType.CurrentCharge, calc, calc2, false);
                        xmlList.AddColumnValue(r);
                    }
                    else
                    {
                        r = await ReportingLogic.getDeferredTaxAccoutColum(db, header, taxperiod, AccountType.CurrentCharge, calc, calc2, false, true);
                        // get the closing balance 
                        r = await ReportingLogic.getDeferredTaxAccoutColum(db, header, taxperiod, AccountType.CurrentCharge, calc, calc2, false, false);
                        xmlList.AddColumnValue(r);
                    }
                }
            }

            var xml = await xmlList.ToStringAsync(FormatType.Xml, null, false, null);
            var doc = XDocument.Parse(xml);
            var rows = doc.Root.Elements("row");

            xml = doc.Root.ToString();

            //Get sort mode
            GroupSortMode sortMode = (GroupSortMode)(await db.GetQueryAsync<Group>().Where(t => t.GroupID == groupID).FirstOrDefaultAsync()).SortMode;
            string sortCol;
            bool sortAsc;

            string sortSameGroup = "";
            // This is a bit test, so GroupFirst can be combined with other sort flags.
            if ((sortMode & GroupSortMode.GroupFirst) == GroupSortMode.GroupFirst)
                sortSameGroup = "SortSameGroup ASC, SortSameGroupMainCo DESC,";

            GroupLogic.SortModeInfo(db, sortMode, out sortCol, out sortAsc);

            //Apply grid definition
            var gridDef = GridDefinition.GroupDashboard;
            // The sort string joins the optional group prefix, the chosen column and the
            // direction. For example, with GroupFirst set, column "Description" and sortAsc false,
            // it gives "SortSameGroup ASC, SortSameGroupMainCo DESC, Description DESC".
            return await gridDef.FactoryFromFGXmlData(db, xml, false, null, null, null, 0, true, 800, "{0:#,##0.00;-#,###;_}", lockInfo, $"{sortSameGroup} {sortCol} {(sortAsc ? "ASC" : "DESC")}");
        }
#endif
        #endregion

        #region Meco Investment
#if NOT_YET_COMPILING // another program: db.GetQuery, ERHeader.CompanyID/ProductID/ERARTypeID/CurrencyID/TaxYearID and Product exist nowhere; nothing calls it
        private async static Task<ERHeader> GetERHeader(IRenveFenDbContext db, int companyId, TaxYear selectedTaxYear, Currency selectedCurrency)
        {
            //// get the header and its elements lines
            IQueryable<ERHeader> headerQuery = db.GetQuery<ERHeader>();

            // Ordering by ERARTypeID descending makes FirstOrDefaultAsync pick the matching header
            // with the highest type ID.
            headerQuery = headerQuery.Where(r => r.CompanyID == companyId
                && r.ProductID == Product.TaxCalculator.ProductID
                && r.ERARTypeID > 0).OrderByDescending(o => o.ERARTypeID);

            // With no currency given, headers in any currency qualify.
            if (selectedCurrency != null)
                headerQuery = headerQuery.Where(h => h.CurrencyID == selectedCurrency.CurrencyID);

            headerQuery = headerQuery.Where(h => h.TaxYearID == selectedTaxYear.TaxYearID);

            var header = await headerQuery.FirstOrDefaultAsync();
            return header;
        }
#endif
        #endregion
    }
}
