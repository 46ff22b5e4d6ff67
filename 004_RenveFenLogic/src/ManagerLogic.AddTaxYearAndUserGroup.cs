/*
 * Adds a tax year for a company, adds a user group, and builds two currency grids. Each public
 * method except CreateRenveFenStyles traces entry with its arguments and traces exit with either
 * the result or the exception, which it then rethrows. AddTaxYear takes a lock first and only
 * creates a new year when the company has no years yet, or when its latest tax period ends on the
 * same date as its latest tax year. AddTaxYear and AddUserGroup each save their own changes. The
 * two grid builders create the same Code and Name columns, and each row carries a copy of its
 * currency plus add and delete flags.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model;
using RenveFen.Logic.Global;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;
using ERHeader = RenveFen.Framework.Model.Entities.ERHeader;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;


namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {

        /// <summary>
        /// Shared by every method of the partial class; being a static field, it is created once
        /// when the type is first used.
        /// </summary>
        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(ManagerLogic));

        /// <summary>
        /// Returns feedback whose NewTaxYearID is set only when a year was created; otherwise the
        /// ID is null and the message explains why. For example, if the latest year ends on day X
        /// and the latest period also ends on X, a new year is created; if the latest period ends
        /// earlier, none is.
        /// </summary>
        public static async Task<TaxYearFeedback> AddTaxYear(IRenveFenDbContext db, int companyID,RenveFen.Data.TaxYear ty,LockInfo lockInfo)
        {
            string methodName = "AddTaxYear(IRenveFenDbContext, Int32, TaxYear, LockInfo)";
            long startTimestamp = Stopwatch.GetTimestamp();

            _logger.TraceEnter(methodName,
                new[] { new Tuple<string, string>("traceLevel", "1") },
                new[] { "db", "companyID", "ty", "lockInfo" },
                new object[] { db, companyID, ty, lockInfo });

        // ret is filled inside the try and copied to returnValue only on the success path, so the
        // exit trace logs the final feedback.
        TaxYearFeedback returnValue = null;
        TaxYearFeedback ret = null;
            try
            {
                // The lock is taken outside the inner try, so if this call throws, the finally
                // block does not run and no lock removal is attempted; the outer catch still
                // traces and rethrows.
                await AccessLogic.GetLockOrFail(db, lockInfo);

                try
                {
                    // The precision is fetched before any insert so that MapToEntity can apply it
                    // to percentage values in ty.
                    int percentageDecimalPlaces = await RenveFen.Logic.Calculations.Global.GlobalLogic.GetPercentageDecimalPlaces(db);

                    // All of the company's tax years are loaded into memory; both the count test
                    // and the latest-year lookup use this list.
                    List<RenveFen.Framework.Model.Entities.TaxYear> check = db.TaxYear.Where(x => x.CompanyID == companyID).ToList();

                    // This is the latest period across all of the company's years, ordered by
                    // EndDate; Include loads each period's TaxYear so the company filter can use
                    // it.
                    TaxPeriod latest = db.TaxPeriod.Include(x=> x.TaxYear).Where(x => x.TaxYear.CompanyID == companyID).OrderByDescending(x => x.EndDate).FirstOrDefault();

                    RenveFen.Framework.Model.Entities.TaxYear latestFYPeriod = check.OrderByDescending(x => x.EndDate).FirstOrDefault();

                    // Years that exist without any periods fail this test and fall to the outer
                    // else. With no years, latest is null too, because periods are matched through
                    // their year's CompanyID.
                    if(latest != null || check.Count == 0)
                    {
                        // When latest is not null, its year belongs to this company and so appears
                        // in check, which keeps latestFYPeriod from being null when EndDate is
                        // read.
                        if(check.Count == 0 || ((latest != null && latestFYPeriod.EndDate == latest.EndDate)))
                        {
                            // The entity is created and added before LogChange so the change is
                            // recorded against a tracked entity. The lambda maps ty onto it and
                            // then sets CompanyID, so the new year belongs to companyID whatever
                            // ty holds.
                            RenveFen.Framework.Model.Entities.TaxYear newTy = db.TaxYear.Create();                        
                            db.TaxYear.Add(newTy);

                            LogLogic.LogChange<RenveFen.Framework.Model.Entities.TaxYear>(db.TransactionID, newTy.TaxYearID, lockInfo.UserID,
                                newTy, x => { ty.MapToEntity(x, percentageDecimalPlaces); x.CompanyID = companyID; });
                            await db.SaveChangesAsync(); // the new year's ID is returned below

                            ret = new TaxYearFeedback
                            {
                                NewTaxYearID = newTy.TaxYearID,
                                NewTaxPeriodFeedbackMessage = "The financial/tax year has been created successfully.",
                            };


                        }
                        else
                        {
                            // Reached when the latest period's end date differs from the latest
                            // year's end date.
                            ret = new TaxYearFeedback
                            {
                                NewTaxYearID = null,
                                NewTaxPeriodFeedbackMessage = "All accrual calculations within the current Financial Tax Year must be created before the next Financial Tax Year can be added.",
                            };
                        }        
                        
                    }
                    else
                    {
                        // Reached when the company has tax years but none of them has a period;
                        // the message is the same as in the branch above.
                        ret = new TaxYearFeedback
                        {
                            NewTaxYearID = null,
                            NewTaxPeriodFeedbackMessage = "All accrual calculations within the current Financial Tax Year must be created before the next Financial Tax Year can be added.",
                        };
                    }
                }
                finally
                {
                    // Runs whether the body succeeded or threw. Only once-off locks are released
                    // here; any other lock stays held for the caller to manage.
                    if (lockInfo.OnceOff)
                    {
                        await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                    }
                }
            }
            catch (Exception exception)
            {
                // The exception is logged under the name "$exception", and the bare throw keeps
                // the original stack trace.
                _logger.TraceLeave(methodName,
                    new[] { new Tuple<string, string>("traceLevel", "1") },
                    startTimestamp, Stopwatch.GetTimestamp(),
                    new[] { "$exception" }, new object[] { exception });
                throw;
            }

            returnValue = ret;

            _logger.TraceLeave(methodName,
                new[] { new Tuple<string, string>("traceLevel", "1") },
                startTimestamp, Stopwatch.GetTimestamp(),
                new string[] { null }, new object[] { returnValue });

            return returnValue;

        }


        /// <summary>
        /// Inserts a user group named from ug.Name. Both creator and modifier are lockInfo.UserID,
        /// and both timestamps are equal.
        /// </summary>
        public static async Task AddUserGroup(IRenveFenDbContext db, RenveFen.Data.UserGroup ug, LockInfo lockInfo)
        {
            string methodName = "AddUserGroup(IRenveFenDbContext, UserGroup, LockInfo)";
            long startTimestamp = Stopwatch.GetTimestamp();

            _logger.TraceEnter(methodName,
                new[] { new Tuple<string, string>("traceLevel", "1") },
                new[] { "db", "ug", "lockInfo" },
                new object[] { db, ug, lockInfo });

            try
            {
                var userGroup = db.UserGroup.Create();
                
                userGroup.CreatedByUserID = lockInfo.UserID;
                // This is local time, read once; DateModified copies it so the two values match
                // exactly.
                userGroup.DateCreated = DateTime.Now;

                userGroup.ModifiedByUserID = lockInfo.UserID;
                userGroup.DateModified = userGroup.DateCreated;

                userGroup.UserGroupName = ug.Name;

                db.UserGroup.Add(userGroup);
                // Like AddTaxYear, this method saves its own changes. No lock is taken or
                // removed here, and lockInfo only supplies the user ID.
                await db.SaveChangesAsync();
            }
            catch (Exception exception)
            {
                _logger.TraceLeave(methodName,
                    new[] { new Tuple<string, string>("traceLevel", "1") },
                    startTimestamp, Stopwatch.GetTimestamp(),
                    new[] { "$exception" }, new object[] { exception });
                throw;
            }

            _logger.TraceLeave(methodName,
                new[] { new Tuple<string, string>("traceLevel", "1") },
                startTimestamp, Stopwatch.GetTimestamp(),
                null, null);

        }



        /// <summary>
        /// Builds a grid with one row per currency returned by SelectAllCurrencies. With no
        /// currencies, the grid still has its two columns but no rows.
        /// </summary>
        public static async Task<GridResult> CreateCurrencyXML(IRenveFenDbContext db)
        {
            string methodName = "CreateCurrencyXML(IRenveFenDbContext)";
            long startTimestamp = Stopwatch.GetTimestamp();

            _logger.TraceEnter(methodName,
                new[] { new Tuple<string, string>("traceLevel", "2") },
                new[] { "db" },
                new object[] { db });

            GridResult returnValue = null;
            GridResult ret;
            try
            {

                var currencies = await DatabaseSelector.SelectAllCurrencies(db);

                ColumnList columns = new ColumnList();
                int colCount = 0;
                // colCount++ gives the Code and Name columns indexes 0 and 1; both are text
                // columns and cannot be sorted by the user.
                columns.AddColumn<String>(colCount++, "Code", 100, Column.ColumnTypes.Text, 100, 100, "Code", null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
                columns.AddColumn<String>(colCount++, "Name", 100, Column.ColumnTypes.Text, 100, 100, "Name", null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);

                RowList rows = new RowList();
                int rowCount = 0;
                foreach (RenveFen.Framework.Model.Entities.Currency currency in currencies)
                {
                    CellList cells = new CellList();
                    // Cells are placed by looking up the column index by name, so they stay
                    // aligned even if the column order changes.
                    cells.AddCell(columns.ColumnIndex("Code"), currency.CurrencyCode);
                    cells.AddCell(columns.ColumnIndex("Name"), currency.CurrencyName);

                    // Each row gets its own XmlList holding a Data.Currency copy of the entity and
                    // an AddDelete with both flags true.
                    var ids = new XmlList("d");

                    // CopyFrom fills a new Data.Currency from the entity, so the row carries a
                    // copy rather than the tracked entity.
                    var currencyXml = InitHelper.CopyFrom(new RenveFen.Data.Currency(), currency);
                    var addDeleteXml = new AddDelete { Add = true, Delete = true };

                    ids.Add(currencyXml);
                    ids.Add(addDeleteXml);

                    // rowCount++ numbers rows from zero: three currencies give rows 0, 1 and 2.
                    rows.AddRow(rowCount++, null, true, null, true, null, null, null, null, null, cells, null, ids);

                }

                PrintData printData = new PrintData();
                var styleList = new RenveFenStyleList();

                // The dataset list is left empty; all per-row data travels in each row's own ids
                // list.
                var dataSetXml = new XmlList("d");
                Grid grid = new Grid()
                {
                    PrintData = printData,
                    Styles = styleList,
                    Columns = columns,
                    Rows = rows
                };
                GridResult results = new GridResult(dataSetXml, grid);

                ret = results;
            }
            catch (Exception exception)
            {
                _logger.TraceLeave(methodName,
                    new[] { new Tuple<string, string>("traceLevel", "2") },
                    startTimestamp, Stopwatch.GetTimestamp(),
                    new[] { "$exception" }, new object[] { exception });
                throw;
            }

            returnValue = ret;

            _logger.TraceLeave(methodName,
                new[] { new Tuple<string, string>("traceLevel", "2") },
                startTimestamp, Stopwatch.GetTimestamp(),
                new string[] { null }, new object[] { returnValue });

            return returnValue;

        }

        /// <summary>
        /// Builds a two-row currency grid for an ER header, with its origin currency first and the
        /// currency with key 1 second. Unlike the other methods, it writes no trace.
        /// </summary>
        public static async Task<GridResult> CreateRenveFenStyles(IRenveFenDbContext db, int erHeaderID)
        {
            GridResult ret;
            try
            {
                ERHeader erHeader = await db.ERHeader.FindAsync(erHeaderID);

                RenveFen.Framework.Model.Entities.Currency currency = await db.Currency.FindAsync(erHeader.OriginCurrencyID);
                // If the header's origin currency ID matches no row, the default currency from
                // GlobalLogic is used instead and is then loaded by its ID.
                if (currency == null)
                {
                    var defaultCurrency = await GlobalLogic.GetDefaultCurrency(db);
                    currency = await db.Currency.FindAsync(defaultCurrency.CurrencyID);
                }
                RenveFen.Framework.Model.Entities.Currency currencyRands = await db.Currency.FindAsync(1);

                ColumnList columns = new ColumnList();
                int colCount = 0;
                columns.AddColumn<String>(colCount++, "Code", 100, Column.ColumnTypes.Text, 100, 100, "Code", null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);
                columns.AddColumn<String>(colCount++, "Name", 100, Column.ColumnTypes.Text, 100, 100, "Name", null, null, null, true, null, DataGridViewColumnSortMode.NotSortable);

                RowList rows = new RowList();
                int rowCount = 0;
                // There are always exactly two rows; if the origin currency is the one with key 1,
                // the same currency appears twice.
                foreach (RenveFen.Framework.Model.Entities.Currency c in new RenveFen.Framework.Model.Entities.Currency[] { currency, currencyRands })
                {
                    CellList cells = new CellList();
                    cells.AddCell(columns.ColumnIndex("Code"), c.CurrencyCode);
                    cells.AddCell(columns.ColumnIndex("Name"), c.CurrencyName);

                    var ids = new XmlList("d");

                    var currencyXml = InitHelper.CopyFrom(new RenveFen.Data.Currency(), c);
                    var addDeleteXml = new AddDelete { Add = true, Delete = true };

                    ids.Add(currencyXml);
                    ids.Add(addDeleteXml);

                    rows.AddRow(rowCount++, null, true, null, true, null, null, null, null, null, cells, null, ids);

                }

                PrintData printData = new PrintData();
                var styleList = new RenveFenStyleList();

                var dataSetXml = new XmlList("d");
                Grid grid = new Grid()
                {
                    PrintData = printData,
                    Styles = styleList,
                    Columns = columns,
                    Rows = rows
                };
                GridResult results = new GridResult(dataSetXml, grid);

                ret = results;
            }
            catch (Exception)
            {
                // Rethrows unchanged; nothing is logged here.
                throw;
            }
            return ret;
        }
    }
}
