using System;
using System.Linq;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Data;
using System.Data;
using System.Data.Entity;
using RenveFen.Framework.Cache;
using System.Threading.Tasks;
using RenveFen.Logic.Global;
using System.Xml;
using CalculationGroup = RenveFen.Framework.Model.Entities.CalculationGroup;

namespace RenveFen.Logic
{
    public static partial class RTCLogic
    {
        public static async Task AddItems(IRenveFenDbContext db, int calculationGroupID, int taxPeriodID, string itemTitle, int itemCount, LockInfo lockInfo)
        {
            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);
                var header = DatabaseSelector.SelectRTCHeaderByTaxPeriod(db, taxPeriodID);

                var headerItems = FetchHelper.SelectCalculationItemsRTCByHeader(db, header.RTCHeaderID);
                var calculationGroup = DatabaseSelector.SelectCalculationGroup(db, calculationGroupID);
                var incomeCategories = FetchHelper.SelectIncomeCategoriesByCalculation(db, header.CalcHeaderID);
                var originalItems = headerItems.FilterByGroup(calculationGroupID);
                for (var i = 0; i < itemCount; i++)
                {
                    var newName = string.Empty;
                    // The first candidate is the title itself, then the title with 2, 3 and so on
                    // appended. With "Item" and "Item2" already in the group, the next name is
                    // "Item3". The loop ends because the list it checks is finite.
                    for (int sequence = 1; ; sequence++)
                    {
                        newName = sequence == 1
                            ? itemTitle
                            : $"{itemTitle}{sequence}";

                        var exists = originalItems.Any(x => x.DisplayText == newName);
                        if (!exists)
                        {
                            break;
                        }
                    }

                    var item = db.CalculationItem.Create();
                    db.CalculationItem.Add(item);
                    LogLogic.LogChange(db.TransactionID, item.CalculationItemID, lockInfo.UserID, item, x =>
                    {
                        x.CalculationGroupID = calculationGroupID;
                        x.DisplayText = newName;
                        x.DefaultValue = decimal.Zero;
                    });
                    await db.SaveChangesAsync();
                    // The new item joins the checked list so that later passes in this call skip
                    // its name. Without this line, an itemCount of 3 would give three items with
                    // the same title.
                    originalItems.Add(item);

                    // The base row has no income category. Groups that allow special income also
                    // get one extra row for each income category of the calculation.
                    CreateHelper.CreateRTCItem(db, header.RTCHeaderID, calculationGroupID, item.CalculationItemID, null, decimal.Zero, lockInfo);
                    // Will add the income categories to the RTC item if the calculation group is for income.
                    if (calculationGroup.AllowSpecialIncome && incomeCategories.Count > 0)
                    {
                        foreach (var incomeCategory in incomeCategories)
                        {
                            CreateHelper.CreateRTCItem(db, header.RTCHeaderID, calculationGroupID, item.CalculationItemID, incomeCategory.CompanyIncomeCategoryID, decimal.Zero, lockInfo);
                        }
                    }
                    // Changes are saved after each item, so the items created before a failure
                    // stay in the database.
                    await db.SaveChangesAsync();
                }

                // The items are read again after saving so that the sequencing below includes the
                // new rows.
                var calcItems = FetchHelper.SelectCalculationItemsRTCByHeader(db, header.RTCHeaderID);

                calcItems = calcItems.FilterByGroup(calculationGroupID);
                
                // Sequencing covers only the items of this group.
                ModifyHelper.SequenceCalculationItems(db, calcItems);
            }
            finally
            {
                // This runs whether or not the method fails, so a once-off screen lock is always
                // released.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

#if NOT_YET_COMPILING // another program version (PortalCache, TaxPeriodPortalType, LockInfo.TaxPeriodID/CompanyID ... declared nowhere); only copy, called by nothing built
        public static async Task EditCell(IRenveFenDbContext db, string cellAddress, int row, string itemType, long itemID, LockInfo lockInfo)
        {
            try
            {
                // A blank address returns before any lock is taken. The finally block still runs
                // and releases a once-off lock.
                if (string.IsNullOrWhiteSpace(cellAddress))
                {
                    return;
                }

                await AccessLogic.GetLockOrFail(db, lockInfo);
                var workbook = await PortalCache.GetWorkbook(db, TaxPeriodPortalType.RTC, lockInfo.TaxPeriodID, lockInfo.CompanyID, lockInfo.UserID);
                // The scoped lock is disposed when the block ends, including on the early return
                // for an unknown type.
                using (workbook.Lock.AquireScoped(100))
                {
                    workbook.TaxPeriodLock.AquireNewLock(lockInfo.TaxPeriodID, lockInfo.UserID);
                    var worksheet = workbook.Workbook.GetTaxPeriodSheet();
                    // The item type is matched without regard to case or surrounding spaces. An
                    // unknown value is logged, and the cell is left unchanged.
                    if (!Enum.TryParse(itemType.Trim(), true, out CalcItemType type))
                    {
                        log.Error($"Can't initialise {nameof(CalcItemType)}, from [itemType ({itemType})]");
                        return;
                    }

                    // The cell marker depends on whether the item type is numeric, so numeric and
                    // text items map to different cells.
                    var mark = CellHelper.GetCellMarker(cellAddress, row, type.GetIsNumeric());
                    var cell = worksheet.Cells[mark];
                    switch (type)
                    {
                        case CalcItemType.CalcItem:
                            var calcItem = db.CalculationItem.Where(x => x.CalculationItemID == itemID).FirstOrDefault();
                            // A missing item writes an empty string, which clears the cell and
                            // does not fail.
                            cell.Value = calcItem == null ? string.Empty : calcItem.DisplayText;
                            break;
                        case CalcItemType.CalcComment:
                        case CalcItemType.CalcDocItem:
                        case CalcItemType.CalcReviewItem:
                            // The three text-based types share the styling and CDATA wrapping
                            // below; only the source table differs.
                            string text = null;
                            switch (type)
                            {
                                case CalcItemType.CalcComment:
                                    var calcComment = db.CalcComments.Where(x => x.Id == itemID).FirstOrDefault();                                
                                    text = calcComment == null ? string.Empty : calcComment.CommentText;
                                    break;
                                case CalcItemType.CalcDocItem:
                                    var calcDocItem = db.CalcDocumentItems.Where(x => x.Id == itemID).FirstOrDefault();
                                    text = calcDocItem == null ? string.Empty : calcDocItem.ItemText;
                                    break;
                                case CalcItemType.CalcReviewItem:
                                    var calcReviewItem = db.CalcReviewComments.Where(x => x.Id == itemID).FirstOrDefault();
                                    text = calcReviewItem == null ? string.Empty : calcReviewItem.CommentText;
                                    break;
                            }

                            // The text style is applied before the value is set. The value is
                            // wrapped in CDATA, so a missing record still produces an empty CDATA
                            // block.
                            cell.AssignTextStyle();
                            cell.SetValue($"<![CDATA[{text}]]>");
                            break;
                    }
                    // The workbook is touched only after the cell has been written.
                    PortalCache.TouchWorkbook(db, workbook, lockInfo);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
            finally
            {
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
#endif

#if NOT_YET_COMPILING // another program version (PortalCache, CellHelper, CalcItemType, FetchHelper.PopulateSelectTrack declared nowhere); only copy, called by nothing built
        public static async Task PasteCell(IRenveFenDbContext db, XmlDataGridMultiplePaste cell, LockInfo lockInfo)
        {
            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);
                Func<CalculationItem, CalculationItem> trackCalculationItem = so => DatabaseSelector.TrackCalculationItem(db, so.CalculationItemID);
                switch (cell.CellType)
                {
                    case CalcItemType.CalcGroup:
                        // When the cell value matches no existing group, it is treated as the XML
                        // of a copied group, and a new group is created from it.
                        var calcGroups = FetchHelper.PopulateSelectTrack<CalculationGroup>(db, cell.CellValue);
                        if (calcGroups.Count == 0)
                        {
                            // The delegate marks the copy as an RTC group and removes its template
                            // link.
                            await CopyTemplateItems(db, cell.CellValue, lockInfo, newCalcGroup =>
                            {
                                newCalcGroup.ForRTC = true;
                                newCalcGroup.CalculationTemplateID = null;
                            });
                            break;
                        }

                        // When groups already exist, only their title and modification details
                        // change.
                        await calcGroups.Track((Func<CalculationGroup, CalculationGroup>)(so => DatabaseSelector.TrackCalculationGroup(db, so.CalculationGroupID))).ForEach(x =>
                        {
                            x.DisplayText = cell.CellDisplaytext;
                            x.ModifiedByUserID = lockInfo.UserID;
                            x.DateModified = DateTime.Now;
                        }).SaveChangesAsync(db);
                        break;
                    case CalcItemType.CalcItem:
                        var calcItems = FetchHelper.PopulateSelectTrack<CalculationItem>(db, cell.CellValue);
                        // When the value matches no existing item, it is treated as copied item
                        // XML, and the items are placed in a new group named "PASTED ITEMS".
                        if (calcItems.Count == 0)
                        {
                            var xDoc = XmlHelper.LoadXml(cell.CellValue, "CalculationItem");
                            // XML that does not load ends the paste with nothing created. The
                            // finally block still releases a once-off lock.
                            if (xDoc == null)
                            {
                                return;
                            }

                            var docString = xDoc.ToXmlString();
                            var calcGroup = new CalculationGroup();
                            calcGroup.LoadFromXmlElement(XmlHelper.GetFirst(xDoc, "CalculationGroup"));
                            // Sequence and group code are reset to zero for the new group, not
                            // taken from the pasted XML.
                            calcGroup.Sequence = 0;
                            calcGroup.GroupCode = 0;
                            calcGroup.DisplayText = "PASTED ITEMS";
                            calcGroup.ForRTC = true;
                            var newCalcGroup = PopulateOnDatabase(db, calcGroup, x =>
                            {
                                
                                x.CreatedByUserID = lockInfo.UserID;
                                x.DateCreated = DateTime.Now;
                                x.ModifiedByUserID = lockInfo.UserID;
                                x.DateModified = x.DateCreated;
                                return x;
                            });
                            var xml = XmlHelper.LoadXmlFile(docString, "CalculationItem");
                            var sheet = new DataSheet();
                            sheet.CreateSchema(xml, "CalculationItem");
                            ConvertHelper.ConvertFromElementNodes(sheet.DataTable, xml);
                            foreach (DataRow row in sheet.DataTable.Rows)
                            {
                                // Convert.ToInt32 throws if a row has no numeric
                                // LinkedCalculationItemID or Sequence. The catch below logs that
                                // exception, and any items already created remain.
                                var item = CreateHelper.CreateCalculationItem(db,
                                    calculationGroupID: newCalcGroup.CalculationGroupID,
                                    displayText: row["DisplayText"].ToString(),
                                    linkedCalcItemID: Convert.ToInt32(row["LinkedCalculationItemID"]),
                                    sequence: Convert.ToInt32(row["Sequence"]),
                                    forTemplate: false,
                                    lockInfo: lockInfo);
                            }

                            var documents = docString.GetXmlElements("CalculationDocument");
                            foreach (var calcDocument in documents)
                            {
                                // Documents named in the pasted XML are found by their numeric
                                // DocCode. Codes with no matching document are skipped, and the
                                // others are unhidden.
                                var doc = DatabaseSelector.SelectCalcDocumentByCode(db, Convert.ToInt32(XmlHelper.GetSingleValue(calcDocument, "DocCode")));
                                if (doc == null)
                                {
                                    continue;
                                }
                                doc.Hidden = false;
                            }
                            break;
                        }
                        await calcItems.Track(trackCalculationItem).ForEach(x =>
                        {
                            x.DisplayText = cell.CellDisplaytext;
                            x.ModifiedByUserID = lockInfo.UserID;
                            x.DateModified = DateTime.Now;
                        }).SaveChangesAsync(db);

                        break;
                    // Pasting onto an RTC item has no effect.
                    case CalcItemType.CalcRTCItem:
                        break;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
            finally
            {
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
#endif

#if NOT_YET_COMPILING // another program version (CalcItemType, FetchHelper.PopulateSelectTrack declared nowhere); only copy, called by nothing built
        public static async Task CopyTemplateItems(IRenveFenDbContext db, string xmlString, LockInfo lockInfo, Action<CalculationGroup> onBeforeAdd = null)
        {
            try
            {
                await AccessLogic.GetLockOrFail(db, lockInfo);
                // Input that does not load as group XML ends the call. The finally block still
                // runs.
                XmlDocument xDoc = XmlHelper.LoadXml(xmlString, "CalculationGroup");
                if (xDoc == null)
                {
                    return;
                }

                // The document is kept as a string so that the items and documents can be read
                // from the same source later.
                string curXML = xDoc.ToXmlString();
                CalculationGroup calcGroup = new CalculationGroup();
                XmlHelper.LoadXml(XmlHelper.GetFirst(xDoc, "CalculationGroup"), ref calcGroup);
                // The copy always starts with these fixed settings, whatever the source group had:
                // it is visible and editable, and has no children, special income, DTC mapping,
                // linked items, negative numbers or sign enforcement.
                calcGroup.Sequence = 0;
                calcGroup.GroupCode = 0;
                calcGroup.Hidden = false;
                // A group titled "Income" becomes "Income - (Copy)".
                calcGroup.DisplayText += " - (Copy)";
                calcGroup.AllowChildren = false;
                calcGroup.AllowEdit = true;
                calcGroup.AllowSpecialIncome = false;
                calcGroup.AllowDTCMap = false;
                calcGroup.LinkedItems = false;
                calcGroup.NegativeNumbers = false;
                calcGroup.EnforceSign = false;
                var newCalcGroup = PopulateOnDatabase(db, calcGroup, x =>
                {
                    x.CalculationGroupID = calcGroup.CalculationGroupID;
                    x.Sequence = calcGroup.Sequence;
                    x.GroupCode = calcGroup.GroupCode;
                    x.Hidden = calcGroup.Hidden;
                    x.DisplayText = calcGroup.DisplayText;
                    x.AllowChildren = calcGroup.AllowChildren;
                    x.AllowEdit = calcGroup.AllowEdit;
                    x.AllowSpecialIncome = calcGroup.AllowSpecialIncome;
                    x.AllowDTCMap = calcGroup.AllowDTCMap;
                    x.LinkedItems = calcGroup.LinkedItems;
                    x.NegativeNumbers = calcGroup.NegativeNumbers;
                    x.EnforceSign = calcGroup.EnforceSign;
                    x.CalculationTemplateID = calcGroup.CalculationTemplateID;
                    // The copy is always stored as a template group.
                    x.ForTemplate = true;
                    x.CreatedByUserID = lockInfo.UserID;
                    x.DateCreated = DateTime.Now;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = x.DateCreated;
                    onBeforeAdd?.Invoke(x);
                    return x;
                });
                // The items are read from the saved string, not from xDoc, so their rows come from
                // the same XML the group was loaded from.
                XmlDocument xml = XmlHelper.LoadXmlFile(curXML, "CalculationItem");
                var sheet = new DataSheet();
                sheet.CreateSchema(xml, "CalculationItem");
                ConvertHelper.ConvertFromElementNodes(sheet.DataTable, xml);
                foreach (DataRow row in sheet.DataTable.Rows)
                {
                    // Each row becomes an item in the new group. The final true marks the item as
                    // a template item.
                    var ci = CreateHelper.CreateCalculationItem(db, newCalcGroup.CalculationGroupID, row["DisplayText"].ToString(), Convert.ToInt32(row["LinkedCalculationItemID"]), Convert.ToInt32(row["Sequence"]), true, lockInfo);
                    // RTC items, comments, document items and review comments that refer to the
                    // new item are logged and re-pointed to it, with this user as the modifier.
                    foreach (var i in db.RTCItem.Where(x => x.CalculationItemID == ci.CalculationItemID))
                    {
                        LogLogic.LogChange(db.TransactionID, i.RTCItemID, lockInfo.UserID, i, x =>
                        {
                            x.CalculationItemID = ci.CalculationItemID;
                            x.ModifiedByUserID = lockInfo.UserID;
                            x.DateModified = DateTime.Now;
                        });

                        foreach (var comm in db.CalcComments.Where(x => x.CalculationItemID == i.CalculationItemID))
                        {
                            LogLogic.LogChange(db.TransactionID, comm.Id, lockInfo.UserID, comm, x =>
                            {
                                x.CalculationItemID = ci.CalculationItemID;
                                x.ModifiedByUserID = lockInfo.UserID;
                                x.DateModified = DateTime.Now;
                            });
                        }

                        foreach (var docItem in db.CalcDocumentItems.Where(x => x.CalculationItemID == i.CalculationItemID))
                        {
                            LogLogic.LogChange(db.TransactionID, docItem.Id, lockInfo.UserID, docItem, x =>
                            {
                                x.CalculationItemID = ci.CalculationItemID;
                                x.ModifiedByUserID = lockInfo.UserID;
                                x.DateModified = DateTime.Now;
                            });
                        }

                        foreach (var reviewItem in db.CalcReviewComments.Where(x => x.CalculationItemID == i.CalculationItemID))
                        {
                            LogLogic.LogChange(db.TransactionID, reviewItem.Id, lockInfo.UserID, reviewItem, x =>
                            {
                                x.CalculationItemID = ci.CalculationItemID;
                                x.ModifiedByUserID = lockInfo.UserID;
                                x.DateModified = DateTime.Now;
                            });
                        }
                    }
                }

                // Documents referenced by code are unhidden. Codes with no match are skipped.
                var documents = curXML.GetXmlElements("CalculationDocument");
                foreach (var calcDocument in documents)
                {
                    var doc = DatabaseSelector.SelectCalcDocumentByCode(db, Convert.ToInt32(XmlHelper.GetSingleValue(calcDocument, "DocCode")));
                    if (doc == null)
                    {
                        continue;
                    }
                    doc.Hidden = false;
                }

                // Everything is saved once at the end, so an exception before this point leaves
                // nothing from this copy saved.
                await db.SaveChangesAsync();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
            finally
            {
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }
#endif

        /// <summary>
        /// Shared logger used by every method of this class.
        /// </summary>
#if OTHER_VERSION // the same field is built from RTCLogic.AddMapping.cs
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(RTCLogic));
#endif
    }
}
