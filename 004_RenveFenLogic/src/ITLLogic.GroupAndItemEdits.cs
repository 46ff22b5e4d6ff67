/*
 * Edits calculation groups and items and posts an adjustment for an ITL group. Each method opens
 * its own database context from RenveFenDbContextProvider and changes existing rows through
 * LogLogic.LogChange under that context's TransactionID. UpdateCalcGroup and UpdateITLItem do not
 * edit in place. They mark the stored row ForTemplate false, insert a copy marked ForTemplate
 * true, save it, then repoint dependent rows at the copy's ID. PostITLAdjustment zeroes
 * group-level order-button values, builds grid XML with one column per tax year, and posts a tax
 * journal record. Every method catches any exception, logs it with a JSON snapshot of its
 * arguments, and returns null or false.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.Helpers;
using RenveFen.Framework.Model;
using RenveFen.Utilities;
using TaxYear = RenveFen.Framework.Model.Entities.TaxYear;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;
using CalculationItem = RenveFen.Framework.Model.Entities.CalculationItem;

namespace RenveFen.Logic {
  public static partial class ITLLogic {
    /// <summary>
    /// Replaces the group with a new copy and returns it wrapped in an ITLGroup, or null on any
    /// failure, including a null argument. Only CalculationGroupID is used to find the stored row;
    /// the remaining listed fields are taken from the caller's object as the edited values.
    /// </summary>
    public static ITLGroup UpdateCalcGroup(CalculationGroup calcGroup, LockInfo lockInfo) {
      try {
        if (calcGroup == null) { //Should never happen
          throw new Exception("No group was found or provided");
        }
        using (IRenveFenDbContext db = RenveFenDbContextProvider.GetDatabase()) {
          // The stored row is tracked so that LogChange can change it; retiring it with
          // ForTemplate false leaves it in place as history rather than deleting it.
          CalculationGroup localCalcGroup = DatabaseSelector.TrackCalculationGroup(db, calcGroup.CalculationGroupID);
          LogLogic.LogChange(db.TransactionID, localCalcGroup.CalculationGroupID, lockInfo.UserID, localCalcGroup, x => {
            x.ForTemplate = false;
            x.ModifiedByUserID = lockInfo.UserID;
            x.DateModified = DateTime.Now;
          });
          CalculationGroup newCalcGroup = new CalculationGroup();
          // The copy starts from every value of the stored row; the assignments below then
          // overwrite only the fields the caller may edit.
          InitHelper.CopyFrom(newCalcGroup, localCalcGroup);
          newCalcGroup.Sequence = calcGroup.Sequence;
          newCalcGroup.GroupCode = calcGroup.GroupCode;
          newCalcGroup.Hidden = calcGroup.Hidden;
          newCalcGroup.DisplayText = calcGroup.DisplayText;
          newCalcGroup.AllowChildren = calcGroup.AllowChildren;
          newCalcGroup.AllowEdit = calcGroup.AllowEdit;
          newCalcGroup.AllowSpecialIncome = calcGroup.AllowSpecialIncome;
          newCalcGroup.AllowDTCMap = calcGroup.AllowDTCMap;
          newCalcGroup.LinkedItems = calcGroup.LinkedItems;
          newCalcGroup.NegativeNumbers = calcGroup.NegativeNumbers;
          newCalcGroup.EnforceSign = calcGroup.EnforceSign;
          newCalcGroup.CalculationTemplateID = calcGroup.CalculationTemplateID;
          // The copy is flagged ForTemplate true and gets one timestamp for both created and
          // modified, so on a fresh copy the two dates are equal.
          newCalcGroup.ForTemplate = true;
          newCalcGroup.CreatedByUserID = lockInfo.UserID;
          newCalcGroup.DateCreated = DateTime.Now;
          newCalcGroup.ModifiedByUserID = lockInfo.UserID;
          newCalcGroup.DateModified = newCalcGroup.DateCreated;
          db.CalculationGroup.Add(newCalcGroup);
          // The insert is saved before the loops below copy newCalcGroup.CalculationGroupID into
          // dependent rows, so they read the key as it stands after saving.
          db.SaveChanges();

          // Moves each calculation item of the old group to the copy; each row is fetched again
          // through the tracking selector so the change is made on a tracked entity.
          List<CalculationItem> calcItemList = DatabaseSelector.GetCalculationItemsForCalculationGroup(db, localCalcGroup.CalculationGroupID);
          foreach (CalculationItem ci in calcItemList) {
            CalculationItem localItem = DatabaseSelector.TrackCalculationItem(db, ci.CalculationItemID);
            LogLogic.LogChange(db.TransactionID, localItem.CalculationItemID, lockInfo.UserID, localItem, x => {
              x.CalculationGroupID = newCalcGroup.CalculationGroupID;
              x.ModifiedByUserID = lockInfo.UserID;
              x.DateModified = DateTime.Now;
            });
          }

          // ITL items are filtered by the caller's group ID, which equals localCalcGroup's ID
          // because that row was tracked by it.
          List<ITLItem> iList = db.ITLItem.Where(i => i.CalculationGroupID == calcGroup.CalculationGroupID).ToList();
          foreach (ITLItem i in iList) {
            ITLItem localItem = DatabaseSelector.TrackITLItem(db, i.ITLItemID);
            LogLogic.LogChange(db.TransactionID, localItem.ITLItemID, lockInfo.UserID, localItem, x => {
              x.CalculationGroupID = newCalcGroup.CalculationGroupID;
              x.ModifiedByUserID = lockInfo.UserID;
              x.DateModified = DateTime.Now;
            });
          }

          // Tax journal items that reference the old group are moved to the copy in the same way.
          List<TaxJournalItem> jiList = (from i in db.TaxJournalItem where i.CalculationGroupID == calcGroup.CalculationGroupID select i).ToList();
          foreach (TaxJournalItem i in jiList) {
            TaxJournalItem localItem = DatabaseSelector.TrackTaxJournalItem(db, i.TaxJournalItemID);
            LogLogic.LogChange(db.TransactionID, localItem.TaxJournalItemID, lockInfo.UserID, localItem, x => {
              x.CalculationGroupID = newCalcGroup.CalculationGroupID;
              x.ModifiedByUserID = lockInfo.UserID;
              x.DateModified = DateTime.Now;
            });
          }

          // Review comments on the old group move too, so none stay attached to the retired row.
          List<CalcReviewComment> cTopList = DatabaseSelector.GetCalcReviewCommentsForCalculationGroup(db, calcGroup.CalculationGroupID);
          foreach (CalcReviewComment i in cTopList) {
            CalcReviewComment localComment = DatabaseSelector.TrackCalcReviewComment(db, i.CalcReviewCommentID);
            LogLogic.LogChange(db.TransactionID, localComment.CalcReviewCommentID, lockInfo.UserID, localComment, x => {
              x.CalculationGroupID = newCalcGroup.CalculationGroupID;
              x.ModifiedByUserID = lockInfo.UserID;
              x.DateModified = DateTime.Now;
            });
          }

          // The returned group is the new copy, not the retired row that was passed in.
          return new ITLGroup(newCalcGroup);
        }
      } catch (Exception ex) { ErrorHandling.LogException("ITLLogic", "UpdateITLGroup", JsonConvert.SerializeObject(new { calcGroup, lockInfo }), "Error updating ITLLogic", ex); return null; }
    }

    /// <summary>
    /// Applies the same copy-and-repoint pattern to a single calculation item. The caller supplies
    /// the group, display text, linked item and sequence. Returns the new item, or null on failure.
    /// </summary>
    public static CalculationItem UpdateITLItem(CalculationItem calcItem, LockInfo lockInfo) {
      try {
        if (calcItem == null) { //Should never happen
          throw new Exception("No item was found or provided");
        }
        using (IRenveFenDbContext db = RenveFenDbContextProvider.GetDatabase()) {
          CalculationItem localCalcItem = DatabaseSelector.TrackCalculationItem(db, calcItem.CalculationItemID);
          LogLogic.LogChange(db.TransactionID, localCalcItem.CalculationItemID, lockInfo.UserID, localCalcItem, x => {
            x.ForTemplate = false;
            x.ModifiedByUserID = lockInfo.UserID;
            x.DateModified = DateTime.Now;
          });
          CalculationItem newItem = new CalculationItem();
          InitHelper.CopyFrom(newItem, localCalcItem);
          newItem.CalculationGroupID = calcItem.CalculationGroupID;
          newItem.DisplayText = calcItem.DisplayText;
          newItem.LinkedCalculationItemID = calcItem.LinkedCalculationItemID;
          newItem.Sequence = calcItem.Sequence;
          newItem.ForTemplate = true;
          newItem.CreatedByUserID = lockInfo.UserID;
          newItem.DateCreated = DateTime.Now;
          newItem.ModifiedByUserID = lockInfo.UserID;
          newItem.DateModified = newItem.DateCreated;
          db.CalculationItem.Add(newItem);
          // Saved before the loops so that newItem.CalculationItemID can be copied into the ITL
          // items and review comments below.
          db.SaveChanges();

          // Only rows pointing at the old item ID are moved; the retired item keeps ForTemplate
          // false.
          List<ITLItem> iList = db.ITLItem.Where(i => i.CalculationItemID == calcItem.CalculationItemID).ToList();
          foreach (ITLItem i in iList) {
            ITLItem localItem = DatabaseSelector.TrackITLItem(db, i.ITLItemID);
            LogLogic.LogChange(db.TransactionID, localItem.ITLItemID, lockInfo.UserID, localItem, x => {
              x.CalculationItemID = newItem.CalculationItemID;
              x.ModifiedByUserID = lockInfo.UserID;
              x.DateModified = DateTime.Now;
            });
          }

          // Review comments on the item are repointed so they follow the new copy.
          List<CalcReviewComment> cTopList = DatabaseSelector.GetCalcReviewCommentsForCalculationItem(db, calcItem.CalculationItemID);
          foreach (CalcReviewComment i in cTopList) {
            CalcReviewComment localComment = DatabaseSelector.TrackCalcReviewComment(db, i.CalcReviewCommentID);
            LogLogic.LogChange(db.TransactionID, localComment.CalcReviewCommentID, lockInfo.UserID, localComment, x => {
              x.CalculationItemID = newItem.CalculationItemID;
              x.ModifiedByUserID = lockInfo.UserID;
              x.DateModified = DateTime.Now;
            });
          }

          return newItem;
        }
      } catch (Exception ex) { ErrorHandling.LogException("ITLLogic", "UpdateITLItem", JsonConvert.SerializeObject(new { calcItem, lockInfo }), "Error updating ITLLogic", ex); return null; }
    }

    /// <summary>
    /// Changes only the display text, in place, with no copy. The item is then read again by ID,
    /// and a FocusRow is returned whose node is that item's XML and whose column is
    /// GetITLReturnColumnName. Returns null on failure.
    /// </summary>
    public static FocusRow UpdateCalcItemDescription(CalculationItem calcItem2, string displayText, LockInfo lockInfo) {
      try {
        if (calcItem2 == null) { //Should never happen
          throw new Exception("No item was found or provided");
        }
        using (IRenveFenDbContext db = RenveFenDbContextProvider.GetDatabase()) {
          CalculationItem localCalcItem = DatabaseSelector.TrackCalculationItem(db, calcItem2.CalculationItemID);
          LogLogic.LogChange(db.TransactionID, localCalcItem.CalculationItemID, lockInfo.UserID, localCalcItem, x => {
            x.DisplayText = displayText;
            x.ModifiedByUserID = lockInfo.UserID;
            x.DateModified = DateTime.Now;
          });
          CalculationItem calcItem = DatabaseSelector.GetCalculationItempByCalculationItemID(db, calcItem2.CalculationItemID);
          return new FocusRow { FocusColumnName = GetITLReturnColumnName, FocusNode = calcItem.ToXML() };
        }
      } catch (Exception ex) { ErrorHandling.LogException("ITLLogic", "UpdateCalcItemDescription", JsonConvert.SerializeObject(new { calcItem2, displayText, lockInfo }), "Error updating ITLLogic", ex); return null; }
    }

    /// <summary>
    /// Renames the group in place. Returns true once the context is disposed, and false on any
    /// exception, including a null group.
    /// </summary>
    public static bool UpdateCalcGroupDescription(CalculationGroup calcGroup, string displayText, LockInfo lockInfo) {
      try {
        if (calcGroup == null) { //Should never happen
          throw new Exception("No group was found or provided");
        }
        using (IRenveFenDbContext db = RenveFenDbContextProvider.GetDatabase()) {
          CalculationGroup localCalcGroup = DatabaseSelector.TrackCalculationGroup(db, calcGroup.CalculationGroupID);
          LogLogic.LogChange(db.TransactionID, localCalcGroup.CalculationGroupID, lockInfo.UserID, localCalcGroup, x => {
            x.DisplayText = displayText;
            x.ModifiedByUserID = lockInfo.UserID;
            x.DateModified = DateTime.Now;
          });
        }
        return true;
      } catch (Exception ex) { ErrorHandling.LogException("ITLLogic", "UpdateCalcGroupDescription", JsonConvert.SerializeObject(new { calcGroup, displayText, lockInfo }), "Error updating ITLLogic", ex); return false; }
    }

    /// <summary>
    /// Zeroes the single order-button item whose ID is carried on obITL; taxYearID appears only in
    /// the error log payload.
    /// </summary>
    public static bool SetCalcItemValueToZero(ITLOBHeader obITL, int taxYearID, LockInfo lockInfo) {
      try {
        using (IRenveFenDbContext db = RenveFenDbContextProvider.GetDatabase()) {
          ITLOBItem localItem = DatabaseSelector.TrackITLOBItem(db, obITL.ITLOBItemID);
          LogLogic.LogChange(db.TransactionID, localItem.ITLOBItemID, lockInfo.UserID, localItem, x => {
            x.Value = decimal.Zero;
            x.ModifiedByUserID = lockInfo.UserID;
            x.DateModified = DateTime.Now;
          });
        }
        return true;
      } catch (Exception ex) { ErrorHandling.LogException("ITLLogic", "UpdateCalcGroupDescription", JsonConvert.SerializeObject(new { obITL, taxYearID, lockInfo }), "Error updating ITLLogic", ex); return false; }
    }

    /// <summary>
    /// Zeroes the group-level order-button values for the period's tax year, builds a grid XML
    /// document for the group, and posts a tax journal record. Returns true on success and false on
    /// any exception.
    /// </summary>
    public static bool PostITLAdjustment(CalcHeader calcHeader, ITLOBHeader obITL, List<TaxYear> taxYearList, CalculationGroup calcGroup, LockInfo lockInfo) {
      try {
        using (IRenveFenDbContext db = RenveFenDbContextProvider.GetDatabase()) {
          // The latest tax year is chosen by ordering Description as text in descending order, so
          // "2023" comes before "2022".
          TaxYear lastTaxYear = (from ty in db.TaxYear orderby ty.Description descending select ty).FirstOrDefault();
          DateTime endDate = DateHelper.ConvertToDateTime(calcHeader.PeriodEndDate);
          // The period year is matched by text against the caller's list: a period ending 31 Dec
          // 2023 matches Description "2023". The query below reads its TaxYearID.
          TaxYear periodTaxYear = (from ty in taxYearList where ty.Description == endDate.Year.ToString() select ty).ToList().FirstOrDefault();
          // Only group-level rows are taken: those with a null CalculationItemID for this header,
          // year and group.
          List<ITLOBItem> obITLItems = (from x in db.ITLOBItem where x.ITLOBHeaderID == obITL.ITLOBHeaderID && x.TaxYearID == periodTaxYear.TaxYearID && (x.CalculationItemID == null && x.CalculationGroupID == calcGroup.CalculationGroupID) select x).ToList();
          foreach (ITLOBItem obItem in obITLItems) {
            ITLOBItem localItem = DatabaseSelector.TrackITLOBItem(db, obItem.ITLOBItemID);
            LogLogic.LogChange(db.TransactionID, localItem.ITLOBItemID, lockInfo.UserID, localItem, x => {
              x.Value = decimal.Zero;
              x.ModifiedByUserID = lockInfo.UserID;
              x.DateModified = DateTime.Now;
            });
          }
          // The grid XML holds a Groups list with one entry, and the workflow list is nested
          // inside it further down.
          XmlList gl = new XmlList("Groups");
          gl.Add(InitHelper.CopyFrom(new RenveFen.Data.Group(), new RenveFen.Framework.Model.Group { GroupID = (int)OneStreamXMLGroup.UserEntityMappingDetails, GroupName = "User Entity Mapping Details" }));
          List<IXmlGenerator> colList = new List<IXmlGenerator>();
          ColumnList cl = new ColumnList();
          // colIndex starts at 1 and is post-incremented per year. With three tax years the
          // columns are 1, 2 and 3, and colIndex ends at 4, which is later written as EntityCols.
          int colIndex = 1;
          // These flags are set once here; addColumn and deleteColumn feed every column's
          // add/delete settings in the loop below.
          bool nextCalcLocked = false;
          bool captureOnly = false;
          bool addColumn = false;
          bool deleteColumn = false;

          List<TaxYear> taxYearList2 = DatabaseSelector.GetTaxYears(db);
          for (int index = 0; index < taxYearList2.Count; index++) {
            TaxYear ty = taxYearList2[index];
            string tyDescription = ty.Description;
            var tyAddDelete = new AddDeleteColumn { Add = addColumn, Delete = false };
            // Only the last tax-year column takes deleteColumn as its Delete flag; every other
            // column gets Delete false.
            if (index == taxYearList2.Count - 1) {
              tyAddDelete.Delete = deleteColumn;
            }
            // Each column carries its add/delete flags and a data-layer copy of its tax year as
            // child XML.
            RenveFen.Data.TaxYear taxYear2 = TaxYearHelper.CopyFrom(new RenveFen.Data.TaxYear(), ty);
            cl.AddColumn(colIndex++, tyDescription, columnWidth: 70, columnStyle: (int)StyleName.DECIMAL_COLUMN, forceLength: Column.TFORCE_LIST.TForceExpand, fixedWidth: 50, generateStyle: 10, settings: null, settingsType: null, cellStyle: null, generateHalign: false, wrapText: true, sortMode: DataGridViewColumnSortMode.NotSortable, childrenXmlList: new IXmlGenerator[] { new LocalData(tyAddDelete, taxYear2) });
          }
          XmlList gl2 = new XmlList("WorkFlows");

          WorkFlow wf = new WorkFlow();
          // One approve-type workflow with a fresh Guid is added and nested under Groups through
          // LocalData.
          gl2.Add(wf.CopyFrom(new WorkFlow { ID = Guid.NewGuid(), Type = (int)WorkFlowTypes.APPROVE }));
          gl.Add(new LocalData(null, gl2));
          Dictionary<int, decimal> totals = new Dictionary<int, decimal>();
          Dictionary<int, decimal> ppTotals = new Dictionary<int, decimal>();
          // Each year's key is seeded with zero so the += on totals below finds the key. Without
          // this, a KeyNotFoundException would reach the catch and the method would return false.
          taxYearList2.ForEach(x => { totals[x.TaxYearID] = 0; ppTotals[x.TaxYearID] = 0; });
          RowList rl = new RowList();
          int currentRow = 1;
          CellList cellList = new CellList();
          // Each year's header reads its description, a line break and "DR / (CR)", and uses the
          // negated TaxYearID as its ID, so ID 5 gives -5.
          taxYearList2.ForEach(taxYear => cellList.AddCell<string>(cl.ColumnIndex(taxYear.Description), string.Format("{0}\nDR / (CR)", taxYear.Description), StyleName.HEADER1_LEFT, null, null, CellType.NUMERIC_STRING, taxYear.TaxYearID * -1, true));
          // currentRow is post-incremented, so the header takes row 1 and the next row starts at
          // 2.
          rl.Add(new Row("Header1", currentRow++, cellList));

          bool wroteCurrencies = false;
          // Pairs with IC false only set wroteCurrencies and are skipped. Each other pair adds a
          // title row, an "Entity" header row, and value rows for both labels below.
          foreach (Currency lc in DatabaseSelector.GetCurrencyPairs(db)) {
            if (lc.IC == false) {
              wroteCurrencies = true;
              continue;
            }

            cellList = new CellList();
            cellList.AddCell<string>(cl.ColumnIndex(string.Format("{0} / {1}", lc.From, lc.To)), string.Format("OneStream Currency Rate ({0} to {1})", lc.From, lc.To), StyleName.TITLE_CENTER);
            rl.Add(new Row("Header2", currentRow++, cellList));

            cellList = new CellList();
            taxYearList2.ForEach(taxYear => cellList.AddCell<string>(cl.ColumnIndex(taxYear.Description), "Entity", StyleName.HEADER1, null, null, CellType.TEXT_STRING));
            rl.Add(new Row("Header1", currentRow++, cellList));

            // These two labels become the currency argument to GetGroupResults for each tax year.
            List<string> companyList = new List<string>();
            companyList.Add("Elim");
            companyList.Add("<Entity Currency>");

            foreach (string currency in companyList) {
              // editable is reset for each label but not for each year, so a status outside 1 to 4
              // keeps the value from the previous year.
              bool editable = false;
              long id = 0;
              foreach (TaxYear taxYear in taxYearList2) {
                decimal localValue = DatabaseSelector.GetCalculationItemValueForCalcGroup(db, obITL.ITLOBHeaderID, taxYear.TaxYearID, 0, calcGroup.CalculationGroupID);
                CalculationItemStatus cs = DatabaseSelector.GetCalcItemStatus(db, calcGroup.ITLTypeID, obITL.ITLOBHeaderID, taxYear.TaxYearID, 0, calcGroup.CalculationGroupID);
                // Status 2 or 4 makes the cell editable; statuses 1 and 3 lock it.
                switch (cs.cStatus) {
                  case 1:
                    editable = false;
                    break;
                  case 2:
                  case 4:
                    editable = true;
                    break;
                  case 3:
                    editable = false;
                    break;
                }
                // Cells are editable only when the header has InputVersionID 0, whatever the
                // status.
                editable = editable && obITL.InputVersionID == 0;
                // The group result for today's date feeds only the per-year totals; the cell
                // itself shows localValue.
                decimal itemValue = DatabaseSelector.GetGroupResults(db, taxYear.TaxYearID, DateTime.Now.Date, -1, currency, calcGroup.CalculationGroupID);
                totals[taxYear.TaxYearID] += itemValue;
                // captureOnly stays false in this method, so each year adds a row of its own
                // holding one cell. Two labels and three years give six value rows for each
                // currency pair.
                if (!captureOnly || editable) {
                  cellList = new CellList();
                  // The last argument is the read-only flag, the inverse of editable, and 0 is
                  // passed as the cell ID.
                  cellList.AddCell<decimal>(cl.ColumnIndex(taxYear.Description), (localValue * 100) / 100, StyleName.EDITABLE_FC, null, null, CellType.NUMERIC_COMMA, id, !editable);
                  rl.Add(new Row(((int)OneStreamXMLRow.PPRow).ToString(), currentRow++, cellList));
                }
              }
              captureOnly = false;
            }
          }
          // grandTotal adds up every year's accumulated group results.
          decimal grandTotal = 0;
          taxYearList2.ForEach(x => grandTotal += totals[x.TaxYearID]);
          cellList = new CellList();

          // One timestamp serves both the date row and the journal record's TRDate.
          DateTime fcValidDate = DateTime.Now;

          // The date cell spans two columns from the first column and uses the 12-hour "hh"
          // format. Because currentRow is post-incremented here, the Total row below takes the
          // following number.
          cellList.AddCellColSpan(rl, currentRow++, cl.ColumnIndex(cl[0].ColumnName), null,
                                        (int)StyleName.ROW_HEADER, CellType.STRING_DATE, DateHelper.ConvertToString(fcValidDate, "dd-MMM-yyyy hh:mm:ss"), -5, $"{(int)OneStreamXMLRow.DateRow}", 2);
          cellList.AddCell<string>(cl.ColumnIndex(cl[cl.Count - 1].ColumnName), "Total", StyleName.HEADER1_CW, null, "LastRow", CellType.STRING);
          rl.Add(new RenveFen.Data.Grid.Row("Header1", currentRow, cellList));
          XmlList xlist = new XmlList("FormDataEntryGrid");
          // Adding or deleting a tax year is allowed only when the period ends on the same month
          // and day as the latest tax year; the year itself is ignored, so 31 Mar 2023 against a
          // year ending 31 Mar 2024 gives true.
          bool addDeleteAllowed = (endDate.Month == lastTaxYear.EndDate.Month && endDate.Day == lastTaxYear.EndDate.Day);

          xlist.Add(new Number("MinRowHeightPixels", 7).CopyFrom(new Number("MinRowHeightPixels", 35)));
          xlist.Add(new Number("MinColWidthPixels", 40).CopyFrom(new Number("MinColWidthPixels", 75)));
          xlist.Add(new Number("FrozenRows", 0));
          // The first two columns are frozen, and EntityCols receives colIndex, which is one more
          // than the number of tax years.
          xlist.Add(new Number("FrozenCols", 2));
          xlist.Add(new Number("SaveOrdinals", 1).CopyFrom(new Number("SaveOrdinals", (int)SaveOrdinals.SaveBoth)));
          xlist.Add(new Number("SaveSize", 1).CopyFrom(new Number("SaveSize", 0)));
          xlist.Add(new Number("TextClipping", 0).CopyFrom(new Number("TextClipping", -1)));
          xlist.Add(new Number("EntityCols", colIndex));
          xlist.Add(new Number("AccountCols", cl.ColumnIndex(cl[0].ColumnName)));
          xlist.Add(new Number("ForceWrapText", 0));
          xlist.Add(new Number("IgnoreAnnotationFlags", 0));
          xlist.Add(new Number("ReadOnly", 0));
          // Developer is 1 only when the trimmed task code equals this exact code.
          xlist.Add(new Number("Developer", 0).CopyFrom(new Number("Developer", calcHeader.TaskCode.Trim() == "ZZ.TCJEBADGEFX" ? 1 : 0)));
          xlist.Add(new Number("AddDeleteTaxYearAllowed", 0).CopyFrom(new Number("AddDeleteTaxYearAllowed", addDeleteAllowed ? 1 : 0)));
          xlist.Add(new Number("AddDeleteTaxYearInProgress", 0).CopyFrom(new Number("AddDeleteTaxYearInProgress", 0)));
          // ReturnInfo is serialized as JSON carrying the first tax year's ID, the group and the
          // header ID; both type fields receive calcGroup.ITLTypeID.
          xlist.Add(new Text("ReturnInfo", Newtonsoft.Json.JsonConvert.SerializeObject(new { }))
                          .CopyFrom(new Text("ReturnInfo", Newtonsoft.Json.JsonConvert.SerializeObject(new {
                            taxYearID = taxYearList2.FirstOrDefault().TaxYearID,
                            cggitlTypeID = calcGroup.ITLTypeID,
                            focusCalcGroupID = calcGroup.CalculationGroupID,
                            focusITLOBHeaderID = obITL.ITLOBHeaderID,
                            calcTaxTypeID = calcGroup.ITLTypeID
                          }))));
          xlist.Add(new Text("DataLayout", ""));
          xlist.Add(new Text("Styles", StyleHelper.DefaultStyles()));

          xlist.Add(cl);
          xlist.Add(new LocalData(xlist.XMLName, gl));
          xlist.Add(new RenveFen.Data.Grid.AnnotationList(false));
          xlist.Add(new RenveFen.Data.Grid.DataValidationList());
          xlist.Add(new RenveFen.Data.Grid.DropDownList());
          xlist.Add(new RenveFen.Data.Grid.GroupList());
          xlist.Add(new RenveFen.Data.Grid.Legend("Key", "Key"));
          xlist.Add(new RenveFen.Data.Grid.MergedCellList());
          xlist.Add(new RenveFen.Data.Grid.PivotList());
          xlist.Add(new RenveFen.Data.Grid.SortList());
          xlist.Add(rl);

          // The help section is spliced in after the first line of the grid XML as an opening tag
          // with its name, then its String, then the rest of the grid.
          XmlList xlist2 = DatabaseSelector.GetHelpSectionByID(db, (int)HelpSectionType.ITL);
          StringReader sr = new StringReader(xlist.ToString());
          StringBuilder sb = new StringBuilder();
          sb.AppendLine(sr.ReadLine());
          sb.AppendLine(string.Format("<{0}>", xlist2.XMLName));
          sb.Append(xlist2.String);
          sb.AppendLine(sr.ReadToEnd());

          // If a journal record is found for the period, its XML replaces the empty
          // TaxJournalRecord list before it is appended.
          TaxJournalRecord rec = DatabaseSelector.GetTaxJournalRecord(db, calcHeader.PeriodEndDate, 1253);
          XmlList xRecord = new XmlList("TaxJournalRecord");

          if (rec != null) { xRecord = XmlList.Convert(rec.ToXML()); }
          sb.AppendLine(xRecord.ToString());
          sb.AppendLine(xlist.XMLName);
          // The record is built from the header, the order buttons and the group, and the detail
          // text fields are set to empty strings.
          TaxJournalRecord r = new TaxJournalRecord();
          r.ITLGroup = calcGroup.DisplayText;
          r.TRRef = obITL.DocHeader.DocNumber;
          r.TRDate = DateHelper.ConvertToDateInt(fcValidDate);
          r.LegalEntity = calcHeader.LegalName;
          r.TaskName = DatabaseSelector.GetProduct(db, obITL.OrderButtons.ProductID.GetValueOrDefault()).Description;
          r.TaxYear = calcHeader.PeriodEndDate;
          r.Version = obITL.InputVersion.Description;
          r.ParentCode = calcHeader.ParentCode;
          r.EntityCode = calcHeader.EntityCode;
          r.PlanningID = calcHeader.PlanningID;
          r.JurisdictionCode = calcHeader.JurCode;
          r.TaskCode = calcHeader.TaskCode;
          r.TaskDateModified = DateTime.Now;
          r.GroupType = calcGroup.DisplayText;
          r.GroupTypeID = calcGroup.ITLTypeID;
          r.CountryCode = "";
          r.ITLItem = "";
          r.Source = "";
          r.Before = "";
          r.After = "";
          r.Delta = "";
          // The package type description, when present, is appended directly after the product
          // description with no separator.
          r.ReturnType = obITL.OrderButtons.Product.Description + (obITL.OrderButtons.PackageType != null ? obITL.OrderButtons.PackageType.Description : "");
          r.OriginalImport = false;
          r.UserModifiedUsername = lockInfo.Username;
          r.TaskAssignedUsername = DatabaseSelector.GetUser(db, calcHeader.CalcStatus.AssignedToUserID).Username;
          // An assigned user ID of 0 is stored as null, although the username lookup above still
          // runs with that ID.
          r.TaskAssignedUserID = calcHeader.CalcStatus.AssignedToUserID != 0 ? calcHeader.CalcStatus.AssignedToUserID : (int?)null;
          r.OrderDate = DateHelper.ConvertToDateInt(obITL.OrderButtons.DateOrdered);
          r.OrderID = obITL.OrderButtons.ITLOBHeaderID;
          r.InvoiceNumber = obITL.OrderButtons.InvoiceID;
          // The record is posted through the helper without passing the open context; once it
          // returns, the method reports success with true.
          TaxJournalRecordHelper.PostRecord(r);
          return true;
        }
      } catch (Exception ex) { ErrorHandling.LogException("ITLLogic", "PostITLAdjustment", JsonConvert.SerializeObject(new { calcHeader, obITL, taxYearList, calcGroup, lockInfo }), "Error updating ITLLogic", ex); return false; }
    }
  }
}
