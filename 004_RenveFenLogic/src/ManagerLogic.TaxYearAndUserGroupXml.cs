using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using CalculationState = RenveFen.Framework.Model.Entities.CalculationState;
using CalcType = RenveFen.Data.CalcType;
using Company = RenveFen.Framework.Model.Entities.Company;
using CompanyUserGroup = RenveFen.Framework.Model.Entities.CompanyUserGroup;
using ReferenceCode = RenveFen.Data.ReferenceCode;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using User = RenveFen.Framework.Model.Entities.User;
using UserGroup = RenveFen.Framework.Model.Entities.UserGroup;
using UserUserGroup = RenveFen.Framework.Model.Entities.UserUserGroup;
using XmlList = RenveFen.Utilities.XmlList;

namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {
        /// <summary>
        /// Builds the tax-rate manager data. Each company the user can access gets its latest tax
        /// period, followed by its tax years. Each tax year carries the state of its latest
        /// calculation. The root holds the calc type, then the "Tax Rate" reference code, then the
        /// company list.
        /// </summary>
        public static async Task<GridResult> CreateTaxYearXML(IRenveFenDbContext db, int currentUserID)
        {
            int decimals = await GlobalLogic.GetPercentageDecimalPlaces(db);
            List<Company> companyList = await db.SelectCompaniesAccessibleByUser(currentUserID);
            RenveFen.Framework.Model.Entities.ReferenceCode rc = await db.SelectReferenceCodeByTypeAndCode("System Defaults", "Tax Rate");
            // Calculation states, tax years and tax periods are loaded in full and filtered in
            // memory inside the loops.
            List<CalculationState> calculationStateList = db.SelectAllCalculationStates();
            List<TaxYear> taxYearList = db.SelectAllTaxYears().ToList();
            List<TaxPeriod> taxPeriodList = db.SelectAllTaxPeriods();

            XmlList resultSet = new XmlList("col");
            CalcType calcType = new CalcType();
            calcType.Value = "Tax_Rate_Manager";
            calcType.NumberFormat = await GlobalLogic.CreateNumberFormat(db);
            calcType.PercentageFormat = await GlobalLogic.CreatePercentageFormat(db);
            calcType.ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db);
            // This alias is what goes into the root list. Either name refers to the same instance.
            CalcType ctlocal = calcType;

            ReferenceCode referenceCode = InitHelper.CopyFrom(new ReferenceCode(), rc);

            foreach (Company company in companyList)
            {
                XmlList children = new XmlList("tyl");
                // Newest tax year first, ordered by EndDate descending.
                foreach (TaxYear taxYear in taxYearList.FilterByCompany(company.CompanyID).OrderByDescending(ty => ty.EndDate))
                {
                    // Makes one database call per tax year. A tax year with no calc header yet is
                    // listed without a current calculation.
                    CalcHeader calcHeader = await db.SelectCalcHeaderLastByTaxYear(taxYear.TaxYearID);
                    RenveFen.Data.TaxYear taxYearLocal = InitHelper.CopyFrom(new RenveFen.Data.TaxYear(), taxYear);
                    if (calcHeader != null)
                    {
                        // Looks the state up in the list loaded once above, so there is no query per
                        // row. The state must exist, because StateName is read directly.
                        CalculationState calculationState = calculationStateList.FilterItem(calcHeader.CalculationStateId);
                        CurrentCalculation currentCalculation = InitHelper.CopyFrom(new CurrentCalculation { StateName = calculationState.StateName }, calcHeader);
                        taxYearLocal.Children.Add(currentCalculation);
                    }
                    children.Add(taxYearLocal);
                }
                // The latest calc header for the company picks the tax period shown. A company
                // with no calc header makes calcHeaderLocal null, and then no tax period is shown.
                CalcHeader calcHeaderLocal = await db.SelectCalcHeaderLastByCompany(company.CompanyID);
                TaxPeriod taxPeriod = calcHeaderLocal == null ? null : taxPeriodList.FilterItem(calcHeaderLocal.TaxPeriodId);
                RenveFen.Data.TaxPeriod taxPeriodLocal = taxPeriod == null ? null : InitHelper.CopyFrom(new RenveFen.Data.TaxPeriod(), taxPeriod);

                RenveFen.Data.Company companyLocal = InitHelper.CopyFrom(new RenveFen.Data.Company(), company);
                // Companies with no acquisition date get Company.MIN_DATE, so the acquisition and
                // disposal dates are never null in the output.
                if (!companyLocal.AcquisitionDate.HasValue)
                {
                    companyLocal.AcquisitionDate = RenveFen.Data.Company.MIN_DATE;
                }
                if (!companyLocal.DisposalDate.HasValue)
                {
                    // Companies with no disposal date get DateTime.MaxValue, so a date-range check
                    // against them always passes on the upper side.
                    companyLocal.DisposalDate = DateTime.MaxValue;
                }
                if (taxPeriodLocal != null)
                {
                    companyLocal.Children.Add(taxPeriodLocal);
                }
                companyLocal.Children.Add(children);
                resultSet.Add(companyLocal);
            }

            // The grid layout parts start empty and are not marked for saving on this screen.
            Grid grid = new Grid { PrintData = new PrintData(), Styles = new RenveFenStyleList(), Columns = new ColumnList(), Rows = new RowList() };
            XmlList rootList = new XmlList("d");

            rootList.Add(ctlocal);
            rootList.Add(referenceCode);
            rootList.Add(resultSet);

            GridResult gridResult = new GridResult(rootList, grid);

            return gridResult;
        }

        /// <summary>
        /// Lists every user group with its companies, ordered by company name, and its members,
        /// ordered by surname. Each company and user carries its link record as a child.
        /// </summary>
        public static async Task<GridResult> CreateUserGroupXML(IRenveFenDbContext db)
        {
            List<UserGroup> userGroupList = db.SelectAllUserGroups();
            List<Company> companyList = await db.SelectAllCompanies();
            List<CompanyUserGroup> companyUserGroupList = db.SelectAllCompanyUserGroups();
            List<UserUserGroup> userUserGroupList = db.SelectAllUserUserGroups();
            List<User> userList = await db.SelectAllUsers();

            XmlList ugl = new XmlList("ugl");

            foreach (UserGroup userGroup in userGroupList)
            {
                XmlList coll = new XmlList("col");
                // The sort key looks up each company. A link whose company is missing from
                // companyList would fail here.
                foreach (CompanyUserGroup companyUserGroup in companyUserGroupList.FilterByUserGroup(userGroup.UserGroupID).OrderBy(cug => companyList.FilterItem(cug.CompanyID).CompanyName).ToList())
                {
                    Company company = companyList.FilterItem(companyUserGroup.CompanyID);
                    RenveFen.Data.Company companyLocal = InitHelper.CopyFrom(new RenveFen.Data.Company(), company);
                    RenveFen.Data.CompanyUserGroup companyUserGroupLocal = InitHelper.CopyFrom(new RenveFen.Data.CompanyUserGroup(), companyUserGroup);
                    companyLocal.Children.Add(companyUserGroupLocal);
                    coll.Add(companyLocal);
                }

                XmlList ul = new XmlList("ul");
                // Members are ordered by Surname only, so users with the same surname keep no
                // defined order between them.
                foreach (UserUserGroup userUserGroup in userUserGroupList.FilterByUserGroup(userGroup.UserGroupID).OrderBy(uug => userList.FilterItem(uug.UserID).LastName).ToList())
                {
                    User user = userList.FilterItem(userUserGroup.UserID);
                    RenveFen.Data.User userLocal = InitHelper.CopyFrom(new RenveFen.Data.User(), user);
                    RenveFen.Data.UserUserGroup userUserGroupLocal = InitHelper.CopyFrom(new RenveFen.Data.UserUserGroup(), userUserGroup);
                    userLocal.Children.Add(userUserGroupLocal);
                    ul.Add(userLocal);
                }

                RenveFen.Data.UserGroup userGroupLocal = InitHelper.CopyFrom(new RenveFen.Data.UserGroup(), userGroup);
                userGroupLocal.Children.Add(coll);
                userGroupLocal.Children.Add(ul);
                ugl.Add(userGroupLocal);
            }

            Grid grid = new Grid { PrintData = new PrintData(), Styles = new RenveFenStyleList(), Columns = new ColumnList(), Rows = new RowList() };
            XmlList rootList = new XmlList("d");

            rootList.Add(ugl);
            GridResult gridResult = new GridResult(rootList, grid);

            return gridResult;
        }

#if NOT_YET_COMPILING // another version: SchemaData.CustomEditor, User.IsMember/Name/Forename/Surname, db.SelectUserById and Save flags on ColumnList/RowList/PrintData/RenveFenStyleList exist nowhere in 002/005; nothing calls it
        /// <summary>
        /// Builds the user group manager setup. It has no row data, only the calc type and schema
        /// data holding the user picker options.
        /// </summary>
        public static async Task<GridResult> CreateUserGroupManagerXML(IRenveFenDbContext db, int requestingUserID)
        {
            // ConfigureAwait(false) means the rest of this method may continue on a thread-pool
            // thread.
            List<User> userList = await db.SelectAllUsers().ConfigureAwait(false);
            // Accounts listed here are left out of the picker. The comparison ignores case, so
            // "renvefen-unittest" is also excluded.
            List<string> serviceAccountList = new List<string> { "RENVEFEN-UNITTEST" };

            Dictionary<int, string[]> CustomEditor = new Dictionary<int, string[]>();
            // Key 512 holds the picker entries. The placeholder always comes first, then each user
            // as "Forename Surname (UserName)", for example "Ann Lee (alee)".
            CustomEditor.Add(512, new[] { "-- Select One --" }.Concat(userList.Where(u => !serviceAccountList.Any(sa => string.Compare(sa, u.UserName, StringComparison.InvariantCultureIgnoreCase) == 0)).Select(u => string.Format("{0} {1} ({2})", u.Forename, u.Surname, u.UserName))).ToArray());

            CalcType calcType = new CalcType();
            calcType.Value = "User_Group_Manager";
            calcType.NumberFormat = await GlobalLogic.CreateNumberFormat(db);
            calcType.PercentageFormat = await GlobalLogic.CreatePercentageFormat(db);
            calcType.ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db);

            SchemaData schemaData = new SchemaData();
            schemaData.CustomEditor = CustomEditor;

            ColumnList columnList = new ColumnList();
            RowList rowList = new RowList();
            PrintData printData = new PrintData();
            RenveFenStyleList styles = new RenveFenStyleList();
            User user = await db.SelectUserById(requestingUserID);

            // Only these users get the grid layout parts flagged for saving. For everyone else the
            // Save flags keep their defaults. The name check ignores case because it upper-cases
            // the name first.
            if (user.IsMember || (user.Name.ToUpper() == "ADMIN@COMPANY.EXAMPLE"))
            {
                columnList.Save = true;
                rowList.Save = true;
                printData.Save = true;
                styles.Save = true;
            }

            Grid grid = new Grid { PrintData = printData, Styles = styles, Columns = columnList, Rows = rowList };
            XmlList rootList = new XmlList("d");

            rootList.Add(calcType);
            rootList.Add(schemaData);

            GridResult gridResult = new GridResult(rootList, grid);

            return gridResult;
        }
#endif
    }
}
