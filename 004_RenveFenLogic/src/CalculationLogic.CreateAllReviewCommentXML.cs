using AutoMapper;
using Microsoft.AspNet.SignalR;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.Comments;
using System.ComponentModel;
using CalculationTemplate = RenveFen.Framework.Model.Entities.CalculationTemplate;
using Lock = RenveFen.Framework.Model.Entities.Lock;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Builds the all-review-comments print document for one tax period, returning an XML data
        /// list with an empty grid that only carries print data and styles.
        /// </summary>
        public static async Task<GridResult> CreateAllReviewCommentXML(IRenveFenDbContext db, int taxPeriodID, params string[] options)
        {
            var reviewCommentTypes = DatabaseSelector.SelectAllCalculationTypes(db);
            var calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
            var company = await DatabaseSelector.SelectCompany(db, calcHeader.CompanyId);
            var taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);
            var taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);
            var calcState = DatabaseSelector.SelectCalculationState(db, calcHeader.CalculationStateId);
            var reviewComments = DatabaseSelector.SelectCalcReviewComments(db, taxPeriodID);
            var calcGroup = FetchHelper.SelectAllCalculationGroupsByCompany(db, calcHeader.CompanyId);
            var CalcItem = FetchHelper.SelectCalculationItemsByCompany(db, calcHeader.CompanyId);
            var calcType = new CalcType
            {
                Value = "All_Review_Comments",
                NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
                ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
            };

            // The lock element is added empty; this summary carries no lock state of its own.
            var lockData = new Data.Lock();

            var currentCalcData = InitHelper.CopyFrom(new CurrentCalculation
            {
                StateName = calcState.StateName
            }, calcHeader);

            var taxPeriodData = InitHelper.CopyFrom(new Data.TaxPeriod(), taxPeriod);

            var taxYearData = InitHelper.CopyFrom(new Data.TaxYear(), taxYear);

            var companyData = InitHelper.CopyFrom(new Data.Company(), company);

            var reviewCommentsList = new XmlList("ctl");

            // One entry is made per calculation type in the order the selector returns them.
            foreach (var item in reviewCommentTypes)
            {
                var type = new CalcType
                {
                    Value = item.Code,
                    Description = item.Description
                };

                List<CalcReviewComment> comments = reviewComments.FilterByCalculationType(item.CalculationTypeID);

                // Types with no comments are left out of the list entirely, so an empty period
                // yields an empty "ctl" list.
                if (comments.Count > 0)
                {
                    foreach (var comment in comments)
                    {
                        var reviewComment = InitHelper.CopyFrom(new ReviewComment(), comment);
                        // A comment without a calculation item belongs to its calculation group,
                        // so it is attached under a copy of that group instead of an item.
                        if (!comment.CalculationItemID.HasValue)
                        {
                            var group = calcGroup.FilterItem(comment.CalculationGroupID);
                            var groupData = InitHelper.CopyFrom(new Data.CalculationGroup(), group);
                            // Each comment gets its own copy of its group or item, so a group with
                            // several comments appears once per comment under the type.
                            groupData.Children.Add(reviewComment);
                            type.Children.Add(groupData);
                        }
                        else
                        {
                            var item2 = CalcItem.FilterItem(comment.CalculationItemID.Value);
                            var itemData = InitHelper.CopyFrom(new Data.CalculationItem(), item2);
                            itemData.Children.Add(reviewComment);
                            type.Children.Add(itemData);
                        }
                    }
                    reviewCommentsList.Add(type);
                }
            }

            var printData = new PrintData();

            var styleLibrary = new RenveFenStyleList();

            var reviewCommentsGrid = new Grid
            {
                PrintData = printData,
                Styles = styleLibrary,
                Columns = new ColumnList(),
                Rows = new RowList()
            };

            // The order of the elements added below sets their order under the "d" root of the
            // output.
            var calculationResult = new XmlList("d");

            // add the items to the list
            calculationResult.Add(calcType);
            calculationResult.Add(lockData);
            calculationResult.Add(currentCalcData);
            calculationResult.Add(taxPeriodData);
            calculationResult.Add(taxYearData);
            calculationResult.Add(companyData);
            calculationResult.Add(reviewCommentsList);

            return new GridResult(calculationResult, reviewCommentsGrid);
        }

#if OTHER_VERSION // CreateCTLCalculation: the copy built is CalculationLogic.CreateCTLCalculation.cs (fits the callers' parameter order and CreateCTLCalculationResult of CalculationLogic.CapexAndGoldMiningData.cs; this one is written for another model: CalculationRolloverHelper, CalcEngineHelper, LockInfo.HasCirDataFlag, DBHelper)
       public static async Task<CreateCTLCalculationResult> CreateCTLCalculation(
       IRenveFenDbContext db,
       int companyId,
       int previousCalculationId,
       LockInfo lockInfo,
       Framework.Model.Entities.TaxYear currentTaxYear,
       List<CalculationTemplate> companyCalculationTemplates,
       List<Framework.Model.Entities.CalculationGroup> companyCalculationGroups,
       List<Framework.Model.Entities.CalculationItem> companyCalculationItems,
       Dictionary<int, int> calcGroupMapping,
       Dictionary<long, long?> calcItemMapping,
       Framework.Model.Entities.TaxPeriod previousTaxPeriod,
       Framework.Model.Entities.TaxPeriod newTaxPeriod,
       CommentItemRollforwardHelper commentItemRollforwardHelper,
       params string[] options)
        {
            var (previousCTLCalculationId, previousCTLHeader, previousCTLItemsDict) = await CalculationRolloverHelper.FetchCTLItemsForCalculationAsync(db, previousCalculationId);

            // The item list is built before the null check so a missing dictionary still yields an
            // empty list rather than a null reference.
            var ctlItems = previousCTLItemsDict?.Values.Cast<RenveFen.Framework.Model.Entities.CTLItem>().ToList() ?? new List<RenveFen.Framework.Model.Entities.CTLItem>();

            // Returns null when the previous calculation has no CTL items or the lock carries no
            // circumstance data flag, so callers must treat null as nothing rolled forward.
            if (previousCTLItemsDict == null || previousCTLItemsDict.Count == 0 || !lockInfo.HasCirDataFlag())
            {
                return null;
            }

            // Circumstance data type "I" selects the company-aligned route, which works on the
            // current tax year alone and loads the company's opening balance header.
            var isCompanyAlignedRoute = lockInfo.GetCalculationData("CircumstanceDataType") == "I";
            CTLOBHeader headerOB = null;

            List<Framework.Model.Entities.TaxYear> taxYears;

            if (isCompanyAlignedRoute)
            {
                taxYears = new List<Framework.Model.Entities.TaxYear> { currentTaxYear };
                headerOB = await DBHelper.FetchCTLHeaderOBAsync(db, companyId);
            }
            else
            {
                // Otherwise the tax years are taken from the previous calculation itself.
                taxYears = DatabaseSelector.SelectTaxYearsForCalculation(db, previousCalculationId);
            }

            // A blank CTL base year for any of the selected years stops the rollforward, and null
            // is returned.
            if (await FetchHelper.DoesCompanyHaveBlankCTLBaseYearAsync(db, companyId, taxYears, companyCalculationTemplates, Global.Constant.CalculationTypeCTL))
            {
                return null;
            }

            var (ctlHeader, itemMapping) = await CalculationRolloverHelper.RollForwardCTLItemsAsync(
                db, companyId, isCompanyAlignedRoute, ctlItems, companyCalculationItems, calcGroupMapping, calcItemMapping);

            // A header that comes back with calculation ID zero is given the previous header's
            // calculation ID, which lets the company-aligned check below match it.
            if (ctlHeader != null && ctlHeader.CalculationId == 0)
            {
                ctlHeader.CalculationId = previousCTLHeader.CalculationId;
            }

            // An opening balance header is built only on the company-aligned route and only when
            // the rolled header still belongs to the previous CTL calculation; every other outcome
            // returns null.
            if (isCompanyAlignedRoute && ctlHeader != null && ctlHeader.CalculationId == previousCTLHeader.CalculationId)
            {
                var calcEngineHelper = new CalcEngineHelper(db, companyId);
                var ctlOBHeader = await CalculationRolloverHelper.CreateCTLOBHeaderAsync(
                    db, companyId, previousCalculationId, previousCTLCalculationId,
                    previousCTLHeader, currentTaxYear, headerOB, ctlItems, calcEngineHelper, previousTaxPeriod);

                return new CreateCTLCalculationResult(ctlOBHeader, ctlHeader, itemMapping);
            }

            return null;
        }
#endif
    }
}
