/*
 * Builds the data behind two template editor screens as grids. Each method loads entities through
 * DatabaseSelector or FetchHelper, builds a ColumnList, RowList and PrintData, and fetches the
 * global style list. It then returns a GridResult that pairs an XmlList payload tagged "d" with a
 * Grid built from those same parts. The calculation editor fills group and item rows only for the
 * default view, where companyID is 0, and only when a template is chosen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Utilities;
using CalculationTemplate = RenveFen.Framework.Model.Entities.CalculationTemplate;
using ClassifierTemplate = RenveFen.Framework.Model.Entities.ClassifierTemplate;
using Company = RenveFen.Framework.Model.Entities.Company;
using Template = RenveFen.Framework.Model.Entities.Template;
using TemplateGroup = RenveFen.Framework.Model.Entities.TemplateGroup;
using TemplateItem = RenveFen.Framework.Model.Entities.TemplateItem;

namespace RenveFen.Logic {
    public static partial class TemplateLogic {
        /// <summary>
        /// Builds the classifier editor grid: one frozen, 200-wide Item column, one heading row and
        /// one heading column, and the global styles. Its XmlList payload holds only the column and
        /// row lists.
        /// </summary>
        public static async Task<GridResult> CreateClassifierTemplateEditorXML(IRenveFenDbContext db, int classifierReportID = 0, params string[] roles) {

            ColumnList columns = new ColumnList();
            RowList rows = new RowList();
            PrintData printData = new PrintData();
            {
                columns.AddColumn<string>(0, "Item", 200, frozen: true);

                List<ClassifierTemplate> clsReports = new List<ClassifierTemplate>();
                clsReports = await DatabaseSelector.SelectAllClassifierTemplates(db);

                printData.HeadingColumns = 1;
                printData.HeadingRows = 1;

                rows.Sort();
            }

            RenveFenStyleList styles = await GlobalLogic.GetGlobalStyleList(db);

            XmlList xmlList = new XmlList("d");
            xmlList.Add(columns);
            xmlList.Add(rows);

            Grid grid = new Grid {
                PrintData = printData,
                Styles = styles,
                Columns = columns,
                Rows = rows
            };

            return new GridResult(xmlList, grid);
        }

        /// <summary>
        /// A companyID of 0 selects the default-template view; a templateID of 0 yields only the
        /// header structures and lists, with no template rows.
        /// </summary>
        public static async Task<GridResult> CreateCalculationTemplateEditorXML(IRenveFenDbContext db, int companyID = 0, int templateID = 0, params string[] roles) {
            Company company = await DatabaseSelector.SelectCompany(db, companyID);

            List<Template> templates = DatabaseSelector.SelectAllTemplates(db);

            List<TemplateGroup> templateGroups = new List<TemplateGroup>();
            List<TemplateItem> templateItems = new List<TemplateItem>();
            // Groups and items are fetched only for a chosen template; with templateID 0 both
            // lists stay empty, and the row-building block below adds nothing.
            if (templateID != 0) {
                templateGroups = DatabaseSelector.SelectTemplateGroupsByTemplate(db, templateID);
                templateItems = FetchHelper.SelectTemplateItemsByTemplate(db, templateID);
            }
            List<CalculationTemplate> calculationTemplates = new List<CalculationTemplate>();
            // Calculation templates are loaded only when the company's CreatedByUserID is nonzero;
            // otherwise the ctl list is sent empty.
            if (company.CreatedByUserID != 0) {
                calculationTemplates = DatabaseSelector.SelectCalculationTemplatesByCompany(db, companyID);
            }

            // editable2 is passed inverted to group cells (readOnly: editable2), so when the
            // calculation is editable the group text itself is locked.
            bool editable2 = IsCalculationEditable(companyID, roles);

            // Sends the editability flag to the client as the first element of the payload.
            Data.CurrentCalculation currentCalculation = new Data.CurrentCalculation() { Editable = editable2 };

            XmlList templateList = new XmlList("col");
            XmlList templates2 = new XmlList("dtl");
            // The dtl list of default templates is filled only in the default view; for a company
            // it is sent empty.
            if (companyID == 0) {
                for (int j = 0; j < templates.Count; j++) {
                    Template t2 = templates[j];
                    Data.Template data = new Data.Template().CopyFrom(t2);
                    templates2.Add(data);
                }
            }
            XmlList calculationTemplatesXml = new XmlList("ctl");
            for (int i = 0; i < calculationTemplates.Count; i++) {
                CalculationTemplate calculationTemplate = calculationTemplates[i];
                Data.CalculationTemplate data = new Data.CalculationTemplate().CopyFrom(calculationTemplate);
                calculationTemplatesXml.Add(data);
            }

            ColumnList columns = new ColumnList();
            RowList rows = new RowList();
            PrintData printData = new PrintData();
            {
                int rowIndex = 0;
                columns.AddColumn<string>(0, "Item", 500, frozen: true);

                CellList cells = new CellList();

                printData.HeadingColumns = 1;
                // Two heading rows are declared for printing.
                printData.HeadingRows = 2;

                if (templateID != 0) {
                    // The title row appears in the default view, or for a company that has
                    // calculation templates. FilterItem looks up templateID in the matching list,
                    // so a default template named X gives "Default - X".
                    if (companyID == 0 || calculationTemplates.Count > 0) {
                        string templateName = string.Empty;
                        if (companyID == 0) {
                            templateName = string.Format("Default - {0}", templates.FilterItem(templateID).TemplateName);
                        }
                        else {
                            templateName = string.Format("{0} - {1}", company.CompanyName, calculationTemplates.FilterItem(templateID).TemplateName);
                        }

                        // The title cell spans columns.Count columns, which is 1 here.
                        cells.AddCell(0, templateName, StyleName.Highlight, columns.Count);
                        // The title row is selectable, flagged as a total and hidden.
                        rows.AddRow(rowIndex++, cells: cells, allowSelect: true, total: true, hidden: true);
                    }

                    // Group and item rows are built only for default templates; a company view
                    // gets the title row at most.
                    if (companyID == 0) {
                        foreach (TemplateGroup templateGroup in templateGroups) {
                            if (templateGroup.Hidden)
                                continue;

                            rows.AddRow(rowIndex++);

                            cells = new CellList();
                            cells.AddCell(0, templateGroup.DisplayText, StyleName.LightGrayFont, tagType: CellType.Group, tagValue: templateGroup.TemplateGroupID, readOnly: editable2);

                            // Children may be added only when the group allows children and is not
                            // linked. For example, AllowChildren true with LinkedItems true gives
                            // add = false.
                            bool add = false;
                            if (templateGroup.AllowChildren)
                                add = true;
                            if (templateGroup.LinkedItems)
                                add = false;

                            AddDelete addDelete = new AddDelete() { Add = add };

                            Data.TemplateGroup data1 = new Data.TemplateGroup().CopyFrom(templateGroup);

                            // Each group row carries a child payload: first the AddDelete flags,
                            // then a copy of the group's data.
                            XmlList xmlList1 = new XmlList("d");
                            xmlList1.Add(addDelete);
                            xmlList1.Add(data1);

                            rows.AddRow(rowIndex++, cells: cells, children: xmlList1);

                            // The group's items follow it in ascending Sequence order, and each
                            // takes the next rowIndex, so items stay directly beneath their group.
                            foreach (TemplateItem templateItem in templateItems.FilterByGroup(templateGroup.TemplateGroupID).OrderBy(ti => ti.Sequence)) {
                                cells = new CellList();
                                // The expression reduces to !LinkedItems && editable2. With
                                // editable2 true, an item in an unlinked group is read-only, while
                                // an item in a linked group stays editable.
                                cells.AddCell(0, templateItem.DisplayText, readOnly: !(templateGroup.LinkedItems || !editable2), tagType: CellType.TemplateItem, tagValue: templateItem.TemplateItemID);

                                // An item inherits the group's add flag, and it can be deleted
                                // whenever the group allows children.
                                addDelete = new AddDelete() { Add = add, Delete = templateGroup.AllowChildren };

                                Data.TemplateItem data2 = new Data.TemplateItem().CopyFrom(templateItem);

                                XmlList xmlList2 = new XmlList("d");
                                xmlList2.Add(addDelete);
                                xmlList2.Add(data2);

                                rows.AddRow(rowIndex++, cells: cells, children: xmlList2);
                            }
                        }
                    }
                }

                columns.Sort();
                rows.Sort();
            }

            var style = await GlobalLogic.GetGlobalStyleList(db);

            // The payload's child order is the current calculation, then the col, dtl and ctl
            // lists; the grid travels separately in the GridResult.
            XmlList xmlList = new XmlList("d");
            xmlList.Add(currentCalculation);
            xmlList.Add(templateList);
            xmlList.Add(templates2);
            xmlList.Add(calculationTemplatesXml);

            Grid grid = new Grid {
                PrintData = printData,
                Styles = style,
                Columns = columns,
                Rows = rows
            };

            return new GridResult(xmlList, grid);
        }
    }
}
