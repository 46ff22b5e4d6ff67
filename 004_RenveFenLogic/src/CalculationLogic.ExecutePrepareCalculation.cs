/*
 * Creates or resets the calculation header for one tax period, guarded by a lock. Work proceeds
 * only when the lock call returns 1. If no active header exists, the period is loaded with its tax
 * year, and a new unfinalized header at version 0 is added, with dates derived from the year end.
 * If an unfinalized header exists, its billing data, totals, category amounts and note contents
 * are cleared and its version is raised. One save then commits whatever was staged, and the method
 * returns true only when a header was created or reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using Actual = System.Threading.Tasks.Task;


using DevExpress.Data.Filtering;
using DevExpress.Spreadsheet;

using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;


namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        private static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CalculationLogic));


        #region Calculation

        /// <summary>
        /// Execute Prepare Calculation
        /// </summary>
        /// <returns></returns>
        /// <remarks>Have to do this since there are a lots of condition like CTC includes CIT</remarks>
        public static async Task<bool> ExecutePrepareCalculation(LockInfo lockInfo, IRenveFenDbContext db, int taxPeriodId)
        {
            // Going by the branches below, 1 lets the work proceed, 0 is logged as held by another
            // user, and any other value is logged as a lock error.
            int status = await lockInfo.GetLockAsync();

            if (status == 1)
            {
                // Only the first matching active header is used; null sends control down the
                // creation path.
                var calcHeader = await db.GetActiveQuery<CalcHeader>().Where(o => o.TaxPeriod.ID == taxPeriodId).FirstOrDefaultAsync();

                bool created = false;
                bool reset = false;

                //Prepare Calculation either created or reset
                if (calcHeader == null)
                {
                    // The join brings in the tax year so its YearEnd can drive both dates; an
                    // unknown period id yields null and only a warning.
                    var taxPeriodQuery = from tp in db.GetActiveQuery<TaxPeriod>()
                                         join ty in db.GetActiveQuery<TaxYear>() on tp.TaxYear.ID equals ty.ID
                                         where tp.ID == taxPeriodId
                                         select new { TaxPeriod = tp, TaxYear = ty };

                    var result1 = await taxPeriodQuery.FirstOrDefaultAsync();

                    if (result1 != null)
                    {
                        //Calculation not found so CREATE NEW
                        var newCalcHeader = new CalcHeader();
                        newCalcHeader.TaxPeriod = result1.TaxPeriod;
                        newCalcHeader.PreparedDate = CalculationHelper.GetReportPrepareDateAlaWaktu(result1.TaxYear.YearEnd);
                        newCalcHeader.DueDate = CalculationHelper.GetReportDueDateAlaWaktu(result1.TaxYear.YearEnd);
                        newCalcHeader.TempItemPrepared = false;
                        newCalcHeader.Finalized = false;
                        newCalcHeader.Version = 0;

                        db.GetQuery<CalcHeader>().Add(newCalcHeader);
                        created = true;
                    }
                    else
                    {
                        logger.Warning("Tax Period ID = {0} not found.", taxPeriodId);
                    }
                }
                else
                {
                    // Calculation already exist
                    // If User want to RESET THE CALCULATION
                    if (!calcHeader.Finalized)
                    {
                        calcHeader.TempItemPrepared = false;

                        // On reset the prepared date becomes the current time, while creation
                        // derives it from the year end; the due date is recomputed from the year
                        // end in both cases.
                        calcHeader.PreparedDate = DateTime.Now;
                        calcHeader.DueDate = CalculationHelper.GetReportDueDateAlaWaktu(calcHeader.TaxPeriod.TaxYear.YearEnd);

                        calcHeader.GIBillingLog.Clear();

                        // Items are removed from a ToList snapshot because removing from the
                        // collection while enumerating it would throw.
                        foreach (var item in calcHeader.GIBillingItem.ToList())
                            calcHeader.GIBillingItem.Remove(item);

                        // Totals are set to null, not zero, and the category amounts and note
                        // contents below are nulled the same way.
                        calcHeader.TotalCompanyBusinessIncome = null;
                        calcHeader.TotalNonBusinessIncome = null;
                        calcHeader.TotalOffsetCost = null;
                        calcHeader.TotalExpenses = null;

                        foreach (var item in calcHeader.CompanyIncomeCategory)
                            item.Amount = null;

                        calcHeader.TotalChargeableIncome = null;

                        foreach (var note in calcHeader.CalcNote)
                            note.Content = null;

                        // Each reset adds one, so a header reset twice goes from 0 to 2.
                        calcHeader.Version += 1;

                        reset = true;
                    }
                    else
                    {
                        logger.Warning("Company has been finalized.");
                    }
                }

                // The save runs whichever branch was taken, even when nothing was staged.
                var changes = await db.SaveAsync();

                // A finalized header or a missing tax period returns false here, although the save
                // above has already run.
                return created || reset;
            }
            else if (status == 0)
            {
                logger.Warning("PrepareCalculation has been locked by Others user.");
            }
            else
            {
                logger.Warning("Error during Creation Lock PrepareCalculation, Please Contact Administrator.");
            }

            return false;
        }

        #endregion
    }
}
