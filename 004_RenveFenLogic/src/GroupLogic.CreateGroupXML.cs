using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Web;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using System.Threading.Tasks;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Logic
{
    public static partial class GroupLogic
    {
        // Creates list of groups for grid
        public async static Task<GridResult> CreateGroupXML(IRenveFenDbContext db)
        {
            // Both methods trace entry and leave through the same pair. On failure the exception
            // is logged on leave and rethrown with throw; so the stack trace is kept.
            var logger = LogManagerAdapter.GetLogger(typeof(GroupLogic));

            logger.TraceEnter(new Tuple<string, string>("traceLevel", "2"));

            try
            {
                // Rows follow GroupName order. Every group gets a row, even one with no companies.
                List<RenveFen.Framework.Model.Entities.Group> groups = await db.Group.Include(g => g.Company).OrderBy(g => g.GroupName).ToListAsync();

                // Create Calc Type
                CalcType ct = new CalcType();
                ct.Value = "Group_Manager";
                ct.NumberFormat = await GlobalLogic.CreateNumberFormat(db);
                ct.PercentageFormat = await GlobalLogic.CreatePercentageFormat(db);
                ct.ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db);

                // Create Column List
                ColumnList cl = new ColumnList();

                // Column and row indexes start at 0 and increase by one. ColumnIndex("Name") below
                // resolves the index registered here.
                int i = 0;
                cl.AddColumn<string>(i++, "Name", 100, Column.ColumnTypes.Text, 100, 100, "Name", null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
                
                RowList rl = new RowList();

                int r = 0;
                
                foreach (var item in groups)
                {
                    // Create Cell List
                    CellList cells = new CellList();
                    cells.AddCell(cl.ColumnIndex("Name"), item.GroupName);
                    // Create Data Row
                    RenveFen.Data.Group d = InitHelper.CopyFrom(new RenveFen.Data.Group(), item);
                    // Each row allows add and delete. The copied group travels in the row's xml
                    // under the "d" tag, so the grid can round-trip it.
                    AddDelete ad = new AddDelete { Add = true, Delete = true };
                    XmlList x = new XmlList("d");
                    x.Add(d);
                    x.Add(ad);

                    rl.AddRow(r++, null, true, null, true, null, null, null, null, null, cells, null, x);
                }

                // Sort columns and rows
                cl.Sort();
                rl.Sort();

                PrintData pd = new PrintData();
                RenveFenStyleList sl = await GlobalLogic.GetGlobalStyleList(db);

                // The calc type, holding the number, percentage and exchange-rate formats, is the
                // only item in the grid-level xml.
                XmlList xmlL = new XmlList("d");
                xmlL.Add(ct);

                RenveFen.Data.Grid.Grid grid = new RenveFen.Data.Grid.Grid { PrintData = pd, Styles = sl, Columns = cl, Rows = rl };

                var result = new GridResult(xmlL, grid);
                logger.TraceLeave(new Tuple<string, string>("traceLevel", "2"));
                return result;
            }
            catch (Exception ex)
            {
                logger.TraceLeave(new Tuple<string, string>("traceLevel", "2"), ex, name: ex.Message, value: ex);
                throw;
            }
            
        }

#if NOT_YET_COMPILING // another program version: CompanyGroup.IsTargetEntity, CompanyIncomeCategory.Default/CRC/IncomeCategoryName/Code/Description, Data.CompanyIncomeCategory.CompanyIncomeCategoryID/Name/Code/Category/Description/Default/CRC, GetCompanyIncomeCategoriesForEntity, CTCLogic.SetIncomeCategories(db, id, list, lockInfo) exist nowhere
        /// <summary>
        /// Merges the default income categories of every non-target company in the group into the
        /// target company, then adds only the newly created category ids to the target's latest
        /// calc header. Each category is added through ManagerLogic with the caller's lockInfo.
        /// </summary>
        public async static Task CreateIncomeCategoriesForDesignatedEntity(IRenveFenDbContext db, int groupId, int targetEntityId, LockInfo lockInfo)
        {
            var logger = LogManagerAdapter.GetLogger(typeof(GroupLogic));

            logger.TraceEnter(new Tuple<string, string>("traceLevel", "1"));

            try
            {
                // SingleOrDefault yields null for an unknown groupId, so the next statement throws
                // and the exception is logged and rethrown. More than one match also throws.
                var @group = db.Group.Include(x => x.CompanyGroup.Select(y => y.Company.CompanyIncomeCategory)).SingleOrDefault(x => x.GroupID == groupId);
                // 1. Get Target Entity
                var targetEntity = group.CompanyGroup.Single(x => x.IsTargetEntity).Company;

                // 2. Get list of targetEntity Income Categories before merge.
                var preMergeCompanyIncomeCatgoryIds = (from x in targetEntity.CompanyIncomeCategory select x.CompanyIncomeCategoryID).ToList();

                // 3. Get all CompanyIncomeCategory for Entities whihc are not a Target Entity.
                // All Tasks are started for parallism, but will await all of them at the end.
                var getAllTasks = from x in @group.CompanyGroup
                                  where x.IsTargetEntity == false
                                  select GetCompanyIncomeCategoriesForEntity(db, x.CompanyID);

                // Await all tasks to complete.
                var returnedCompanyIncomeCategories = await Task.WhenAll(getAllTasks);

                // Create list of default Income Categories for all Entities other than the Target Entity.
                var mergeCompanyIncomeCategories = from x in returnedCompanyIncomeCategories.SelectMany(x => x).ToList()
                    where x.Default
                    select x;

                // Category numbering restarts at 1 for each merge. With three merged defaults the
                // new rows get 1, 2 and 3, whatever numbers the target already uses.
                var i = 0;

                // 5. Create Income Categories at Target Entity
                var ccis = (from x in mergeCompanyIncomeCategories
                    select new RenveFen.Data.CompanyIncomeCategory()
                    {
                        CompanyID = targetEntity.CompanyID,
                        CompanyIncomeCategoryID = 0,
                        IncomeCategoryID = null,
                        CompanyIncomeCategoryName = x.IncomeCategoryName,
                        CompanyIncomeCategoryCode = x.IncomeCategoryCode,
                        Category = ++i,
                        CompanyIncomeCategoryDescription = x.IncomeCategoryDescription,
                        Default = x.Default,
                        CRC = x.CRC
                    }).ToList();

                // Added one at a time and in order, because every add shares the same db context.
                foreach (var cci in ccis)
                {
                    await ManagerLogic.AddCompanyIncomeCategory(db, cci, lockInfo);
                }

                // 6. Update all Entities which are not the Target Entity to use the Target Entity Income Categories.
                //    This has to be performed after the calculations are created at the target entity as FKs exist. 

                // a. Create list of targetEntity Income Categories post merge.
                var refreshedTargetEntity = db.CompanyIncomeCategory.Where(x => x.CompanyID == targetEntityId);

                // The target is found by groupId and IsTargetEntity, but this query filters on
                // targetEntityId. The two must name the same company, or the diff below picks up
                // another company's categories.
                var postMergeCompanyIncomeCategoryIds = (from x in refreshedTargetEntity
                                                         select x.CompanyIncomeCategoryID).ToList();
                // b. Use a Diff to remove Target Entities Income Category Ids from full list.
                //    The remaining list is the Ids for adjusting on calcs as follows ...
                postMergeCompanyIncomeCategoryIds = postMergeCompanyIncomeCategoryIds.Except(preMergeCompanyIncomeCatgoryIds).ToList();
                
                // The header is read only after the new categories exist, so it is the target's
                // last header at that point. If SelectCalcHeaderLastByCompany finds none, the Id
                // access depends on what it returns.
                var preMergeTargetEntityCalcHeader = await DatabaseSelector.SelectCalcHeaderLastByCompany(db, targetEntityId);

                // c. Update all Calcs at the Target Entity with the New Post Merge Income Categories
                await CTCLogic.SetIncomeCategories(db, preMergeTargetEntityCalcHeader.Id, postMergeCompanyIncomeCategoryIds, lockInfo);

                logger.TraceLeave(new Tuple<string, string>("traceLevel", "1"));
            }
            catch (Exception ex)
            {
                logger.TraceLeave(new Tuple<string, string>("traceLevel", "1"), ex, name: ex.Message, value: ex);
                throw;
            }
            
        }
#endif
    }
}
