/*
 * Builds the grid and client data for the journal template editor, either for the global templates
 * (company ID 0) or for one company's journals. CreateJournalTemplateEditorXML loads the company,
 * the companies the user can access, all templates and the company's journals. It then lays out
 * three columns and two header rows, adds one row per template or journal, and returns a
 * GridResult with the shared data list. SaveJournalTemplateEditorXML locks the record described by
 * its lock info.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using Company = RenveFen.Framework.Model.Entities.Company;
using CompanyJournal = RenveFen.Framework.Model.Entities.CompanyJournal;
using JournalTemplate = RenveFen.Framework.Model.Entities.JournalTemplate;

namespace RenveFen.Logic
{
    public static partial class TemplateLogic
    {
        /// <summary>
        /// Shared logger for the partial class; each method pairs log.Enter with log.Leave using
        /// the token Enter returns.
        /// </summary>
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(TemplateLogic));

        //
        //  External calls
        //
        public static async Task<GridResult> CreateJournalTemplateEditorXML(IRenveFenDbContext db, int companyID, int currentUserID, params string[] roles)
        {
            var tl = log.Enter(("traceLevel","2"));
            try
            {
                Company company = await DatabaseSelector.SelectCompany(db, companyID);
                List<Company> companyList = await FetchHelper.SelectCompaniesAccessibleByUser(db, currentUserID);
                List<JournalTemplate> journalTemplateList = DatabaseSelector.SelectAllJournalTemplates(db);
                List<CompanyJournal> companyJournalList = new List<CompanyJournal>();
                // Journals are loaded only for a company that exists, so an unknown non-zero ID
                // leaves the list empty and produces no header rows or item rows.
                if (company != null)
                {
                    companyJournalList = DatabaseSelector.SelectCompanyJournalsByCompany(db, companyID);
                }

                // The same editable flag feeds the client calculation data, the item cells and the
                // delete permission on company rows.
                bool editable = IsCalculationEditable(companyID, roles);

                CurrentCalculation currentCalc = new CurrentCalculation()
                {
                    Editable = editable
                };

                //
                //  Create companies XMLList
                //
                XmlList companies = new XmlList("col");
                // Each accessible company is copied into its client Data.Company form and
                // collected under the "col" list, which goes into the top-level data.
                foreach (Company entity in companyList)
                {
                    Data.Company clientEntity = new Data.Company().CopyFrom(entity);
                    companies.Add(clientEntity);
                }

                //
                //  Create ColumnList
                //
                ColumnList columnList = new ColumnList();
                // Post-increment gives Item index 0, DR index 1 and CR index 2, the indexes later
                // looked up by name with ColumnIndex.
                int columnIndex = 0;

                columnList.AddColumn<string>(columnIndex++, "Item", 500, Column.ColumnTypes.Standard, 50, 10, readOnly: false);															// Item
                columnList.AddColumn<string>(columnIndex++, "DR", 100, Column.ColumnTypes.Standard, 50, 10);    // DR
                columnList.AddColumn<string>(columnIndex++, "CR", 100, Column.ColumnTypes.Standard, 50, 10);    // CR

                //
                //  Create RowList
                //
                RowList rowList = new RowList();
                CellList cellList = new CellList();
                int rowIndex = 0;

                //
                //  Add column headers
                //
                if (companyID == 0 || companyJournalList.Count != 0)
                {
                    // Here company is non-null whenever companyID is non-zero, since a missing
                    // company leaves companyJournalList empty and skips this block.
                    string label = companyID == 0 ? "Default - Journal Template" : $"{company.CompanyName} - Journal Template";

                    // The heading spans columnList.Count columns (3), so it runs across Item, DR
                    // and CR.
                    cellList.AddCell(columnList.ColumnIndex("Item"), label, StyleName.EntryGridHeading, columnList.Count);

                    rowList.AddRow(rowIndex++, cells: cellList, allowSelect: true, headRow: true);

                    // A fresh CellList is needed because the previous one now belongs to the first
                    // header row.
                    cellList = new CellList();
                    cellList.AddCell(columnList.ColumnIndex("DR"), "Dr", StyleName.EntryGridColumnHeadingEven);
                    cellList.AddCell(columnList.ColumnIndex("CR"), "Cr", StyleName.EntryGridColumnHeadingEven);

                    rowList.AddRow(rowIndex++, cells: cellList, allowSelect: true, headRow: true);
                }

                //
                //  Add add template to global table
                //
                if (companyID == 0)
                {
                    // With company ID 0 the rows come from the global templates, and the company
                    // journal list is not used.
                    foreach (JournalTemplate entity in journalTemplateList)
                    {
                        cellList = new CellList();                        
                        // The template ID is cast to long to match the cell key parameter, and
                        // !editable is passed only on the Item cell.
                        cellList.AddCell(columnList.ColumnIndex("Item"), entity.Description, null, null, null, CellType.JournalTemplateEditorItemHeading, (long)entity.JournalTemplateID, !editable);
                        cellList.AddCell(columnList.ColumnIndex("DR"), entity.DRDisplayText, null, null, null, CellType.JournalTemplateEditorAccountDR, (long)entity.JournalTemplateID);
                        cellList.AddCell(columnList.ColumnIndex("CR"), entity.CRDisplayText, null, null, null, CellType.JournalTemplateEditorAccountCR, (long)entity.JournalTemplateID);

                        Data.JournalTemplate clientEntity = new Data.JournalTemplate().CopyFrom(entity);
                        // Each row carries a child "d" list holding the client copy of its
                        // template, with no add/delete entry.
                        XmlList data = new XmlList("d") { clientEntity };

                        rowList.AddRow(rowIndex++, cells: cellList, allowSelect: true, children: new[] { data });
                    }
                }
                else
                {

                    //
                    //  Add rows
                    //
                    foreach (CompanyJournal entity in companyJournalList)
                    {
                        cellList = new CellList();
                        cellList.AddCell(columnList.ColumnIndex("Item"), entity.Description, null, null, null, CellType.JournalTemplateEditorItemHeading, entity.CompanyJournalID, !editable);
                        cellList.AddCell(columnList.ColumnIndex("DR"), entity.DRDisplayText, null, null, null, CellType.JournalTemplateEditorAccountDR, entity.CompanyJournalID);
                        cellList.AddCell(columnList.ColumnIndex("CR"), entity.CRDisplayText, null, null, null, CellType.JournalTemplateEditorAccountCR, entity.CompanyJournalID);

                        // Company journal rows, unlike global template rows, carry an AddDelete
                        // entry whose Delete flag equals editable.
                        AddDelete addDelete = new AddDelete()
                        {
                            Delete = editable
                        };

                        Data.CompanyJournal clientEntity = new Data.CompanyJournal().CopyFrom(entity);
                        XmlList data = new XmlList("d") { addDelete, clientEntity };

                        rowList.AddRow(rowIndex++, cells: cellList, allowSelect: true, children: new[] { data });
                    }

                }
                // Columns and rows are sorted by the indexes assigned above before the grid is
                // assembled.
                columnList.Sort();
                rowList.Sort();

                // Printing repeats one heading column (Item) and two heading rows, matching the
                // title row and the Dr/Cr row added when headers are present.
                PrintData printData = new PrintData
                {
                    HeadingColumns = 1,
                    HeadingRows = 2
                };
                var styles = await GlobalLogic.GetGlobalStyleList(db);

                // The top-level data holds the calculation editability and the accessible
                // companies, while per-row entities travel in the row children.
                XmlList xmlData = new XmlList("d") { currentCalc, companies };
                Grid grid = new Grid { PrintData = printData, Styles = styles, Columns = columnList, Rows = rowList };
                GridResult gridResult = new GridResult(xmlData, grid);
                log.Leave(tl, new string[] { null }, gridResult);
                return gridResult;
            }
            catch (Exception exception)
            {
                // The exception is logged on exit and rethrown with its original stack.
                log.Leave(tl, new[] { "$exception" }, exception);
                throw;
            }
        }

        public static async Task SaveJournalTemplateEditorXML(IRenveFenDbContext db, LockInfo lockInfo, int companyID)
        {
            var tl = log.Enter(("traceLevel", "2"));
            try
            {
                // The lock call is awaited, so any failure reaches the catch block, which logs it
                // and rethrows it to the caller.
                await Global.LockLogic.LockRecord(db, lockInfo);

            }
            catch (Exception exception)
            {
                log.Leave(tl, new[] { "$exception" }, exception);
                throw;
            }
            finally
            {
                // This Leave runs on every exit path, including after the catch block has logged
                // an exception.
                log.Leave(tl);
            }
        }

    }
}
