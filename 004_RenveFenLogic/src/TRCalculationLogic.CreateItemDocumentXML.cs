using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using TRYear = RenveFen.Framework.Model.Entities.TRYear;
using Company = RenveFen.Framework.Model.Entities.Company;
using Lock = RenveFen.Framework.Model.Entities.Lock;
using User = RenveFen.Framework.Model.Entities.User;
using CalculationType = RenveFen.Framework.Model.Entities.CalculationType;

namespace RenveFen.Logic
{
    public static partial class TRCalculationLogic
    {
        #region Calculation

        #region Document Items

        /// <summary>
        /// Builds the grid data for the attached-documents list of one calculation group, or of one
        /// item within it when calculationItemID is given. The returned grid carries no columns or
        /// rows; the document list travels in the "d" parameter list.
        /// </summary>
        public static async Task<GridResult> CreateItemDocumentXML(IRenveFenDbContext db, int trYearID, int calculationGroupID, long? calculationItemID, LockInfo lockInfo, string[] roles)
        {
            TRYear trYear = DatabaseSelector.SelectTRYear(db, trYearID);
            Company company = await DatabaseSelector.SelectCompany(db, trYear.CompanyID);
            List<CalculationState> states = DatabaseSelector.SelectAllCalculationStates(db);
            CalculationState state = states.FilterItem(trYear.CalculationStateID);
            List<TRDocument> TRDocuments = DatabaseSelector.SelectTRDocuments(db, trYearID);
            List<TRDocumentItem> TRDocumentItems;

            // A null calculationItemID selects every document item of the group; otherwise only
            // the items of that one calculation item are loaded.
            if (calculationItemID is null)
                TRDocumentItems = DatabaseSelector.SelectTRDocumentItemsByTRYearAndCalculationGroup(db, trYearID, calculationGroupID);
            else
                TRDocumentItems = DatabaseSelector.SelectTRDocumentItemsByTRYearAndCalculationGroupItem(db, trYearID, calculationGroupID, calculationItemID);

            // Stays false unless this call created the lock, so a user who finds the return locked
            // by someone else always gets a read-only view.
            bool isEditable = false;
            var result = await AccessLogic.TryGetLock(db, lockInfo);
            bool lockCreated = result.Item1;
            Lock @lock = result.Item2;
            // The lock returned by TryGetLock is used whether or not this call created it, so the
            // user named here is the lock's creator, who may be someone other than the caller.
            User createdBy = await DatabaseSelector.SelectUser(db, @lock.CreatedByUserID);

            // The edit check runs only after the lock is held by this call; the roles decide
            // editability only within that case.
            if (lockCreated)
                isEditable = TRCTCLogic.IsTaxReturnEditable(db, trYearID, roles);

            #region XmlGenerator's

            CalcType calcType = new CalcType()
            {
                Value = "TR_Item_Documents",
                NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
                ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db),
            };

            // LockInfo is left empty when this call created the lock and is filled only when
            // another lock is already in place.
            RenveFen.Data.Lock currentLock = new RenveFen.Data.Lock
            {
                UserName = $"{createdBy.FirstName} {createdBy.LastName}",
                LockInfo = lockCreated ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, @lock),
                LockExpiry = LockLogic.GetLockExpiry(@lock)
            };

            // The lock entity's fields are copied onto the display lock after UserName, LockInfo
            // and LockExpiry are set.
            RenveFen.Data.Lock l = currentLock.CopyFrom(@lock);

            GeneralCalcOptions calcOptions = new GeneralCalcOptions()
            {
                State = state.StateName,
                Editable = isEditable,
                IncludeReviewStage = company.IncludeReviewStage
            };

            CurrentCalculation currentCalc = new CurrentCalculation();
            RenveFen.Data.TRYear t_TRYear = new RenveFen.Data.TRYear().CopyFrom(trYear);
            RenveFen.Data.Company t_Company = new RenveFen.Data.Company().CopyFrom(company);

            #region Document Items

            XmlList xmltrItemDocumentItems = new XmlList("dil");

            for (int i = 0; i < TRDocumentItems.Count; i++)
            {
                TRDocumentItem TRDocumentItem = TRDocumentItems[i];
                // Each document item is joined to its parent document by TRDocumentID to supply
                // the file name; the documents were loaded for the whole year, so any item of the
                // year can be matched.
                TRDocument TRDocument = TRDocuments.FilterItem(TRDocumentItem.TRDocumentID);
                RenveFen.Data.DocumentItem t_TRDocumentItem = new RenveFen.Data.DocumentItem
                {
                    FileName = TRDocument.FileName
                }.CopyFrom(TRDocumentItem);

                xmltrItemDocumentItems.Add(t_TRDocumentItem);
            }

            #endregion

            #region Grid

            ColumnList columns = new ColumnList();
            RowList rows = new RowList();
            PrintData printData = new RenveFen.Data.Grid.PrintData();
            RenveFenStyleList renvefenStyles = new RenveFenStyleList();

            // The order of entries here is the order in which they are written to the "d" list.
            XmlList xmlGridParams = new XmlList("d")
            {
                calcType,
                l,
                calcOptions,
                currentCalc,
                t_TRYear,
                t_Company,
                xmltrItemDocumentItems,
            };

            RenveFen.Data.Grid.Grid grid = new RenveFen.Data.Grid.Grid()
            {
                PrintData = printData,
                Styles = renvefenStyles,
                Columns = columns,
                Rows = rows
            };
            #endregion

            #endregion

            return new GridResult(xmlGridParams, grid);
        }

        #endregion

        #region Overviews

#if NOT_YET_COMPILING // another version: no caller; reads DatabaseSelector.SelectCalculationType, SelectTRReviewComments*, TRCTCLogic.GetSpecificTRPICUsers, TRORCLogic, TRReviewComment.ModifiedOn/UserFirstName, Company.DateFormat, GridComment/GridElements that exist nowhere
        /// <exception cref="CalcException">Thrown when a calculation error occurs.</exception>
        public static async Task<GridResult> CreateOverviewXML(IRenveFenDbContext db, string calculationType, int trYearID, int calculationGroupID, long? calculationItemID, LockInfo lockInfo, string[] roles)
        {
            CalculationType type = DatabaseSelector.SelectCalculationType(calculationType);
            TRYear trYear = DatabaseSelector.SelectTRYear(db, trYearID);
            Company company = await DatabaseSelector.SelectCompany(db, trYear.CompanyID);
            List<CalculationState> states = DatabaseSelector.SelectAllCalculationStates(db);
            CalculationState state = states.FilterItem(trYear.CalculationStateID);
            TRReviewComment TRReviewComment;

            // Only one review comment is selected for the group or item, and its ID is then used
            // to load the comment items.
            if (calculationItemID is null)
                TRReviewComment = DatabaseSelector.SelectTRReviewCommentsByTRYearAndCalculationGroup(db, trYearID, calculationGroupID);
            else
                TRReviewComment = DatabaseSelector.SelectTRReviewCommentsByTRYearAndCalculationGroupItem(db, trYearID, calculationGroupID, calculationItemID);

            List<TRReviewCommentItem> TRRCItems = DatabaseSelector.SelectTRReviewCommentItemsByReviewComment(db, TRReviewComment.TRReviewCommentID);

            // As in the document list, the overview is editable only when this call obtained the
            // lock.
            bool isEditable = false;
            var result = await AccessLogic.TryGetLock(db, lockInfo);
            bool lockCreated = result.Item1;
            Lock @lock = result.Item2;
            User createdBy = await DatabaseSelector.SelectUser(db, @lock.CreatedByUserID);

            if (lockCreated)
                isEditable = TRCTCLogic.IsTaxReturnEditable(db, trYearID, roles);

            #region XmlGenerator's

            CalcType calcType = new CalcType()
            {
                Value = type.Code,
                NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
                ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db),
            };

            RenveFen.Data.Lock currentLock = new RenveFen.Data.Lock
            {
                UserName = $"{createdBy.FirstName} {createdBy.LastName}",
                LockInfo = lockCreated ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, @lock),
                LockExpiry = LockLogic.GetLockExpiry(@lock)
            };

            RenveFen.Data.Lock l = currentLock.CopyFrom(@lock);

            GeneralCalcOptions calcOptions = new GeneralCalcOptions()
            {
                State = state.StateName,
                Editable = isEditable,
                IncludeReviewStage = company.IncludeReviewStage
            };

            CurrentCalculation currentCalc = new CurrentCalculation();
            RenveFen.Data.TRYear t_TRYear = new RenveFen.Data.TRYear().CopyFrom(trYear);
            RenveFen.Data.Company t_Company = new RenveFen.Data.Company().CopyFrom(company);
            // The engagement partners are passed to the overview data together with lockCreated.
            List<User> engagementPartners = await TRCTCLogic.GetSpecificTRPICUsers(db, trYearID);

            #region Overview

            RenveFen.Data.ReviewComment t_OVReviewComment = TRORCLogic.CreateOverviewReviewCommentData(TRReviewComment, TRRCItems, engagementPartners, lockCreated);

            #endregion

            #region Grid

            // The modification date is formatted with the company's date format so the comment
            // header matches the other dates shown for that company.
            string modifiedOn = TRReviewComment.ModifiedOn.FromDbDateTime(company.DateFormat);
            string fromUserName = $"{TRReviewComment.UserFirstName} {TRReviewComment.UserLastName}";
            // All comment items are joined into one text block with a line break between entries.
            string comments = TRRCItems.Stringfy(x => x.Comments, Environment.NewLine);

            ColumnList columns = new ColumnList();
            RowList rows = new RowList();
            PrintData printData = new RenveFen.Data.Grid.PrintData();
            RenveFenStyleList renvefenStyles = new RenveFenStyleList();

            // Read-only overviews print in landscape, while editable ones keep the default
            // orientation.
            if (!isEditable)
                printData.Landscape = true;

            GridComment gridComment = new GridComment(comments, fromUserName, modifiedOn, t_Company.DateFormat);

            // The grid elements receive the editability flag so the comment table can follow the
            // same read-only state as the rest of the screen.
            GridElements gridElems = new GridElements(isEditable);

            gridElems.Tables.Add(gridComment);

            XmlList xmlGridParams = new XmlList("d")
            {
                calcType,
                l,
                calcOptions,
                currentCalc,
                t_OVReviewComment,
                t_TRYear,
                t_Company,
            };

            RenveFen.Data.Grid.Grid grid = new RenveFen.Data.Grid.Grid()
            {
                PrintData = printData,
                Styles = renvefenStyles,
                Columns = columns,
                Rows = rows,
                GridElements = gridElems
            };
            #endregion

            #endregion

            return new GridResult(xmlGridParams, grid);
        }

#endif
        #endregion

        #endregion
    }
}
