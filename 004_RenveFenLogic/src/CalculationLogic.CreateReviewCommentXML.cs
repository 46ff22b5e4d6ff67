using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.Comments;
using Company = RenveFen.Framework.Model.Entities.Company;
using Group = RenveFen.Framework.Model.Entities.Group;
using TaxPeriod = RenveFen.Framework.Model.Entities.TaxPeriod;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;
using CalculationTemplate = RenveFen.Framework.Model.Entities.CalculationTemplate;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(CalculationLogic));

        /// <summary>
        /// Builds the data elements and an empty grid for the review-comment view of one
        /// calculation group or item in a tax period.
        /// </summary>
        public static async Task<GridResult> CreateReviewCommentXML(IRenveFenDbContext db, int taxPeriodID, string calculationType, int calculationGroupID, int? calcHeaderId, long? calculationItemID, LockInfo lockInfo, string[] roles)
        {
            Log.TraceEnter(("traceLevel", "2"));

            try
            {
                var calcType = DatabaseSelector.SelectCalculationTypeByCode(db, calculationType);

                var h = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodID);
                var calcHeader = h;

                var c = await DatabaseSelector.SelectCompany(db, calcHeader.CompanyId);
                var company = c;

                var r = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodID);
                var taxPeriod = r;

                var taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);
                var calculationStates = DatabaseSelector.SelectAllCalculationStates(db);
                var currentCalculationState = calculationStates.FilterItem(calcHeader.CalculationStateId);
                // With a header id the comments are narrowed to that calculation header; without
                // one, every comment for the period and calculation type is considered.
                var calcReviewComments = calcHeaderId.HasValue ? DatabaseSelector.SelectCalcReviewCommentsByTaxPeriodCalcTypeAndCalcHeader(db, taxPeriodID, calcType.CalculationTypeID, calcHeaderId) :
                    DatabaseSelector
                    .SelectCalcReviewCommentsByTaxPeriodAndCalcType(db, taxPeriodID, calcType.CalculationTypeID);

                // A single comment is picked by group and item; its id then selects the comment
                // items, so this assumes a match exists.
                var calcReviewComment = calcReviewComments.FilterByItem(calculationGroupID, calculationItemID);
                var calcReviewCommentItemsList = DatabaseSelector.SelectCalcReviewCommentItems(db, calcReviewComment.Id);

                var isEditable = false;
                var allowReviewComments = false;

                var l = await AccessLogic.TryGetLock(db, lockInfo);
                var lockInfoInDatabase = l.Item1;
                var @lock = l.Item2;

                // The lock holder is read whether or not this caller holds the lock, so the view
                // can always show who has it; this assumes TryGetLock always returns a lock
                // record.
                var u = await DatabaseSelector.SelectUser(db, @lock.CreatedByUserID);
                var user = u;

                // Editing and commenting stay false unless the caller's lock matches the one
                // stored, so a user without the lock gets a read-only view.
                if (lockInfoInDatabase)
                {
                    allowReviewComments = AreReviewCommentsAllowed(roles, calcHeader.CalculationStateId, calculationStates, calcReviewCommentItemsList.Count);
                    // Editing needs both calculation-level edit rights and permission to comment,
                    // so a calculation that is editable elsewhere is still read-only here when
                    // comments are not allowed.
                    isEditable = CTCLogic.IsCalculationEditable(db, calcHeader.Id, roles) && allowReviewComments;
                }

                var xlCalcType = new CalcType()
                {
                    Value = "Review_Comments",
                    NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                    PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
                    ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
                };

                var commentLock = new Data.Lock()
                {
                    UserName = $"{user.FirstName} {user.LastName}",
                    LockInfo = lockInfoInDatabase ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, @lock),
                    LockExpiry = LockLogic.GetLockExpiry(@lock)
                };

                var xlLock = commentLock.CopyFrom(@lock);

                var currentCalculation = new CurrentCalculation()
                {
                    StateName = currentCalculationState.StateName,
                    Editable = isEditable,
                    AllowReviewComments = allowReviewComments
                }.CopyFrom(calcHeader);

                var xlTaxPeriod = new Data.TaxPeriod().CopyFrom(taxPeriod);
                var xlTaxYear = new Data.TaxYear().CopyFrom(taxYear);
                var xlCompany = new Data.Company().CopyFrom(company);
                var xlReviewComments = new ReviewComment().CopyFrom(calcReviewComment);

                // All users are loaded once and looked up per comment item, rather than one query
                // per item.
                var u1 = await DatabaseSelector.SelectAllUsers(db);
                var users = u1;
                var xlCalcReviewCommentItemsList = new XmlList("rcl");
                foreach (var item in calcReviewCommentItemsList)
                {
                    // Each item's author is resolved from the preloaded user list; the display
                    // name is first and last name joined by a space.
                    var commentCreatedBy = users.FilterItem(item.CreatedByUserID);

                    var xlCalcReviewCommentItem = new ReviewCommentItem()
                    {
                        UserName = $"{commentCreatedBy.FirstName} {commentCreatedBy.LastName}"
                    }.CopyFrom(item);

                    xlCalcReviewCommentItemsList.Add(xlCalcReviewCommentItem);
                }

                // The comment items are nested under the review comment, so the item list appears
                // as a child element rather than beside it.
                xlReviewComments.Children.Add(xlCalcReviewCommentItemsList);

                // The grid parts stay empty because this view carries only the data elements;
                // GridResult still expects a grid.
                var columnLst = new ColumnList();
                var rowLst = new RowList();
                var printData = new PrintData();
                var styleLst = new RenveFenStyleList();

                // This order sets the order of the child elements under the "d" node.
                var elements = new XmlList("d")
                {
                    xlCalcType,
                    xlLock,
                    currentCalculation,
                    xlTaxPeriod,
                    xlTaxYear,
                    xlCompany,
                    xlReviewComments
                };

                var grd = new Grid()
                {
                    PrintData = printData,
                    Styles = styleLst,
                    Columns = columnLst,
                    Rows = rowLst
                };

                var result = new GridResult(elements, grd);
                Log.TraceLeave(result, null, ("traceLevel", "2"));
                return result;
            }
            catch (Exception ex)
            {
                // The failure is traced and rethrown with its original stack, so callers still see
                // the exception.
                Log.TraceLeave(null, ex, ("traceLevel", "2"));
                throw;
            }
        }
#if OTHER_VERSION // the copy of CreateRTLCalculationResult built is the class in CalculationLogic.CapexAndGoldMiningData.cs; CreateRTLCalculation (no callers) is written for this struct version
        public struct CreateRTLCalculationResult
        {
            public RTLHeader RTLHeader { get; set; }

            public CreateRTLCalculationResult(RTLHeader rtlHeader)
            {
                RTLHeader = rtlHeader;
            }
        }

        /// <summary>
        /// Create a RTL for a company
        /// </summary>
        /// <param name="company">Base company</param>
        /// <param name="previousCalculationId">ID of previous RTL calculation</param>
        /// <param name="newTaxPeriod">Impacted tax period of the new RTL calculation</param>
        /// <returns>New RTL calculation for the company</returns>
        public static async Task<CreateRTLCalculationResult> CreateRTLCalculation(IRenveFenDbContext db, Company company, int companyId, int previousCalculationId, TaxPeriod newTaxPeriod, LockInfo lockInfo, List<CalculationTemplate> companyCalculationTemplates,
            List<CalculationGroup> companyCalculationGroups, List<CalculationItem> companyCalculationItems, Dictionary<int, int> calcGroupMapping, Dictionary<long, long?> calcItemMapping, TaxPeriod previousTaxPeriod,
            CommentItemRollforwardHelper commentItemRollforwardHelper)
        {
            var newRtlItems = new List<RTLItem>();

            var migrateCalcResult = await RTLLogic.CreateMigrateRTLCalculation(
                db, company, companyId, previousCalculationId, newTaxPeriod, lockInfo, companyCalculationTemplates,
                previousTaxPeriod, calcGroupMapping, companyCalculationGroups, calcItemMapping, companyCalculationItems,
                false, commentItemRollforwardHelper);

            var newRtlHeader = migrateCalcResult.Item1;

            // Task.FromResult around an already-awaited value adds nothing but keeps the async
            // signature.
            return await Task.FromResult(new CreateRTLCalculationResult() { RTLHeader = newRtlHeader });
        }
#endif
    }
}
