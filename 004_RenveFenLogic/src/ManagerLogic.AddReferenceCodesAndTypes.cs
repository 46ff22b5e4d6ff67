using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using System.Linq;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using System.Data.Entity;
using RenveFen.Utilities.Exceptions;
using System.Threading.Tasks;
using System.Transactions;
using Microsoft.AspNet.SignalR;
using IncomeCategory = RenveFen.Framework.Model.Entities.IncomeCategory;
using CompanyIncomeCategory = RenveFen.Framework.Model.Entities.CompanyIncomeCategory;
using ReferenceCode = RenveFen.Framework.Model.Entities.ReferenceCode;
using ReferenceType = RenveFen.Framework.Model.Entities.ReferenceType;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;

namespace RenveFen.Logic
{
    public static partial class ManagerLogic
    {
        /// <summary>
        /// Adds an income category and sets it up for every company, retiring older categories with
        /// the same code. This runs under the screen lock described by lockInfo.
        /// </summary>
#if NOT_YET_COMPILING // another model: the new category's ReportCode and CompanyIncomeCategory stand neither in the 005 IncomeCategory nor in the 002 DTO the client sends (ID/Code/Description/Sequence), and BaseHelper.NEW_PREFIX, the prefix given to the retired categories, is declared nowhere and its value is held nowhere; the rest would only need the entity's CategoryCode/CategoryDescription for Code/Description (also on the CompanyIncomeCategory rows) and the entity Company; the ManagerLogic.IncomeCategoryPassthroughs.cs copy is of another model too
        public static async Task AddIncomeCategory(IRenveFenDbContext db, RenveFen.Data.IncomeCategory ic, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            
            try
            {
                List<IncomeCategory> icList = DatabaseSelector.TrackIncomeCategoriesByCode(db, ic.Code);

                List<Company> companies = await DatabaseSelector.SelectAllCompanies(db);

                // icList is looked up by ic.Code, so if an existing category with this code also has
                // the same description, this check rejects the add before any renaming happens.
                if (icList.Where(x => x.Description == ic.Description).Any())
                    throw new ValidationException("You cannot have two income categories with the same description");

                for (int i = 0; i < icList.Count; i++)
                {
                    LogLogic.LogChange<IncomeCategory>(db.TransactionID, icList[i].IncomeCategoryID,
                        lockInfo.UserID, icList[i],
                        delegate (IncomeCategory c)
                        {
                            // Each existing category with this code gets BaseHelper.NEW_PREFIX on
                            // both code and description, so its code no longer matches the new
                            // one. Each edit is made through LogLogic.LogChange so the change log
                            // records it.
                            c.Code = BaseHelper.NEW_PREFIX + c.Code;
                            c.Description = BaseHelper.NEW_PREFIX + c.Description;
                        }
                    );
                }
                // The renamed rows are saved before the new category is created, so the retired
                // rows and the new row are not pending together under the same code.
                await db.SaveChangesAsync();

                IncomeCategory newIc = db.IncomeCategory.Create();
                db.IncomeCategory.Add(newIc);
                LogLogic.LogChange<IncomeCategory>(db.TransactionID, newIc.IncomeCategoryID, 
                    lockInfo.UserID, newIc, 
                    delegate (IncomeCategory c)
                    {
                        c.Code = ic.Code;
                        c.Description = ic.Description;
                        c.ReportCode = ic.ReportCode;
                        c.CompanyIncomeCategory = ic.CompanyIncomeCategory;
                    }
                );

                for (int i = 0; i < companies.Count; i++)
                {
                    Company company = companies[i];

                    List<CompanyIncomeCategory> cicList = DatabaseSelector.SelectCompanyIncomeCategoriesByCompany(db, company.CompanyID);

                    // A company that already has a category with this code is skipped. Running the
                    // add again never gives a company a second entry for the code.
                    if (!cicList.Any(x => x.Code == ic.Code))
                    {
                        RenveFen.Data.CompanyIncomeCategory cic = new RenveFen.Data.CompanyIncomeCategory()
                        {
                            CompanyID = company.CompanyID,
                            Code = ic.Code,
                            Description = ic.Description,
                            Sequence = cicList.Count + 1,
                            MineType = MineTypeEnum.Coal_Mine,
                            MineNumber = 0,
                            IsNewMine = false,
                            IsIsolated = false,
                            IsRefined = null,
                        };

                        // This uses the passthrough form because the screen lock is already held
                        // by this method.
                        AddCompanyIncomeCategoryPassthrough(db, cic, lockInfo);
                    }
                }
            }
            finally
            {
                // A once-off lock is released whether the add succeeds or throws. Other locks are
                // left for the caller to release.
                if (lockInfo.OnceOff)
                    await Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
#endif

        /// <summary>
        /// Looks up a hidden reference code by code and sets its value, creating it if it is
        /// missing. SingleOrDefaultAsync throws if more than one row has this code. This path takes
        /// no lock and writes no change-log entry.
        /// </summary>
        public static async Task AddOrUpdateHiddenReferenceCodeValue(IRenveFenDbContext db, string referenceCode, string newValue)
        {
            ReferenceCode rc = await db.ReferenceCode.SingleOrDefaultAsync(x => x.Code == referenceCode);
            if (rc == null)
            {
                rc = db.ReferenceCode.Create();
                rc.Code = referenceCode;
                rc.IsHidden = true;
                // New hidden codes are always created with reference type 1.
                rc.ReferenceTypeID = 1;
                rc.Active = true;
                db.ReferenceCode.Add(rc);
            }

            rc.Value = newValue;
            await db.SaveChangesAsync();
        }

        public static async Task AddReferenceCode(IRenveFenDbContext db, RenveFen.Data.ReferenceCode rc, LockInfo lockInfo)
        {
            ReferenceCode newRc = db.ReferenceCode.Create();
            newRc.Code = rc.Code;
            newRc.Description = rc.Description;
            newRc.Value = rc.Value;
            newRc.ReferenceTypeID = rc.ReferenceTypeID;
            newRc.IsHidden = rc.IsHidden;

            db.ReferenceCode.Add(newRc);
            await db.SaveChangesAsync();
        }

        public static async Task AddReferenceType(IRenveFenDbContext db, RenveFen.Data.ReferenceType rt, LockInfo lockInfo)
        {
            ReferenceType newRt = db.ReferenceType.Create();
            newRt.Code = rt.Code;
            newRt.Description = rt.Description;
            newRt.CreatedByUserID = lockInfo.UserID;
            newRt.DateCreated = DateTime.Now;
            newRt.ModifiedByUserID = lockInfo.UserID;
            // The modified date is copied from the created date, so both hold one timestamp.
            newRt.DateModified = newRt.DateCreated;

            db.ReferenceType.Add(newRt);
            await db.SaveChangesAsync();
        }

#if NOT_YET_COMPILING // another product version: OpenStashLogic, ApplicablePeriod, TaxYear.CurrentStashID/ApplicablePeriodID/ResetFields/PreviewFeedback and DatabaseSelector.GetCurrentOpenStashByCompany/SelectApplicablePeriodByID exist nowhere; no other copy, no caller
        /// <summary>
        /// Runs the tax-year calculation for one company under the screen lock, releasing a
        /// once-off lock in every case.
        /// </summary>
        public static async Task<TaxYearFeedback> CalculateTaxYearForCompany(IRenveFenDbContext db, int companyID, TaxYear ty, LockInfo lockInfo)
        {
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                OpenStashLogic osl = new OpenStashLogic();

                // If the caller gives no stash, the company's current open stash is used.
                if (!ty.CurrentStashID.HasValue)
                    ty.CurrentStashID = await DatabaseSelector.GetCurrentOpenStashByCompany(db, (int)companyID);

                Company company = await DatabaseSelector.SelectCompanyByCompanyID(db, (int)companyID);
                ApplicablePeriod period = await DatabaseSelector.SelectApplicablePeriodByID(db, ty.ApplicablePeriodID);
                if (ty.ResetFields)
                {
                    company.ResetForPeriod(period, true);
                    // The reset is saved before the calculation runs, so the calculation starts
                    // from the cleared period fields.
                    await db.SaveChangesAsync();
                }

                TaxYearFeedback tyf = await osl.CalculateTaxYearForCompany(db, company, ty.CurrentStashID, period, lockInfo, false, ty.PreviewFeedback);

                return tyf;
            }
            finally
            {
                if (lockInfo.OnceOff)
                    await Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
#endif
    }
}
