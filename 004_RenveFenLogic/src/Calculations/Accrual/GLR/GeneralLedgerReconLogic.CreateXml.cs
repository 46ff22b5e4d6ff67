/*
 * Builds the data trees and grids for two GL reconciliation screens. Both methods follow the same
 * pattern: load the related headers, ask TryGetLock for the edit lock, read the lock holder's
 * user, and allow editing only when the lock result's first item is true and IsCalculationEditable
 * agrees. CreateGLRMappingXML returns an empty grid. All of its content sits in the data list:
 * each GLR item carries the DISBS and DDT entries its mappings point to, and the entries that stay
 * unmatched go to separate lists. CreateGeneralLedgerReconXml adds calculation options,
 * currencies, schemas and workbook mapping data, then fills a grid with a header row, one row per
 * GLR item and two rows per journal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.CalcOptions;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Logic.Global;
using RenveFen.Utilities;

namespace RenveFen.Logic.Calculations.Accrual.GLR
{
    public static partial class GeneralLedgerReconLogic
    {
        /// <summary>
        /// Builds the mapping screen for one GLR header and one calculation. The returned grid has
        /// empty columns, rows, print data and styles, so the client gets everything from the data
        /// list.
        /// </summary>
        public static async Task<GridResult> CreateGLRMappingXML(IRenveFenDbContext db, int glrHeaderID, 
            int calcHeaderID, LockInfo lockInfo, string[] roles)
        {
            // The company comes from the GLR header, while the period and year follow the calc
            // header: calc header, then its tax period, then that period's tax year.
            GLRHeader glrHeader = DatabaseSelector.SelectGLRHeader(db, glrHeaderID);              
            CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeader(db, calcHeaderID);
            RenveFen.Framework.Model.Entities.TaxPeriod taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, calcHeader.TaxPeriodId);
            RenveFen.Framework.Model.Entities.TaxYear taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);
            RenveFen.Framework.Model.Entities.Company company = await DatabaseSelector.SelectCompany(db, glrHeader.CompanyID);

            // Select the DDT and DISBS items to map
            Tuple<List<DISBSItem>, List<DDTItem>> disbsddtItems = await FetchHelper.SelectDISBSGLRItemsToMap(
                db, calcHeaderID, glrHeader.SplitDeferredTaxMappings);

            // All mappings of the header are loaded once and then filtered per GLR item inside the
            // loop below.
            List<GLRItem> glrItems = DatabaseSelector.SelectGLRItems(db, glrHeaderID);
            List<GLRMapping> glrMappings = DatabaseSelector.SelectGLRMappings(db, glrHeaderID);
            CalculationState calcState = DatabaseSelector.SelectCalculationState(db, calcHeader.CalculationStateId);

            // This stays false unless the lock result allows editing and IsCalculationEditable
            // then returns true for the roles given.
            bool isEditable = false;

            bool hasEditLockExpired;
            // The first item is stored as hasEditLockExpired. When it is true, the editable check
            // runs and no lock text is shown. When it is false, the screen stays read-only and
            // shows the lock details.
            Tuple<bool, RenveFen.Framework.Model.Entities.Lock> lockResult = await AccessLogic.TryGetLock(db, lockInfo);
            
            hasEditLockExpired = lockResult.Item1;
            RenveFen.Framework.Model.Entities.Lock editLock = lockResult.Item2;

            // editLock is dereferenced without a check, so TryGetLock must return a lock object in
            // both outcomes; its creator is the name shown in the lock panel.
            RenveFen.Framework.Model.Entities.User lockUser = await DatabaseSelector.SelectUser(db, editLock.CreatedByUserID);

            if (hasEditLockExpired)
            {
                isEditable = IsCalculationEditable(db, calcHeader.Id, roles);                   
            }
        
            // The three number formats are awaited one after another while the object is built.
            CalcType calcTypeObj = new CalcType
                                    {
                                        Value = "GL_Recon_Mapping",
                                        NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                                        PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
                                        ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
                                    };

            RenveFen.Data.Lock lockObj = new RenveFen.Data.Lock();
            lockObj.UserName = $"{lockUser.FirstName} {lockUser.LastName}";

            // The lock description is blank when the caller may edit and filled by GetLockInfo
            // otherwise.
            lockObj.LockInfo = hasEditLockExpired ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, editLock);

            lockObj.LockExpiry = LockLogic.GetLockExpiry(editLock);

            
            
            // Copy Info
            //------------------------------------------------------------------
            RenveFen.Data.Lock lockDataObj = InitHelper.CopyFrom(lockObj, editLock);
                        
            // The Editable flag here is isEditable, so a calculation whose lock result is false is
            // reported as not editable even when the roles would allow it.
            CurrentCalculation calcDataObj = InitHelper.CopyFrom(new CurrentCalculation
            {
                StateName = calcState.StateName, Editable = isEditable
            }, 
                calcHeader);

            RenveFen.Data.TaxPeriod taxPeriodDataObj = InitHelper.CopyFrom(new RenveFen.Data.TaxPeriod(), taxPeriod);

            RenveFen.Data.TaxYear taxYearDataObj = InitHelper.CopyFrom(new RenveFen.Data.TaxYear(), taxYear);

            RenveFen.Data.Company companyDataObj = InitHelper.CopyFrom(new RenveFen.Data.Company(), company);

            // Both candidate lists are copied because matched entries are removed from them below.
            // Whatever remains becomes the unmapped dropdown lists, and the tuple's own lists keep
            // everything fetched.
            List<DISBSItem> disbsItems = new List<DISBSItem>(disbsddtItems.Item1);

            List<DDTItem> ddtItems = new List<DDTItem>(disbsddtItems.Item2);

            // Root list with one entry per GLR item, each carrying a child list of its mapped
            // DISBS and DDT entries.
            XmlList glrMappingXml = new XmlList("glrl");

            // Process the glr items and include the mappings
            foreach (GLRItem glrItem in glrItems)
            {
                GLRInfo glrDataObj = InitHelper.CopyFrom(new GLRInfo(), glrItem);

                // Built for each item even when it has no mappings, so the client finds an empty
                // "mil" list rather than none.
                XmlList glrMapping = new XmlList("mil");

                // Only the mappings whose GLR item is this one; an item with none skips straight
                // to adding its empty list.
                List<GLRMapping> newGLRMappings = EnumerableFilter.FilterByGLRItem(glrMappings, glrItem.GLRItemID);

                if (newGLRMappings.Count > 0)
                {
                    // Remove the mapped disbs and ddt items from the remaining items
                    foreach (GLRMapping glrMappingObj in newGLRMappings)
                    {
                        // The first DISBS candidate with the mapping's DISBSItemID is taken. A
                        // mapping whose id matches no remaining candidate adds nothing, for
                        // example when an earlier mapping has already claimed that entry.
                        foreach (DISBSItem disbsObj in disbsItems)
                        {
                            if (disbsObj.DISBSItemID == glrMappingObj.DISBSItemID)
                            {
                                // The break right after Remove is required, because continuing the
                                // foreach over a list that has just changed would throw an
                                // InvalidOperationException.
                                disbsItems.Remove(disbsObj);

                                // Display text joins group and item names. For example, group
                                // "Assets" and item "Cash" give "Assets - Cash".
                                string displayText = $"{disbsObj.CalculationGroup.DisplayText} - " +
                                                     $"{disbsObj.CalculationItem.DisplayText}";

                                // Mapped entries carry the GLRMappingID as their ID, while the
                                // leftover lists below carry the DISBS or DDT item ID. The
                                // "##=##disbs" suffix marks the kind, so "Assets - Cash" becomes
                                // "Assets - Cash##=##disbs".
                                MapInfo mapObj = new MapInfo
                                {
                                    ID = glrMappingObj.GLRMappingID,
                                    Name = displayText + "##=##disbs"
                                };

                                glrMapping.Add(mapObj);

                                break;
                            }
                        }

                        // The same mapping is then checked against the DDT candidates, so one
                        // mapping can add both a DISBS and a DDT entry if both of its IDs match.
                        foreach (DDTItem ddtObj in ddtItems)
                        {
                            if (ddtObj.DDTItemID == glrMappingObj.DDTItemID)
                            {
                                // Removed before the break for the same reason as the DISBS loop:
                                // the enumeration must not continue after the list changes.
                                ddtItems.Remove(ddtObj);
                                
                                string displayText = $"{ddtObj.CalculationGroup.DisplayText} - " +
                                                     $"{ddtObj.CalculationItem.DisplayText}";

                                // As with DISBS, the ID is the mapping's ID and the suffix
                                // "##=##ddt" tells the client which kind it is.
                                MapInfo mapObj = new MapInfo
                                {
                                    ID = glrMappingObj.GLRMappingID,
                                    Name = displayText + "##=##ddt"
                                };

                                glrMapping.Add(mapObj);

                                break;
                            }
                        }
                    }
                }

                // The mapping list is attached under the item's info object before the item goes
                // into the root list.
                glrDataObj.Children.Add(glrMapping);

                glrMappingXml.Add(glrDataObj);
            }

            // Create a mapping name for the remaining disbs and ddt items so we can load the
            // data into the edit dropdowns
            XmlList disbsXml = new XmlList("disbsil");

            // Only DISBS entries that no mapping claimed reach this point; their ID is the
            // DISBSItemID, for use when a new mapping is made.
            foreach (DISBSItem disbsObj in disbsItems)
            {
                string displayText = $"{disbsObj.CalculationGroup.DisplayText} - " +
                                     $"{disbsObj.CalculationItem.DisplayText}";

                MapInfo mapObj = new MapInfo
                {
                    ID = disbsObj.DISBSItemID,
                    Name = displayText + "##=##disbs"
                };

                disbsXml.Add(mapObj);
            }

            // Unclaimed DDT entries, built the same way with their DDTItemID and the "##=##ddt"
            // suffix.
            XmlList ddtXml = new XmlList("ddtil");

            foreach (DDTItem ddtObj in ddtItems)
            {
                string displayText = $"{ddtObj.CalculationGroup.DisplayText} - " +
                         $"{ddtObj.CalculationItem.DisplayText}";

                MapInfo mapObj = new MapInfo
                {
                    ID = ddtObj.DDTItemID,
                    Name = displayText + "##=##ddt"
                };

                ddtXml.Add(mapObj);
            }

            // Columns, rows, print data and styles are left empty; this screen is driven by the
            // data list alone.
            var columns = new ColumnList();

            var rows = new RowList();

            var printData = new PrintData();

            var renveFenStyles = new RenveFenStyleList();
                            
            // The order here is the order in which the items are added under "d".
            XmlList data = new XmlList("d")
                                {
                                    calcTypeObj,
                                    lockDataObj,
                                    calcDataObj,
                                    taxPeriodDataObj,
                                    taxYearDataObj,
                                    companyDataObj,
                                    disbsXml,
                                    ddtXml,
                                    glrMappingXml                                        
                                };

            var grid = new Grid
            {
                PrintData = printData,
                Styles = renveFenStyles,
                Columns = columns,
                Rows = rows
            };
        
            // The data list and the empty grid are returned together.
            var gridResult = new GridResult(data, grid);

            return gridResult;
        }

        /// <summary>
        /// Builds the GL reconciliation screen: one row per GLR item in its Sequence order, then each journal of the
        /// header as a debit row and a credit row. The column keys are those the GLRecon comments read (CommentsLogic.GetCommentItemValue.cs:
        /// -702 OriginalAmount .. -706 DifferenceAmount), the column names those the client and BuildQuickAccessFields read;
        /// the amounts shown are the item's stored ones (FC ones when showFunctionalCurrency), as CalculateGLR stores them.
        /// No total row: the header's DifferenceTotal counts mapped items only, so it is no plain sum of a column. What
        /// export would change is given nowhere, so it changes nothing here.
        /// </summary>
        internal static async Task<GridResult> CreateGeneralLedgerReconXml(IRenveFenDbContext db, int companyId, int taxPeriodId,
            bool export, bool showFunctionalCurrency, LockInfo lockInfo, string[] roles)
        {
            // The GLR header is found by company and period, but the calc header by period alone.
            GLRHeader glrHeader = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, companyId, taxPeriodId);
            CalcHeader calcHeader = await DatabaseSelector.SelectCalcHeaderByTaxPeriod(db, taxPeriodId);
            RenveFen.Framework.Model.Entities.Company company = await DatabaseSelector.SelectCompany(db, companyId);
            RenveFen.Framework.Model.Entities.TaxPeriod taxPeriod = await DatabaseSelector.SelectTaxPeriod(db, taxPeriodId);
            RenveFen.Framework.Model.Entities.TaxYear taxYear = DatabaseSelector.SelectTaxYear(db, taxPeriod.TaxYearID);
            CalculationState calcState = DatabaseSelector.SelectCalculationState(db, calcHeader.CalculationStateId);
            // Used both for the "gl" list and for GroupsAvailable, which is true when at least one
            // group exists.
            List<RenveFen.Framework.Model.Entities.Group> groups = await FetchHelper.SelectGroupsByCompany(db, companyId);

            List<GLRItem> glrItems = DatabaseSelector.SelectGLRItems(db, glrHeader.GLRHeaderID);
            // Journals are ordered by ascending GLRJournalID, so their row order below follows
            // that ID.
            List<GLRJournal> glrJournals = DatabaseSelector.SelectGLRJournals(db, glrHeader.GLRHeaderID).OrderBy(j => j.GLRJournalID).ToList();

            // Local and functional currency are both resolved at the period end date. AllowFC
            // later needs them to differ and isNext to be true.
            RenveFen.Framework.Model.Entities.CompanyCurrency lc = FetchHelper.SelectLC(db, companyId, taxPeriod.EndDate);
            RenveFen.Framework.Model.Entities.Currency lcCurrency = DatabaseSelector.SelectCurrency(db, lc.CurrencyID);
            RenveFen.Framework.Model.Entities.CompanyCurrency fc = FetchHelper.SelectFC(db, companyId, taxPeriod.EndDate);
            RenveFen.Framework.Model.Entities.Currency fcCurrency = DatabaseSelector.SelectCurrency(db, fc.CurrencyID);
            // isNext is checked against the period start date and sets NewFCValid in both the
            // options and the current-calculation object.
            bool isNext = await ManagerLogic.IsFCValid(db, taxPeriod.StartDate);

            // CBC needs both the date check on the calculation's creation date and the company's
            // UseCBC flag.
            bool enableCBC = await ManagerLogic.IsCBCValid(db, calcHeader.DateCreated) && company.UseCBC;
            RenveFen.Framework.Model.Entities.Group groupCBC = DatabaseSelector.SelectGroupForCBC(db);
            // Royalty data counts as present when any income category of the calculation has
            // IsRefined set, whether true or false.
            bool enableRoyalty = FetchHelper.SelectIncomeCategoriesByCalculation(db, calcHeader.Id).Any(cic => cic.IsRefined.HasValue);
            bool royaltyAvailable = await ManagerLogic.IsRoyaltyValid(db, calcHeader.DateCreated) && company.UseRoyalty;
            // TBAvailable below treats a trial balance whose CreatedByUserID is 0 as absent.
            RenveFen.Framework.Model.Entities.MergedReport mergedReport = await DatabaseSelector.SelectLatestTrialBalanceByCalculationTypeAndID(db, "TP", taxPeriodId);

            // The workbook mappings of the period ("wml") and the cells of its hidden mapping sheet ("wcl"), which the
            // screen's map, un-map and double-click read, built as CfcData.GetCfcGridResult.cs builds them.
            RenderedWorkbookContainer container = await WorkbookCacheHelper.GetRenderedWorkbookByCalculationTypeAndIdAsync(db, "TP", taxPeriodId, lockInfo.UserID);
            // These worksheet mappings and the used rows of the hidden mapping sheet feed the
            // "wml" and "wcl" lists further down.
            List<RenveFen.Framework.Model.Entities.WorksheetMapping> worksheetMappings = DatabaseSelector.SelectWorksheetMappingsByCalculationTypeAndID(db, "TP", taxPeriodId);
            var usedRows = WorkbookUtils.GetUsedRows(WorkbookUtils.GetHiddenMappingWorksheet(container.RenderedWorkbook));

            bool editable = false;
            // A calculation in the "Locked" state is shown as rolled back and blocks cell edits,
            // even for a user who holds the lock.
            bool locked = calcState.StateName == "Locked";
            Tuple<bool, RenveFen.Framework.Model.Entities.Lock> lockResult = await AccessLogic.TryGetLock(db, lockInfo);
            RenveFen.Framework.Model.Entities.Lock editLock = lockResult.Item2;
            // As in the mapping screen, the lock returned by TryGetLock is dereferenced for its
            // creator whether or not the caller may edit.
            RenveFen.Framework.Model.Entities.User lockUser = await DatabaseSelector.SelectUser(db, editLock.CreatedByUserID);
            if (lockResult.Item1)
            {
                editable = IsCalculationEditable(db, calcHeader.Id, roles);
            }
            // editable reflects lock and roles; canEdit also requires the state not to be Locked.
            // For example, lock held, roles allowed and state Locked give editable true and
            // canEdit false, so cells are read-only while Swap and the options' Editable stay
            // true.
            bool canEdit = editable && !locked;

            // The value the client shows as its calculation type (export file name); given nowhere, named after the
            // mapping screen's "GL_Recon_Mapping".
            CalcType calcTypeObj = new CalcType
            {
                Value = "GL_Recon",
                NumberFormat = await GlobalLogic.CreateNumberFormat(db),
                PercentageFormat = await GlobalLogic.CreatePercentageFormat(db),
                ExchangeRateFormat = await GlobalLogic.CreateExchangeRateFormat(db)
            };

            // The lock text is empty when the caller may edit and comes from GetLockInfo
            // otherwise.
            RenveFen.Data.Lock lockObj = new RenveFen.Data.Lock
            {
                UserName = $"{lockUser.FirstName} {lockUser.LastName}",
                LockInfo = lockResult.Item1 ? string.Empty : await RenveFen.Logic.Global.LockLogic.GetLockInfo(db, editLock),
                LockExpiry = LockLogic.GetLockExpiry(editLock)
            };
            RenveFen.Data.Lock lockDataObj = InitHelper.CopyFrom(lockObj, editLock);

            // MappingRequired uses &&, so AllMapped is only awaited when the GLR header's ID is
            // not 0; a header with ID 0 gives false here and false for GLRAvailable.
            MappingCalcOptions calcOptions = new MappingCalcOptions
            {
                Editable = editable,
                Title = $"GL Recon - [{company.CompanyName} - {taxPeriod.Description}]",
                State = calcState.StateName,
                RolledBack = locked,
                NewFCValid = isNext,
                AllowFC = lcCurrency.CurrencyID != fcCurrency.CurrencyID && isNext,
                GLRAvailable = glrHeader.GLRHeaderID != 0,
                CBCAvailable = enableCBC,
                TBAvailable = mergedReport.CreatedByUserID != 0,
                AllowRoyalty = royaltyAvailable,
                RoyaltyAvailable = royaltyAvailable && enableRoyalty,
                GroupsAvailable = groups.Count > 0,
                GroupCBCAvailable = groupCBC.GroupID != 0,
                IncludeReviewStage = company.IncludeReviewStage,
                MappingRequired = glrHeader.GLRHeaderID != 0 && !await AllMapped(db, glrHeader.GLRHeaderID, calcHeader.Id)
            };

            // The flags copied here match those in calcOptions, so both objects report the same
            // editability and rolled-back state.
            CurrentCalculation calcDataObj = InitHelper.CopyFrom(new CurrentCalculation
            {
                StateName = calcState.StateName,
                Editable = editable,
                NewFCValid = isNext,
                RolledBack = locked,
                CBCAvailable = enableCBC
            }, calcHeader);
            RenveFen.Data.TaxPeriod taxPeriodDataObj = InitHelper.CopyFrom(new RenveFen.Data.TaxPeriod(), taxPeriod);
            RenveFen.Data.TaxYear taxYearDataObj = InitHelper.CopyFrom(new RenveFen.Data.TaxYear(), taxYear);
            RenveFen.Data.Company companyDataObj = InitHelper.CopyFrom(new RenveFen.Data.Company(), company);
            RenveFen.Data.GLR glrDataObj = InitHelper.CopyFrom(new RenveFen.Data.GLR(), glrHeader);
            RenveFen.Data.Currency lcDataObj = InitHelper.CopyFrom(new RenveFen.Data.LocalCurrency(), lcCurrency);
            RenveFen.Data.Currency fcDataObj = InitHelper.CopyFrom(new RenveFen.Data.FunctionalCurrency(), fcCurrency);

            // One group entry per company group, in the order FetchHelper returned them.
            XmlList groupsXml = new XmlList("gl");
            foreach (RenveFen.Framework.Model.Entities.Group g in groups)
            {
                groupsXml.Add(InitHelper.CopyFrom(new RenveFen.Data.Group(), g));
            }

            // The additional-data schemas under the keys the client reads ("accounts", "journalsCredit",
            // "journalsDebit"), from the reference codes the journal quick-access update reads; a schema not stored is
            // left out, as the client treats a missing key as no schema.
            XmlList schemaXml = new XmlList("schemaData");
            // Each pair maps a client key to the reference code read for it, for example
            // "accounts" read from "AccountJsonSchemaData".
            foreach (var schema in new[]
            {
                Tuple.Create("accounts", "AccountJsonSchemaData"),
                Tuple.Create("journalsCredit", "JournalJsonSchemaDataCredit"),
                Tuple.Create("journalsDebit", "JournalJsonSchemaDataDebit")
            })
            {
                string encodedSchema = await ManagerLogic.GetReferenceCodeValue(db, schema.Item2);
                // A null or empty reference value adds no entry, so the "schemaData" list may hold
                // anywhere from none to three schemas.
                if (!string.IsNullOrEmpty(encodedSchema))
                {
                    schemaXml.Add(new SchemaData { Key = schema.Item1, EncodedSchemaData = encodedSchema });
                }
            }

            XmlList worksheetCellsXml = new XmlList("wcl");
            // Only used rows of the hidden mapping sheet that IsSpecialRowEmpty rejects are sent
            // as cells.
            foreach (DevExpress.Spreadsheet.CellRange row in usedRows.Where(r => !WorkbookUtils.IsSpecialRowEmpty(r)))
            {
                worksheetCellsXml.Add(new RenveFen.Data.WorksheetCell().CopyFrom(row));
            }

            XmlList worksheetMappingsXml = new XmlList("wml");
            foreach (RenveFen.Framework.Model.Entities.WorksheetMapping wsm in worksheetMappings)
            {
                worksheetMappingsXml.Add(InitHelper.CopyFrom(new RenveFen.Data.WorksheetMapping(), wsm));
            }

            ColumnList columns = new ColumnList();
            // col++ gives the seven columns indexes 0 to 6, from AccountNumber at 0 to Difference
            // at 6. The amount columns are keyed by property name, so the ColumnIndex(nameof(...))
            // lookups below find them.
            int col = 0;
            columns.AddColumn<string>(col++, "AccountNumber", 100, Column.ColumnTypes.Normal, 50, 10);
            columns.AddColumn<string>(col++, "Description", 300, Column.ColumnTypes.Normal, 50, 10);
            columns.AddColumn<decimal>(col++, nameof(GLRItem.OriginalAmount), 100, Column.ColumnTypes.Normal, 50, 10);
            columns.AddColumn<decimal>(col++, nameof(GLRItem.JournalAmount), 100, Column.ColumnTypes.Normal, 50, 10);
            columns.AddColumn<decimal>(col++, nameof(GLRItem.CurrentAmount), 100, Column.ColumnTypes.Normal, 50, 10);
            columns.AddColumn<decimal>(col++, nameof(GLRItem.RenveFenAmount), 100, Column.ColumnTypes.Normal, 50, 10);
            columns.AddColumn<decimal>(col++, "Difference", 100, Column.ColumnTypes.Normal, 50, 10);

            RowList rows = new RowList();
            // Row 0 is the frozen header. Items take 1 to N and journals follow. With three items
            // and two journals, the journal rows are 4 to 7.
            int rowIndex = 0;

            CellList cells = new CellList();
            cells.AddCell<string>(columns.ColumnIndex("AccountNumber"), "Account", StyleName.ColumnHeading);
            cells.AddCell<string>(columns.ColumnIndex("Description"), "Description", StyleName.ColumnHeading);
            // Only the five amount headers carry a ColumnHeader tag with a negative key. The
            // account and description headers have no tag.
            cells.AddCell<string>(columns.ColumnIndex(nameof(GLRItem.OriginalAmount)), "Original", StyleName.ColumnHeading, tagType: CellType.ColumnHeader, tagValue: -702);
            cells.AddCell<string>(columns.ColumnIndex(nameof(GLRItem.JournalAmount)), "Journals", StyleName.ColumnHeading, tagType: CellType.ColumnHeader, tagValue: -703);
            cells.AddCell<string>(columns.ColumnIndex(nameof(GLRItem.CurrentAmount)), "Current", StyleName.ColumnHeading, tagType: CellType.ColumnHeader, tagValue: -704);
            cells.AddCell<string>(columns.ColumnIndex(nameof(GLRItem.RenveFenAmount)), "RenveFen", StyleName.ColumnHeading, tagType: CellType.ColumnHeader, tagValue: -705);
            cells.AddCell<string>(columns.ColumnIndex("Difference"), "Difference", StyleName.ColumnHeading, tagType: CellType.ColumnHeader, tagValue: -706);
            rows.AddRow(rowIndex++, frozen: true, cells: cells);

            // One style is shared by every user-editable cell of the item and journal rows, so all
            // of them switch together with canEdit.
            StyleName editStyle = canEdit ? StyleName.Editable : StyleName.Uneditable;

            // Item rows: the cell types are those the client posts back (DiamondControl account number, Textbox
            // description, Currency for OriginalAmount and RenveFenAmount); CTC/UpdateListOfCellValues routes DiamondControl
            // to UpdateGlrAccountNumber (AccountNumber) and Currency to UpdateGLROriginalValue ((FC)OriginalAmount) and
            // UpdateGLRCapturedValue ((FC)CapturedAmount), not Textbox.
            // The client's mapping, select-from-map and double-click paths also read the Currency-tagged amount cells.
            // The other amounts are computed by CalculateGLR and shown read-only.
            for (int i = 0; i < glrItems.Count; i++)
            {
                GLRItem item = glrItems[i];

                cells = new CellList();
                cells.AddCell<string>(columns.ColumnIndex("AccountNumber"), item.AccountNumber, editStyle, tagType: CellType.DiamondControl, tagValue: item.GLRItemID, readOnly: !canEdit);
                cells.AddCell<string>(columns.ColumnIndex("Description"), item.Description, editStyle, tagType: CellType.Textbox, tagValue: item.GLRItemID, readOnly: !canEdit);
                // Original and current amounts are used as they are, while journal, RenveFen and
                // difference amounts go through GetValueOrDefault, so a null among them is shown
                // as 0.
                cells.AddCell<decimal>(columns.ColumnIndex(nameof(GLRItem.OriginalAmount)), showFunctionalCurrency ? item.FCOriginalAmount : item.OriginalAmount, editStyle, tagType: CellType.Currency, tagValue: item.GLRItemID, readOnly: !canEdit);
                cells.AddCell<decimal>(columns.ColumnIndex(nameof(GLRItem.JournalAmount)), (showFunctionalCurrency ? item.FCJournalAmount : item.JournalAmount).GetValueOrDefault(), StyleName.Computed, tagType: CellType.CalculatedCell, tagValue: item.GLRItemID);
                cells.AddCell<decimal>(columns.ColumnIndex(nameof(GLRItem.CurrentAmount)), showFunctionalCurrency ? item.FCCurrentAmount : item.CurrentAmount, StyleName.Computed, tagType: CellType.CalculatedCell, tagValue: item.GLRItemID);
                cells.AddCell<decimal>(columns.ColumnIndex(nameof(GLRItem.RenveFenAmount)), (showFunctionalCurrency ? item.FCRenveFenAmount : item.RenveFenAmount).GetValueOrDefault(), editStyle, tagType: CellType.Currency, tagValue: item.GLRItemID, readOnly: !canEdit);
                cells.AddCell<decimal>(columns.ColumnIndex("Difference"), (showFunctionalCurrency ? item.FCDifferenceAmount : item.DifferenceAmount).GetValueOrDefault(), StyleName.Computed, tagType: CellType.CalculatedCell, tagValue: item.GLRItemID);

                // The info object's RenveFenAmount is set to the local-currency value, with null
                // turned into 0, even when the grid shows functional-currency amounts.
                GLRInfo glrInfo = InitHelper.CopyFrom(new GLRInfo(), item);
                glrInfo.RenveFenAmount = item.RenveFenAmount.GetValueOrDefault();

                // The move flags depend on the position in the list. With three items, the first
                // gets Up false and Down true, and the last gets Up true and Down false.
                XmlList itemData = new XmlList("d")
                {
                    glrInfo,
                    new AddDelete { Delete = canEdit },
                    new Move { Up = i > 0, Down = i < glrItems.Count - 1 }
                };

                // Item rows carry the GLR item ID and Sequence; the journal rows below carry
                // neither.
                rows.AddRow(rowIndex++, readOnly: !canEdit, calculationItemID: item.GLRItemID, calculationItemSequence: item.Sequence, cells: cells, children: itemData);
            }

            // Journal rows, after the items since a journal names two items (its debit and its credit one): per journal a
            // debit row then a credit row, the pair the client's journal posting reads, each showing its item's account
            // and the journal's value (FC value when showFunctionalCurrency), posted back as a PlainNumber, which
            // CTC/UpdateListOfCellValues routes to UpdateGLRJournalValue (it stores Value only, so the
            // FC cell is read-only); the rows carry the journal's id, which the delete, swap and additional-data routes take.
            // Swap follows the calculation's editability alone, as the client keeps Swap on a rolled-back screen.
            foreach (GLRJournal journal in glrJournals)
            {
                // Each journal yields two rows, the debit row first and the credit row second,
                // both built from the same journal values.
                foreach (bool debit in new[] { true, false })
                {
                    // The account may be null, in which case the null-conditional reads leave the
                    // account number and description cells null.
                    GLRItem account = debit ? journal.DRItem : journal.CRItem;

                    cells = new CellList();
                    cells.AddCell<string>(columns.ColumnIndex("AccountNumber"), account?.AccountNumber, StyleName.Uneditable);
                    cells.AddCell<string>(columns.ColumnIndex("Description"), account?.Description, StyleName.Uneditable);
                    // Journal rows fill only account, description and journal amount. The amount
                    // is read-only when edits are blocked or when the FC value is shown.
                    cells.AddCell<decimal>(columns.ColumnIndex(nameof(GLRItem.JournalAmount)), showFunctionalCurrency ? journal.FCValue : journal.Value, editStyle, tagType: CellType.PlainNumber, tagValue: journal.GLRJournalID, readOnly: !canEdit || showFunctionalCurrency);

                    GLRJournalInfo journalInfo = new GLRJournalInfo
                    {
                        // The client's Post Journals (GLRControl.CellValueAndJournalPosting.cs GetJournals) reads this as an item ID.
                        ID = journal.GLRJournalID,
                        Value = journal.Value,
                        FCValue = journal.FCValue,
                        AccountNumber = account?.AccountNumber,
                        Debit = debit,
                        Swap = journal.Swap,
                        AdditionalDataCredit = journal.AdditionalDataCredit,
                        AdditionalDataDebit = journal.AdditionalDataDebit
                    };

                    // Swap follows editable rather than canEdit, so it stays on for a Locked state
                    // while Delete turns off.
                    XmlList journalData = new XmlList("d")
                    {
                        journalInfo,
                        new AddDelete { Delete = canEdit },
                        new Move { Swap = editable }
                    };

                    // The row is read-only unless canEdit; unlike item rows it has no calculation
                    // item ID or sequence.
                    rows.AddRow(rowIndex++, readOnly: !canEdit, cells: cells, children: journalData);
                }
            }

            // Both lists are sorted only after every row and column has been added.
            columns.Sort();
            rows.Sort();

            // Printing is landscape, repeating the first two columns (account and description) and
            // the header row on each page.
            var printData = new PrintData
            {
                Landscape = true,
                HeadingColumns = 2,
                HeadingRows = 1
            };

            // Everything the client reads besides the grid goes under "d" in this order, including
            // the workbook cells and mappings built above.
            XmlList data = new XmlList("d")
            {
                calcTypeObj,
                lockDataObj,
                calcOptions,
                calcDataObj,
                taxPeriodDataObj,
                taxYearDataObj,
                companyDataObj,
                groupsXml,
                glrDataObj,
                lcDataObj,
                fcDataObj,
                schemaXml,
                worksheetCellsXml,
                worksheetMappingsXml
            };

            // Unlike the mapping screen, this grid takes its styles from the global style list.
            var grid = new Grid
            {
                PrintData = printData,
                Styles = await GlobalLogic.GetGlobalStyleList(db),
                Columns = columns,
                Rows = rows
            };

            return new GridResult(data, grid);
        }
    }
}
