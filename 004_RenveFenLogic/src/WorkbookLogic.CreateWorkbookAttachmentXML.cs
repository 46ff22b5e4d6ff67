/*
 * Builds the grid result for a workbook's attachment view. It finds the cached rendered workbook's
 * defined name whose reference ends with the requested sheet address, and loads the attachments
 * stored under that name in sequence order. It then works out whether the user may edit and packs
 * the lock, calculation header, number formats and attachments into an XML list named "d". That
 * list is returned beside a grid that has no columns or rows and carries only global styles and
 * print data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using DevExpress.Spreadsheet;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;
using RenveFen.Tracer.Serilog.Adapters;
using User = RenveFen.Framework.Model.Entities.User;

namespace RenveFen.Logic
{
    public static partial class WorkbookLogic
    {
        public static async Task<GridResult> CreateWorkbookAttachmentXML(IRenveFenDbContext db, string sheetAddress, int calculationID, string calculationType, LockInfo lockInfo, params string[] roles)
        {
            // The match is on the suffix "!" plus the upper-cased address, so address "a1:c5"
            // matches a name referring to "Sheet1!A1:C5"; the reference side is not case-adjusted.
            Func<DevExpress.Spreadsheet.DefinedName, bool> isNameTheRequestedTable = dn => dn.RefersTo.EndsWith("!" + sheetAddress.ToUpper());

            // For non-accrual types the header stays a fresh empty instance, and that empty header
            // is still copied into the current-calculation element.
            CalcHeader calcHeader = new CalcHeader();
            if (calculationType == CALCULATION_TYPE_ACCRUAL)
                calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, calculationID);

            RenderedWorkbookContainer cachedWorkbook = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, calculationType, calculationID, lockInfo.UserID);

            DevExpress.Spreadsheet.DefinedName name = cachedWorkbook.RenderedWorkbook.DefinedNames.FirstOrDefault(isNameTheRequestedTable);
            IEnumerable<Framework.Model.Entities.WorksheetAttachment> walist = new List<Framework.Model.Entities.WorksheetAttachment>();
            // Without a matching defined name the attachment list stays empty and no attachment
            // query runs.
            if (name != null)
            {
                walist = DatabaseSelector.SelectWorksheetAttachmentsByCalculationTypeAndID(db, calculationType, calculationID).Where(wa => wa.DefinedName == name.Name).OrderBy(wa => wa.Sequence);
            }

            bool editable = false;
            (bool isLocked, Framework.Model.Entities.Lock theLock) = await AccessLogic.TryGetLock(db, lockInfo);
            // theLock is dereferenced whether or not the lock was acquired, so its creator is
            // looked up in both cases and supplies the user name shown with the lock.
            User lockingUser = await DatabaseSelector.SelectUser(db, theLock.CreatedByUserID);

            // Editing is only considered when the lock is held; an unrecognised calculation type
            // also leaves editable false.
            if (isLocked)
            {
                if (calculationType == CALCULATION_TYPE_ACCRUAL)
                    editable = CTCLogic.IsCalculationEditable(db, calcHeader.Id, roles);
                else if (calculationType == CALCULATION_TYPE_PROVISIONAL)
                    editable = ProvHeaderLogic.IsProvisionalEditable(db, calculationID, roles);
                else if (calculationType == CALCULATION_TYPE_TAXRETURN)
                    editable = TRCTCLogic.IsTaxReturnEditable(db, calculationID, roles);
            }

            CalcType calcType = new CalcType()
            {
                Value = "Workbook_Attachments",
                NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
                ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
            };

            Data.Lock lockForXml = InitHelper.CopyFrom(new Data.Lock()
            {
                UserName = string.Format("{0} {1}", lockingUser.FirstName, lockingUser.LastName),
                LockInfo = isLocked ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, theLock),
                LockExpiry = LockLogic.GetLockExpiry(theLock)
            }, theLock);

            CurrentCalculation currentCalculation = InitHelper.CopyFrom(new CurrentCalculation()
            {
                Editable = editable
            }, calcHeader);
            XmlList workbookAttachments = new XmlList("wal");
            foreach (Framework.Model.Entities.WorksheetAttachment worksheetAttachment in walist)
            {
                Data.WorksheetAttachment dmWorksheetAttachment = new Data.WorksheetAttachment();

                // Each entity attachment is copied into a data-model attachment, keeping the
                // sequence order from the query.
                dmWorksheetAttachment = InitHelper.CopyFrom(dmWorksheetAttachment, worksheetAttachment);
                workbookAttachments.Add(dmWorksheetAttachment);
            }

            ColumnList columnList = new ColumnList();
            RowList rowList = new RowList();
            Data.Grid.PrintData printData = new Data.Grid.PrintData();

            RenveFenStyleList renveFenStyleList = await GlobalLogic.GetGlobalStyleList(db);
            Grid grid = new Grid() { PrintData = printData, Styles = renveFenStyleList, Columns = columnList, Rows = rowList };

            // The element order here (type, lock, calculation, attachments) is the order they
            // appear in the produced XML.
            XmlList xmlList = new XmlList("d");
            xmlList.Add(calcType);
            xmlList.Add(lockForXml);
            xmlList.Add(currentCalculation);
            xmlList.Add(workbookAttachments);

            return new GridResult(xmlList, grid);
        }
    }
}
