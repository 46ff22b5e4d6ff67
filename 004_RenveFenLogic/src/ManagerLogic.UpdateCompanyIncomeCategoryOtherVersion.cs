using Standard.Licensing;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using RenveFen.Utilities.Exceptions;
using CompanyIncomeCategory = RenveFen.Data.CompanyIncomeCategory;
using CalculationTemplate = RenveFen.Framework.Model.Entities.CalculationTemplate;
using ProvHeader = RenveFen.Framework.Model.Entities.ProvHeader;
using ProvTaxPeriod = RenveFen.Framework.Model.Entities.ProvTaxPeriod;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

#nullable disable
namespace RenveFen.Logic
{
  public static partial class ManagerLogic
  {
    #region "CRUD Methods"
    public static async Task UpdateCompanyIncomeCategory(IRenveFenDbContext db, CompanyIncomeCategory ic,
      int calcHeaderId, LockInfo lockInfo)
    {
      // The lock is taken before the try block. If it fails, nothing is changed and the finally
      // block never runs.
      await AccessLogic.GetLockOrFail(db, lockInfo);

      try
      {
        // Load total CompanyIncomeCategories
        List<Framework.Model.Entities.CompanyIncomeCategory> ics = DatabaseSelector.TrackCompanyIncomeCategoriesByCompany(db, ic.CompanyID);
        Framework.Model.Entities.CompanyIncomeCategory item = ics.First(x => x.CompanyIncomeCategoryID == ic.ID);

        // Retrieve the company divisions the user has access to
        List<Framework.Model.Entities.Company> companies = await FetchHelper.SelectCompanyDivisionsAccessibleByUser(db, ic.CompanyID, lockInfo.UserID);

        // Each flag compares the incoming value with the stored one before the logged changes
        // overwrite it, so these lines must stay ahead of LogChange.
        bool auditPlanStatusChanged = ic.IsRefined != null && item.IsRefined == null;
        bool refinedStatusChanged = ic.IsRefined == null && item.IsRefined != null;
        // Only a change into Isolated counts here. Moving away from Isolated leaves the capital
        // items alone.
        bool mineTypeTypeStatusChanged = ic.MineType == MineTypeEnum.Isolated && item.MineTypeID != MineTypeEnum.Isolated;

        // Perform validation
        if (ics.Any(x => x.Description == ic.Description && x.CompanyIncomeCategoryID != ic.ID))
        {
          throw new ValidationException("You cannot have two income categories with the same description");
        }

        // Renumber the sequence if the sequence given is greater than the amount of categories
        if (ic.Sequence > ics.Count)
        {
          // Caps the sequence so that moving a category past the end places it last.
          ic.Sequence = ics.Count;
        }

        // Update the list with the new sequence
        List<Framework.Model.Entities.CompanyIncomeCategory> newSequence = new List<Framework.Model.Entities.CompanyIncomeCategory>();
        for (int i = 0; i < ics.Count; i++)
        {
          Framework.Model.Entities.CompanyIncomeCategory item2 = ics[i];
          if (item2.CompanyIncomeCategoryID != ic.ID)
          {
            newSequence.Add(item2);
          }
        }
        // ic.Sequence is 1-based and was capped at ics.Count above, so the index stays in range.
        // With 4 categories and a sequence of 9, the category is inserted at index 3 and becomes
        // the last one. A sequence of zero or less would make Insert throw.
        newSequence.Insert(ic.Sequence - 1, item);

        if (ic.MineType == MineTypeEnum.Exploration)
        {
          // Setting this before the logging block and the division loop means both the category
          // itself and the matching divisions get IsIsolated set to true.
          ic.IsIsolated = true;
        }

        // Log changes in one go
        LogLogic.LogChange(db.TransactionID, item.CompanyIncomeCategoryID, lockInfo.UserID, item,
          item =>
          {
            item.Description = ic.Description;
            item.Sequence = ic.Sequence;
            item.MineTypeID = ic.MineType;
            item.IsExportLevy = ic.IsExportLevy;
            item.IsCorporation = ic.IsCorporation;
            item.IsGainLone = ic.GainLone;
            item.GainLoneSwitching = ic.GainLoneSwitching;
            item.UseExemption = ic.UseExemption;

            // A null IsRefined clears the stored value when one is set.
            // refinedStatusChanged fires in that case and removes the royalty passthrough.
            if (ic.IsRefined != null || refinedStatusChanged)
            {
              item.IsRefined = ic.IsRefined;
            }

            item.IsIsolated = ic.IsIsolated;
            item.IsExplorationRebate = ic.IsExplorationRebate;
            item.UseTransformation = ic.ConversionMethodID != ConversionMethodEnum.NA;
            item.ConversionPercentage = ic.ConversionPercentage;
            item.ConversionMethodID = ic.ConversionMethodID;
          });

        for (int i = 0; i < newSequence.Count; i++)
        {
          LogLogic.LogChange(db.TransactionID, newSequence[i].CompanyIncomeCategoryID, lockInfo.UserID, newSequence[i],
            item2 =>
            {
              // Every category is renumbered 1..n from its position in newSequence, so gaps and
              // duplicates left by the move are removed. The lambda captures the loop variable i,
              // so the value written is only right if LogChange runs the action before the loop
              // moves on.
              item2.Sequence = i + 1;
            });
        }

        // Apply the change to the matching income categories of the other divisions
        foreach (Framework.Model.Entities.Company division in companies)
        {
          if (division.CompanyID != ic.CompanyID)
          {
            List<Framework.Model.Entities.CompanyIncomeCategory> divisionCategories = DatabaseSelector.SelectCompanyIncomeCategoriesByCompany(db, division.CompanyID);
            // Divisions are matched on description only, which is why descriptions have to be
            // unique within a company. A division with no category of that description is skipped.
            foreach (Framework.Model.Entities.CompanyIncomeCategory divisionCategory in divisionCategories.Where(x => x.Description == ic.Description))
            {
              InitHelper.ProxyWithCopyBack(divisionCategory,
                x => x,
                x =>
                {
                  x.MineTypeID = ic.MineType;
                  x.IsIsolated = ic.IsIsolated;
                  x.IsExplorationRebate = ic.IsExplorationRebate;
                });
            }
          }
        }

        // Save the changes
        await db.SaveChangesAsync();

        if (mineTypeTypeStatusChanged)
        {
          List<string> capexGroups = new() { "CTC_P", "CTC_Q", "CTC_R" };

          // Only this calculation's CTCItems in these groups for the updated category are zeroed.
          foreach (CTCItem calcItem in db.CTCItem
            .Include(x => x.CalculationGroup)
            .Include(x => x.CalculationItem)
            .Where(x => capexGroups.Contains(x.CalculationGroup.GroupCode) && x.CalcHeaderID == calcHeaderId && x.CompanyIncomeCategoryID == ic.ID)
            .ToList())
          {
            calcItem.CalculationValue = 0;
            calcItem.FCCalculationValue = 0;
          }

          await db.SaveChangesAsync();
        }

        // Update CTC/Royalty companies' income categories if the associated bool are true
        Framework.Model.Entities.Company company = await DatabaseSelector.SelectCompany(db, ic.CompanyID);

        // Get the calculation
        CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderId);

        if (company.UseRoyalty)
        {
          if (refinedStatusChanged)
          {
            Framework.Model.Entities.RTCHeader royaltyHeader = DatabaseSelector.SelectRTCHeaderByCalcHeader(db, calcHeader.Id);
            List<Framework.Model.Entities.CalculationGroup> royaltyGroups = FetchHelper.SelectCalculationGroupsRTCByHeader(db, royaltyHeader.RTCHeaderID);
            List<Framework.Model.Entities.CalculationItem> royaltyItems = FetchHelper.SelectCalculationItemsRTCByHeader(db, royaltyHeader.RTCHeaderID);
            List<Framework.Model.Entities.RTCItem> royaltyValues = DatabaseSelector.TrackRTCItems(db, royaltyHeader.RTCHeaderID);
            List<WorksheetMapping> worksheetMapping = DatabaseSelector.TrackWorksheetMappingsByCalculationTypeAndID(db, "TP", calcHeader.TaxPeriodId);

            DeleteRTCIncomeCategoryPassthrough(db, ic.ID, royaltyGroups, royaltyItems, royaltyValues, worksheetMapping, lockInfo);
            await db.SaveChangesAsync();
          }

          if (auditPlanStatusChanged)
          {
            List<Framework.Model.Entities.CompanyIncomeCategory> incomeCategories = FetchHelper.SelectIncomeCategoriesByCalculation(db, calcHeader.Id);

            // Only add the CTC equivalent if RTC is valid and the associated IC for the CTC calc exists in the RTC
            if (
              (await IsRoyaltyValid(db, calcHeader.DateCreated))
              && incomeCategories.Any(x => x.CompanyIncomeCategoryID == ic.ID)
              )
            {
              Framework.Model.Entities.RTCHeader royaltyHeader = DatabaseSelector.SelectRTCHeaderByCalcHeader(db, calcHeader.Id);

              // If there is no CreatedByUserID (which means the RTC is (auto)generated), generate a new Royalty Header
              // It is assumed the user has already run the CTC calc at least once or else there would be
              // no RTC calculation yet to auto-generate with the CTC data basis
              if (royaltyHeader.CreatedByUserID == 0)
              {
                royaltyHeader = CreateHelper.CreateRTCHeader(db, calcHeaderId,
                  0, 0, 0, 0, 0, 0, 0, 0, lockInfo,
                  true);
                await CalculationLogic.CreateRTL(db, calcHeader.TaxPeriodId, lockInfo); // to keep the mappings in sync
              }

              // Only copy if there are no RTC items already
              if (DatabaseSelector.SelectRTCItems(db, royaltyHeader.RTCHeaderID).FirstOrDefault(x => x.CalculationValue != 0) is null)
              {
                List<Framework.Model.Entities.CalculationGroup> rtcGroups = FetchHelper.SelectCalculationGroupsRTCByHeader(db, royaltyHeader.RTCHeaderID);
                List<Framework.Model.Entities.CalculationItem> rtcItems;

                // If the calculation was never applied yet to the royalty calculation, load from the template instead
                if (rtcGroups.Count == 0)
                {
                  CalculationTemplate royaltyTemplate = DatabaseSelector.SelectCalculationTemplateByCompanyAndName(db, company.CompanyID, "Royalty Current Tax Calculation");
                  rtcGroups = DatabaseSelector.SelectCalculationGroupsByTemplate(db, royaltyTemplate.CalculationTemplateID);
                  rtcItems = FetchHelper.SelectCalculationItemsByTemplate(db, royaltyTemplate.CalculationTemplateID);
                }
                else
                {
                  rtcItems = FetchHelper.SelectCalculationItemsRTCByHeader(db, royaltyHeader.RTCHeaderID);
                }

                AddRTCIncomeCategoryPassthrough(db, ic.ID, royaltyHeader, rtcGroups, rtcItems, lockInfo);

                await db.SaveChangesAsync();
              }
            }

            Framework.Model.Entities.TaxPeriod taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, calcHeader.TaxPeriodId);

            // Both the tax period workbook and the latest provisional workbook for the nearest
            // provisional period are remapped and recalculated, so they pick up the new income
            // category.
            await WorkbookLogic.UpdateAllMappingsAndRecalculate(db, "TP", taxPeriod.TaxPeriodID, lockInfo, null);

            ProvTaxPeriod provTaxPeriod = FetchHelper.SelectProvTaxPeriodForCompanyNearestByEndDate(db, calcHeader.CompanyId, taxPeriod.EndDate);

            ProvHeader provHeader = DatabaseSelector.SelectProvHeaderLatestForProvTaxPeriod(db, provTaxPeriod.ProvTaxPeriodID);

            await WorkbookLogic.UpdateAllMappingsAndRecalculate(db, "PH", provHeader.ProvHeaderID, lockInfo, null);
          }
        }

        await db.SaveChangesAsync();
      }
      finally
      {
        // A once-off lock is always released here, even when validation or saving throws.
        if (lockInfo.OnceOff)
        {
          await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
        }
      }
    }
    #endregion "CRUD Methods"
  }
}
#nullable restore
