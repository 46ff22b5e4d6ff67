using System.Collections.Generic;
using System.Data.Entity;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Calculations.Global;
using RenveFen.Utilities;
using Column = RenveFen.Data.Grid.Column;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;


namespace RenveFen.Logic
{
   public static partial class TemplateLogic
   {
      /// <summary>Create ClassifierXML from database</summary>
      /// <param name="db">Open tax database</param>
      /// <returns></returns>
      public static async Task<GridResult> CreateClassifierXML(IRenveFenDbContext db)
      {
         // Builds a grid with one fixed row per classifier; the delete permission travels in each
         // row's XML data rather than in the cells.
         var classifiers = await DatabaseSelector.SelectAllClassifiers(db);

         var columns = new ColumnList();
         int columnIndex = 0;
         columns.AddColumn<decimal>(columnIndex++, "Code", 50, Column.ColumnTypes.Normal, 50, 50, "Code");
         columns.AddColumn<string>(columnIndex++, "Name", 100, Column.ColumnTypes.Normal, 100, 100, "Name");

         var rows = new RowList();
         var cells = new CellList();
         int rowIndex = 0;
         foreach (var currentClassifier in classifiers)
         {
            cells = new CellList();
            cells.AddCell(columns.ColumnIndex("Code"), currentClassifier.Code, readOnly: true);
            cells.AddCell(columns.ColumnIndex("Name"), currentClassifier.ClassifierName, readOnly: true);
            // A copy of the classifier is attached to the row so its full data goes with the grid
            // and not only the two visible columns.
            var classifierCell = InitHelper.CopyFrom(new RenveFen.Data.Classifier(), currentClassifier);
            var addDeleteChanges = new AddDelete()
            {
               Add = true,
               // It is not allowed to delete system classifiers
               Delete = !currentClassifier.IsSystemClassifier
            };
            var dataList = new XmlList("d");
            dataList.Add(classifierCell);
            dataList.Add(addDeleteChanges);

            rows.AddRow(rowIndex++, readOnly: true, cells: cells, children: dataList);
         }
         columns.Sort();
         rows.Sort();

         var printData = new PrintData();
         var styles = await GlobalLogic.GetGlobalStyleList(db);
         // The top-level XML list is returned empty; per-row data is carried by each row's own
         // list.
         var xmlElements = new XmlList("d");

         var grid = new Grid()
         {
            PrintData = printData,
            Styles = styles,
            Columns = columns,
            Rows = rows
         };

         return new GridResult(xmlElements, grid);
      }

      #region Copy Templates

      /// <summary>Copies the calculation templates of the copy company to the destination company</summary>
      /// <param name="db">Database connection</param>
      /// <param name="companyID">The info for the destination company</param>
      /// <param name="copyCompanyID">The info for copy company</param>
      /// <param name="lockInfo">This is the structure that contains the information for the current user.</param>
      /// <param name="defaultTemplate"></param>
      /// <param name="templateName"></param>
      /// <param name="CopyOneTemplate"></param>
      public static async Task CreateEachCalculationTemplate(IRenveFenDbContext db, int companyID, int copyCompanyID, LockInfo lockInfo, bool defaultTemplate, string templateName, bool CopyOneTemplate)
      {
         // Only the first DTO is read, so the templates, groups and items of the copy company are
         // all taken from copyDto[0].
         var copyDto = GetTemplateDtos(db, copyCompanyID, templateName, CopyOneTemplate, defaultTemplate);

         // For every template of the copy company create a calculation template
         foreach (var companyTemplate in copyDto[0].CalculationTemplates)
         {
            var newTemplate = db.CalculationTemplate.Create();
            db.CalculationTemplate.Add(newTemplate);
            LogLogic.LogChange(db.TransactionID, newTemplate.CalculationTemplateID, lockInfo.UserID, newTemplate, t =>
            {
               t.CopyValuesFrom(companyTemplate);
               t.CompanyID = companyID;
               t.TemplateState = "L";
            });
            await db.SaveChangesAsync(); // the new template gets its ID (CopyValuesFrom set the source's), read by its groups below


            // Maps each source item ID to the ID of its copy, so links between items can be
            // redirected to the new items after all groups are copied.
            var newCalculations = new Dictionary<long, long>();
            // Keyed by the new item's ID and holding the source link target, which is still an ID
            // from the copy company.
            var linkedItemMap = new Dictionary<long, long?>();
            var linkedItemMapNew = new Dictionary<long, CalculationItem>();

            foreach (var companyCalcGroup in copyDto[0].CalculationGroups
               .FilterByTemplate(companyTemplate.CalculationTemplateID))
            {
               // Copies each CalculationGroup from the copy template
               var newCalcGroup = db.CalculationGroup.Create();
               db.CalculationGroup.Add(newCalcGroup);
               LogLogic.LogChange(db.TransactionID, newCalcGroup.CalculationGroupID, lockInfo.UserID, newCalcGroup, t =>
               {
                  t.CopyValuesFrom(companyCalcGroup);
                  // (the 005 CalculationGroup holds no CompanyID: its company is its template's) t.CompanyID = companyID;
                  t.CalculationTemplateID = newTemplate.CalculationTemplateID;
               });
               await db.SaveChangesAsync(); // the new group gets its ID (CopyValuesFrom set the source's), handed to CreateCalculationItem below
               // Items of the CTL_C group are only copied for default templates.
               if (companyCalcGroup.GroupCode != "CTL_C" || defaultTemplate == true)
               {
                  foreach (var item in copyDto[0].CalculationItems.FilterForTemplateByGroup(companyCalcGroup.CalculationGroupID))
                  {
                     // The calculated CFC items are not copied.
                     if (item.DisplayText == "Calculated CFC Income" || item.DisplayText == "Other CFC Income" || item.DisplayText == "Calculated CFC 6quat rebate")
                     {
                        continue;
                     }

                     var newItem = CreateHelper.CreateCalculationItem(
                       db,
                       newCalcGroup.CalculationGroupID,
                       null,
                       item.DisplayText,
                       item.Sequence,
                       true,
                       null,
                       lockInfo,
                       true
                     );

                     if (item.LinkedCalculationItemID != null)
                     {
                        // Add throws on a repeated key, so each newly created item ID must be
                        // unique within one template.
                        linkedItemMapNew.Add(newItem.CalculationItemID, newItem);
                        linkedItemMap.Add(newItem.CalculationItemID, item.LinkedCalculationItemID);
                     }
                     // Only copied items are recorded here; a skipped CFC item or an item of an
                     // uncopied CTL_C group never gets an entry.
                     newCalculations.Add(item.CalculationItemID, newItem.CalculationItemID);
                  }
               }
            }

            // Links are resolved only after every group of the template is copied, because a
            // linked item may sit in a later group.
            foreach (var kvp in linkedItemMapNew)
            {
               var oldItem = kvp.Value;
               var linkedItemNewId = linkedItemMap[oldItem.CalculationItemID];
               if (linkedItemNewId != null)
               {
                  // When the link target was not copied, for example a skipped CFC item or an item
                  // outside this template, the link is left as created.
                  long newLinkedId;
                  if (newCalculations.TryGetValue(linkedItemNewId.Value, out newLinkedId))
                  {
                     oldItem.LinkedCalculationItemID = newLinkedId;
                  }
               }
            }
            // Saves once per template, so every group and item of a template is written together
            // with its relinked items. The relinked items are already saved, so their change is
            // picked up explicitly for callers that switch change detection off.
            db.ChangeTracker.DetectChanges();
            await db.SaveChangesAsync();
         }

         // Journal templates are copied after all calculation templates, whatever templateName and
         // CopyOneTemplate select.
         await CopyJournalTemplates(db, companyID, copyCompanyID, lockInfo);

         if (defaultTemplate)
         {
            // Default journal templates are imported only for default copies, after the company's
            // own journal templates are copied.
            await ImportJournalTemplates(db, companyID, lockInfo);
         }

      }
      #endregion Copy Templates
   }
}
