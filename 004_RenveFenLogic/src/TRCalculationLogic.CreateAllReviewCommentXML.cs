/*
 * Builds a grid result that holds every review comment of one TR year, grouped by calculation
 * type, together with lock, calculation state, year, company and number format data. All lookups
 * are loaded first. Each calculation type is then walked, and each of its comments is wrapped in a
 * copy of the group or item it belongs to. A type is added to the output only when it has
 * comments, and the grid part is returned with new, unfilled settings.
 */
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    #region Public Methods

    /// <summary>
    /// Logic component for TR Calculations.
    /// </summary>
    public static partial class TRCalculationLogic
    {
        /// <summary>
        /// Creates XML of TR Review Comments for all periods in a company
        /// </summary>
        /// <param name="db">RenveFenDBContext</param>
        /// <param name="trYearID">TR Year ID</param>
        /// <param name="lockInfo">Lock info</param>
        /// <returns>XML of output</returns>
        public static async Task<GridResult> CreateAllReviewCommentXML(IRenveFenDbContext db, int trYearID, LockInfo lockInfo)
        {
            var calcTypes = DatabaseSelector.SelectAllCalculationTypes(db);
            var year = DatabaseSelector.SelectTRYear(db, trYearID);
            var company = await DatabaseSelector.SelectCompany(db, year.CompanyID);
            var states = DatabaseSelector.SelectAllCalculationStates(db);
            // The year's CalculationStateID selects the state whose name is later placed in
            // CurrentCalculation.
            var state = EnumerableFilter.FilterItem(states, year.CalculationStateID);
            var comments = DatabaseSelector.SelectTRReviewComments(db, trYearID);
            var groups = FetchHelper.SelectAllCalculationGroupsByCompany(db, year.CompanyID);
            var items = FetchHelper.SelectCalculationItemsByCompany(db, year.CompanyID);
            var lk = await RenveFen.Logic.Global.LockLogic.FetchLock(db, lockInfo);
            // Ownership is decided only by comparing the lock creator with the requesting user in
            // lockInfo.
            var isLockedByMe = lk.CreatedByUserID == lockInfo.UserID;
            // The user loaded is the lock's creator, not the caller, so UserName below names
            // whoever holds the lock.
            var user = await DatabaseSelector.SelectUser(db, lk.CreatedByUserID);

            var root = new CalcType
            {
                Value = "All_TR_Review_Comments",
                NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
                ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
            };

            // When the caller holds the lock, LockInfo stays empty; otherwise it carries the text
            // from GetLockInfo for the existing lock.
            var lockNode = new Lock
            {
                UserName = user.FirstName + " " + user.LastName,
                LockInfo = isLockedByMe ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, lk),
                LockExpiry = LockLogic.GetLockExpiry(lk)
            };

            // The node with the name, info and expiry set above is filled with values copied from
            // the fetched lock.
            var lockData = InitHelper.CopyFrom(lockNode, lk);

            var calc = new CurrentCalculation { StateName = state.StateName };
            var yearData = InitHelper.CopyFrom(new TRYear(), year);
            var companyData = InitHelper.CopyFrom(new Company(), company);

            // create lists for each sales type
            var salesTypes = new XmlList("ctl");
            foreach (var calcType in calcTypes)
            {
                var result = new CalcType
                {
                    Value = calcType.Code,
                    Description = calcType.Description
                };

                var salesTypeComments = EnumerableFilter.FilterByCalculationType(comments, calcType.CalculationTypeID);
                // A calculation type with no comments is skipped, so it never appears in the "ctl"
                // list.
                if (salesTypeComments.Count() > 0)
                {
                    foreach (var comment in salesTypeComments)
                    {
                        var commentData = InitHelper.CopyFrom(new ReviewComment(), comment);
                        
                        // A comment without an item is attached at group level. Each comment gets
                        // its own new copy of its group or item. For example, two comments on one
                        // group give two sibling group nodes with one comment each.
                        if (comment.CalculationItemID == null) 
                        {
                            var item = EnumerableFilter.FilterItem(groups, comment.CalculationGroupID);
                            var data = InitHelper.CopyFrom(new CalculationGroup(), item);
                            data.Children.Add(commentData);
                            result.Children.Add(data);
                        }
                        else
                        {
                            // Reading Value is reached only when the null check above failed, so
                            // the ID is present here.
                            var item = EnumerableFilter.FilterItem(items, comment.CalculationItemID.Value);
                            var data = InitHelper.CopyFrom(new CalculationItem(), item);
                            data.Children.Add(commentData);
                            result.Children.Add(data);
                        }
                    }

                    salesTypes.Add(result);
                }
            }

            // create the grid settings
            var cols = new ColumnList();
            // Columns, rows, print data and styles are left as newly created objects, so the grid
            // defines no layout of its own.
            var rows = new RowList();
            var printData = new PrintData();
            var styles = new RenveFenStyleList();

            // create the output
            XmlList dataList = new XmlList("d")
                    {
                        root,
                        lockData,
                        calc,
                        yearData,
                        companyData,
                        salesTypes
                    };
            var grid = new Grid { PrintData = printData, Styles = styles, Columns = cols, Rows = rows };
            // The data list keeps the order root, lock, calculation, year, company, then the per
            // type comment lists.
            var gridResult = new GridResult(dataList, grid);

            return gridResult;
        }

        #endregion Public Methods
    }
}
