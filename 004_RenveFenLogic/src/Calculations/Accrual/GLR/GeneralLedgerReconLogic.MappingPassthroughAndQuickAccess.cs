using DevExpress.Spreadsheet;
using NJsonSchema;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Data.JsonSchemas;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;

using MoreLinq;

namespace RenveFen.Logic.Calculations.Accrual.GLR
{
    public static partial class GeneralLedgerReconLogic
    {
#if OTHER_VERSION // written for another model (GLRItem.Fields/IsDeleted/Order, GLRJournal.IsNotNull, XmlDataGridMultiplePaste.RowValue/Key, ApplicationStateProvider, CloneManager, db.TransactionLog); the copies built are in GeneralLedgerReconLogic.AddJournalAndItem/GeneralLedgerReconLogic.CreateXml/GeneralLedgerReconLogic.GetXmlAndDelete/GeneralLedgerReconLogic.MapAndMoveItems/GeneralLedgerReconLogic.SwapJournalAndUnmap/GeneralLedgerReconLogic.JournalValueUpdates/GeneralLedgerReconLogic.QuickAccessAndAccountNumber.cs
        public static async Task SwapGLRJournal(IRenveFenDbContext db, long itemID, LockInfo lockInfo)
        {
            try
            {
                // Matches the entry where this item is the debit side with a positive value, or
                // the credit side with a negative value. SingleOrDefault throws if more than one
                // entry matches.
                var journal = db.GLRJournal
                .Where(j => (j.DRItemID == itemID && j.Value > 0)
                || (j.CRItemID == itemID && j.Value < 0))
                .SingleOrDefault();

                if (journal != null)
                {
                    var drItemID = journal.DRItemID;
                    var crItemID = journal.CRItemID;

                    // Swapping the sides and negating the value keeps the same entry under the
                    // other sign. For example DR=5, CR=9, Value=100 becomes DR=9, CR=5,
                    // Value=-100, which the query above still finds for item 5, so a second call
                    // swaps it back.
                    journal.DRItemID = crItemID;
                    journal.CRItemID = drItemID;
                    journal.Value = -journal.Value;

                    ((ModifiedFieldsBaseObject)journal).ModifiedByUserID = lockInfo.UserID;
                    ((ModifiedFieldsBaseObject)journal).DateModified = DateTime.Now;

                    // Saves only when an entry matched. With no match, nothing is saved.
                    await db.SaveChangesAsync();
                }
            }
            catch
            {
                throw;
            }
            finally
            {
            }
        }

        public static async Task UpdateGLRJournalCR(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo)
        {
            try
            {
                foreach (var cell in cellValues)
                {
                    var decValue = default(decimal);
                    // If non-empty pasted text does not parse (current culture), the cell is
                    // skipped. Empty text leaves decValue at 0, so the entry's amount is set to zero.
                    if (!decimal.TryParse(cell.CellDisplaytext, out decValue) && !string.IsNullOrWhiteSpace(cell.CellDisplaytext))
                    {
                        continue;
                    }

                    var itemId = default(long);
                    // An unparsable row value leaves itemId at 0.
                    long.TryParse(cell.RowValue, out itemId);

                    // Only credit-side entries with a non-negative value are updated.
                    // SingleOrDefault throws if there is more than one for the item.
                    var journalEntry = db.GLRJournal.Where(j => j.CRItemID == itemId && j.Value >= 0).SingleOrDefault();
                    if (journalEntry.IsNotNull())
                    {
                        journalEntry.Value = decValue;
                        LogLogic.LogChange(db.TransactionID, journalEntry.GLRJournalID, lockInfo.UserID, journalEntry
                            , x =>
                            {
                                x.Value = decValue;

                                x.ModifiedByUserID = lockInfo.UserID;
                                x.DateModified = System.DateTime.Now;
                            });
                    }
                }

                // One save covers all pasted cells. If any cell throws, no earlier cell in the
                // batch is saved.
                await db.SaveChangesAsync().ConfigureAwait(true);
            }
            catch
            {
                throw;
            }
            finally
            {
            }
        }

        public static async Task AddGLRItem(IRenveFenDbContext db, int glrHeaderID, string description, LockInfo lockInfo)
        {
            try
            {
                GLRItem item = db.GLRItem.Create();

                LogLogic.LogChange(db.TransactionID, item.GLRItemID, lockInfo.UserID, item, x =>
                {
                    x.Description = description;

                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = System.DateTime.Now;
                    x.Fields = null;
                });

                // Takes the highest Order among non-deleted items of the header. With no items the
                // result is 0, so the first item gets Order 1.
                int order = db.GLRItem.Where(i => i.IsDeleted == false && i.GLRHeader.GLRHeaderID == glrHeaderID).Max(i => (int?)i.Order) ?? 0;
                ((ModifiedFieldsBaseObject)item).ModifiedByUserID = lockInfo.UserID;
                ((ModifiedFieldsBaseObject)item).DateModified = System.DateTime.Now;
                item.GLRHeaderID = glrHeaderID;
                item.Order = order + 1;

                db.GLRItem.Add(item);
                // This synchronous save runs before the passthrough call so that the passthrough
                // gets the stored GLRItemID.
                db.SaveChanges();

                AddGLRJournalPassthrough(db, item.GLRItemID, glrHeaderID, lockInfo);

                await db.SaveChangesAsync().ConfigureAwait(true);

                // Clients are notified only after both saves have succeeded.
                await ApplicationStateProvider.Notify(nameof(ApplicationState.GLRItemsChanged), glrHeaderID).ConfigureAwait(true);
            }
            catch
            {
                throw;
            }
            finally
            {
            }
        }

        public static async Task DeleteGLRItem(IRenveFenDbContext db, int glrHeaderID, long currentItemID, LockInfo lockInfo)
        {
            try
            {
                var currentItem = (from i in db.GLRItem
                                   where !i.IsDeleted && i.GLRItemID == currentItemID
                                   select i).SingleOrDefault();

                if (currentItem.IsNotNull())
                {
                    // Every mapping found for the item is unlinked.
                    foreach (var currentMapping in (from m in db.GLRMapping where m.GLRItemID == currentItemID select m).ToList())
                    {
                        var ddtItemId = currentMapping?.DDTItemID;
                        if (ddtItemId != null)
                        {
                            // SingleOrDefault throws if several mappings share this DDT item.
                            var ddtMapping = (from m in db.GLRMapping where m.DDTItemID == ddtItemId select m).SingleOrDefault();
                            LogLogic.LogChange(db.TransactionID, ddtMapping.GLRMappingID, lockInfo.UserID, ddtMapping, x =>
                            {
                                x.DDTItem = null;

                                ((ModifiedFieldsBaseObject)x).ModifiedByUserID = lockInfo.UserID;
                                ((ModifiedFieldsBaseObject)x).DateModified = System.DateTime.Now;
                            });
                        }

                        // The mapping links are cleared before the item is soft-deleted. All of it
                        // goes in the one save below.
                        LogLogic.LogChange(db.TransactionID, currentMapping.GLRMappingID, lockInfo.UserID, currentMapping, x =>
                        {
                            x.GLRItem = null;

                            x.ModifiedByUserID = lockInfo.UserID;
                            x.DateModified = System.DateTime.Now;
                        });
                    }

                    ((ModifiedFieldsBaseObject)currentItem).ModifiedByUserID = lockInfo.UserID;
                    ((ModifiedFieldsBaseObject)currentItem).DateModified = System.DateTime.Now;
                    ((ModifiedFieldsBaseObject)currentItem).IsDeleted = true;

                    // The item is flagged IsDeleted, not removed. Other items keep their Order
                    // values, so gaps can remain, but sort order still holds.
                    await db.SaveChangesAsync();

                    await ApplicationStateProvider.Notify(nameof(ApplicationState.GLRItemsChanged), glrHeaderID);
                }
            }
            catch
            {
                throw;
            }
            finally
            {
            }
        }

        public static async Task MoveItemUp(IRenveFenDbContext db, int glrHeaderID, long currentItemID, LockInfo lockInfo)
        {
            try
            {
                var currentItem = (from i in db.GLRItem
                                   where !i.IsDeleted && i.GLRItemID == currentItemID
                                   select i).SingleOrDefault();

                var items = (from i in db.GLRItem
                             where !i.IsDeleted && i.GLRHeaderID == glrHeaderID
                             orderby i.Order
                             select i).ToList();

                var index = items.FindIndex(i => i.GLRItemID == currentItemID);
                // If the item is first in the list (index 0), or is not found (-1), ElementAt
                // throws ArgumentOutOfRangeException.
                var previousItem = items.ElementAt(index - 1);

                LogLogic.LogChange(db.TransactionID, currentItem.GLRItemID, lockInfo.UserID, currentItem, x =>
                {
                    // The swap moves each item by one and assumes neighbouring Order values differ
                    // by one. For example 3 and 2 become 2 and 3.
                    x.Order = x.Order - 1;

                    ((ModifiedFieldsBaseObject)x).ModifiedByUserID = lockInfo.UserID;
                    ((ModifiedFieldsBaseObject)x).DateModified = System.DateTime.Now;
                });
                LogLogic.LogChange(db.TransactionID, previousItem.GLRItemID, lockInfo.UserID, previousItem, x =>
                {
                    x.Order = x.Order + 1;

                    ((ModifiedFieldsBaseObject)x).ModifiedByUserID = lockInfo.UserID;
                    ((ModifiedFieldsBaseObject)x).DateModified = System.DateTime.Now;
                });

                await db.SaveChangesAsync();

                await ApplicationStateProvider.Notify(nameof(ApplicationState.GLRItemsChanged), glrHeaderID);
            }
            catch
            {
                throw;
            }
            finally
            {
            }
        }

        public static async Task MoveItemDown(IRenveFenDbContext db, int glrHeaderId, long currentItemID, LockInfo lockInfo)
        {
            try
            {
                var currentItem = (from i in db.GLRItem
                                   where !i.IsDeleted && i.GLRItemID == currentItemID
                                   select i).SingleOrDefault();

                var items = (from i in db.GLRItem
                             where !i.IsDeleted && i.GLRHeaderID == glrHeaderId
                             orderby i.Order
                             select i).ToList();

                var index = items.FindIndex(i => i.GLRItemID == currentItemID);
                // If the item is last, or is not found, ElementAt throws.
                var nextItem = items.ElementAt(index + 1);

                LogLogic.LogChange(db.TransactionID, currentItem.GLRItemID, lockInfo.UserID, currentItem, x =>
                {
                    // Mirror of MoveItemUp: the current item goes down one and its neighbour goes
                    // up one. For example 2 and 3 become 3 and 2.
                    x.Order = x.Order + 1;

                    ((ModifiedFieldsBaseObject)x).ModifiedByUserID = lockInfo.UserID;
                    ((ModifiedFieldsBaseObject)x).DateModified = System.DateTime.Now;
                });
                LogLogic.LogChange(db.TransactionID, nextItem.GLRItemID, lockInfo.UserID, nextItem, x =>
                {
                    x.Order = x.Order - 1;

                    ((ModifiedFieldsBaseObject)x).ModifiedByUserID = lockInfo.UserID;
                    ((ModifiedFieldsBaseObject)x).DateModified = System.DateTime.Now;
                });

                await db.SaveChangesAsync();

                await ApplicationStateProvider.Notify(nameof(ApplicationState.GLRItemsChanged), glrHeaderId);
            }
            catch
            {
                throw;
            }
            finally
            {
            }
        }

        public static async Task UpdateJsonQuickAccessField(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues)
        {
            try
            {
                // One new journal is created before the loop and is used only where no journal
                // exists for a row.
                var glrJournal = db.GLRJournal.Create();

                foreach (var cell in cellValues)
                {
                    var cellDisplayText = cell.CellDisplaytext;
                    var glrItemId = Int64.TryParse(cell.RowValue, out var itemId) ? itemId : 0;
                    // Quick-access values live on a journal whose debit and credit are both this
                    // item and whose value is 0.
                    var journal = db.GLRJournal.FirstOrDefault(j => (j.DRItemID == glrItemId && j.CRItemID == glrItemId && j.Value == 0));

                    var glrItem = db.GLRItem.FirstOrDefault(j => j.GLRItemID == glrItemId);

                    // Items whose Fields is null are skipped entirely, and their pasted cells are
                    // ignored.
                    if (glrItem.Fields != null)
                    {
                        var extensionData = JObject.Parse(glrItem.Fields);
                        if (journal?.Fields != null)
                        {
                            extensionData.Merge(JObject.Parse(journal.Fields), new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
                        }
                        // Only schema properties flagged as quick access may be written. Any other
                        // key in the paste is ignored.
                        var propertyNames = RenveFen.Data.JsonSchemas.GLRJournalJsonSchema.GetSchema()
                            .Properties
                            .Where(x => x.Value.GetQuickAccess())
                            .Select(x => x.Key).ToList();


                        if (propertyNames.Contains(cell.Key))
                        {
                            // The pasted text is stored as a JSON string value, whatever the
                            // property type.
                            extensionData[cell.Key] = cellDisplayText;

                            if (journal.IsNotNull())
                            {
                                var beforeUpdate = journal.Fields.ToJObject();
                                var afterUpdate = extensionData.ToJson();
                                var logChange = CloneManager.DeepCompareJson(beforeUpdate, afterUpdate);

                                // A log row is written only when the compare finds a difference.
                                if (logChange != null)
                                {
                                    var newChangeSet = db.TransactionLog.Create();
                                    newChangeSet.Source = "GLR";
                                    newChangeSet.Target = "Listen";
                                    newChangeSet.Entity = "GLRJournal";
                                    newChangeSet.EntityID = journal.GLRJournalID;
                                    newChangeSet.ModifiedBeforeValue = beforeUpdate.ToJson(Formatting.None);
                                    newChangeSet.ModifiedAfterValue = afterUpdate.ToJson(Formatting.None);
                                    newChangeSet.ModifiedByUserID = journal.ModifiedByUserID;
                                    newChangeSet.DateModified = DateTime.Now;

                                    db.TransactionLog.Add(newChangeSet);
                                }

                                // Save the changes to the journal record and datagrid
                                journal.Fields = extensionData.ToString(Formatting.None);
                                // Each cell is saved on its own, so earlier cells stay saved if a
                                // later one throws.
                                await db.SaveChangesAsync();
                            }
                            else
                            {
                                glrJournal.DRItemID = glrItemId;
                                glrJournal.CRItemID = glrItemId;
                                glrJournal.Value = decimal.Zero;
                                glrJournal.CreatedByUserID = glrItem.CreatedByUserID;
                                glrJournal.DateCreated = DateTime.Now;
                                glrJournal.ModifiedByUserID = glrItem.ModifiedByUserID;
                                glrJournal.DateModified = glrJournal.DateCreated;
                                glrJournal.GLRHeaderID = glrItem.GLRHeaderID;
                                glrJournal.Fields = extensionData.ToString(Formatting.None);
                                // The new journal copies the item's header and user stamps and
                                // holds the merged fields.
                                db.GLRJournal.Add(glrJournal);

                                await db.SaveChangesAsync();
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
            finally
            {
            }
        }
#endif

        public static GLRMapping AddGLRMappingPassthrough(IRenveFenDbContext db, int glrHeaderID, long glrItemID, long disbsItemID, bool ddt, LockInfo lockInfo)
        {
            try
            {

                var mapping = db.GLRMapping.Create();

                LogLogic.LogChange(db.TransactionID, mapping.GLRMappingID, lockInfo.UserID, mapping, x =>
                {
                    x.CreatedByUserID = lockInfo.UserID;
                    x.DateCreated = System.DateTime.Now;
                    x.ModifiedByUserID = lockInfo.UserID;
                    x.DateModified = x.DateCreated;
                    x.GLRHeaderID = glrHeaderID;
                    x.GLRItemID = glrItemID;
                    // The ddt flag decides which column receives the id. The other column is set
                    // to null. For example ddt=true with id 42 gives DDTItemID=42 and
                    // DISBSItemID=null.
                    x.DISBSItemID = ddt ? default(long?) : disbsItemID;
                    x.DDTItemID = ddt ? disbsItemID : default(long?);
                    // The mapping is added inside the logging callback. The caller saves it.
                    db.GLRMapping.Add(x);
                });

                return mapping;
            }
            catch
            {
                throw;
            }
            finally
            {
            }
        }

#if OTHER_VERSION // written for another model (GLRItem.Fields/IsDeleted/Order, GLRJournal.IsNotNull, XmlDataGridMultiplePaste.RowValue/Key, ApplicationStateProvider, CloneManager, db.TransactionLog); the copies built are in GeneralLedgerReconLogic.AddJournalAndItem/GeneralLedgerReconLogic.CreateXml/GeneralLedgerReconLogic.GetXmlAndDelete/GeneralLedgerReconLogic.MapAndMoveItems/GeneralLedgerReconLogic.SwapJournalAndUnmap/GeneralLedgerReconLogic.JournalValueUpdates/GeneralLedgerReconLogic.QuickAccessAndAccountNumber.cs (CreateGeneralLedgerReconXml: GeneralLedgerReconLogic.CreateXml.cs, written for the model)
        public static async Task MapItems(IRenveFenDbContext db, int glrHeaderID, long glrItemID, List<MapInfo> disbsItems, LockInfo lockInfo)
        {
            try
            {
                foreach (var disbsItem in disbsItems)
                {
                    // long.Parse throws on a non-numeric id. Single throws if the DISBS item does
                    // not exist, so a bad id stops the whole batch before saving.
                    var disbsItemId = long.Parse(disbsItem.MapId);
                    var disbsCalcItem = db.DISBSItem.Where(c => c.DISBSItemID == disbsItemId).Single();

                    // The ddt flag is the inverse of StapleError. When StapleError is false, the
                    // id goes to DDTItemID.
                    AddGLRMappingPassthrough(db, glrHeaderID, glrItemID, disbsItemId, !disbsItem.StapleError, lockInfo);
                }

                await db.SaveChangesAsync();

                await ApplicationStateProvider.Notify(nameof(ApplicationState.GLRItemsChanged), glrHeaderID);
            }
            catch
            {
                throw;
            }
            finally
            {
            }
        }

        public static async Task UnmapItems(IRenveFenDbContext db, int glrHeaderID, List<MapInfo> mapItems, LockInfo lockInfo)
        {
            try
            {
                foreach (var mapItem in mapItems)
                {
                    var mappingItemId = long.Parse(mapItem.MapId);
                    var mapping = db.GLRMapping.Where(c => c.GLRMappingID == mappingItemId).Single();
                    // The cast throws if the mapping has no DISBSItemID.
                    var disbsItemId = (long)mapping.DISBSItemID;
                    var disbsCalcItem = db.DISBSItem.Where(c => c.DISBSItemID == disbsItemId).Single();

                    LogLogic.LogChange(db.TransactionID, mapping.GLRMappingID, lockInfo.UserID, mapping, x =>
                    {
                        // Unmapping is a soft delete. The row stays with IsDeleted set.
                        x.IsDeleted = true;

                        x.ModifiedByUserID = lockInfo.UserID;
                        x.DateModified = System.DateTime.Now;
                    });
                }

                await db.SaveChangesAsync();

                await ApplicationStateProvider.Notify(nameof(ApplicationState.GLRItemsChanged), glrHeaderID);
            }
            catch
            {
                throw;
            }
            finally
            {
            }
        }

        internal static async Task<GridResult> CreateGLRMappingXML(IRenveFenDbContext db, int glrHeaderID, int calcHeaderID, LockInfo lockInfo, string[] roles)
        {
            // Get the journal, year and calcId for this glrHeaderID
            var journal = db.GLRHeader.Where(d => d.GLRHeaderID == glrHeaderID).Select(d => d.GLRJournal).SingleOrDefault();
            var year = journal.TaxPeriod.Year;
            var companyId = journal.CompanyID;

            // Picks the capital-deduction category for the journal's year if it is not deleted, or
            // the one for the following year in any state. For example, for 2022 it matches a live
            // 2022 row or any 2023 row.
            var capitalDeduction = db.Company.Where(c => c.CompanyID == journal.CompanyID).Select(c => c.CapitalDeductionIncomeCategory.SingleOrDefault(ci => (ci.TaxPeriod.Year == year && ci.IsDeleted == false) || ((ci.TaxPeriod.Year > year) && (ci.TaxPeriod.Year - year) == 1))).FirstOrDefault();
            var canUploadAccess = RenveFenStore.HasReadAccess(roles, Enums.Method.UploadGLRFile);
            var combineCurrencies = db.Company.Where(c => c.CompanyID == journal.CompanyID).Select(c => c.CombineCurrenciesWhenMatching).SingleOrDefault();
            // Latest Australian income tax period, by year and then by start date. First throws if
            // there is none.
            var currentTaxPeriod = db.TaxPeriod.Where(tp => tp.TaxTypeStructure.Country.CountryCode == "AU" && tp.TaxType.TaxTypeCode == "INCOME").OrderByDescending(x => x.Year).ThenByDescending(x => x.StartDussDate).First();


            // When the latest period's year is 2023, the category is looked up again using 2023
            // instead of the journal's year.
            if (currentTaxPeriod.IsNotNull() && currentTaxPeriod.Year == 2023 && capitalDeduction != null)
            {
                capitalDeduction = db.Company.Where(c => c.CompanyID == companyId).Select(c => c.CapitalDeductionIncomeCategory.SingleOrDefault(ci => (ci.TaxPeriod.Year == 2023 && ci.IsDeleted == false) || ((ci.TaxPeriod.Year > 2023) && (ci.TaxPeriod.Year - 2023) == 1))).FirstOrDefault();
            }

            // Get the metadata for all DISBS items for this year (including ACCRUE_C)
            var disbsItems = db.jp_GL_Calculation_Items_List(glrHeaderID, calcHeaderID).Where((i) => (i.CalculationGroup != "DISBS_D" || (i.CalculationGroup == "DISBS_D" && i.CalculationItem == "Deferred tax (liability) / asset")) && (i.CalculationDescription != "Total")).ToList();

            // Loop over all related calc groups (so not ACCRUE_*) and filter using data from DATA_TAX_BASIS_GROUP_LOOKUP (groups which apply to all calc types for this year, or the target "glrCalcTypeId")
            // For each of those items, build the UI meta-data, including the info on whether they've been mapped + what they've been mapped to

            var calcGroup = db.CalculationGroup.Where(g => g.GroupCode.Contains("GLR"));
            // Used by the XML builder together with the GLR groups above.
            var disbsGroup = db.CalculationGroup.Where(g => g.GroupCode == "DISBS_D");

            // Groups that apply to every calculation type for the year, plus those for this
            // journal's type, plus every GLR group. Union removes duplicate ids.
            var calcGroupIds = db.DataTaxBasisGroupLookup
                .Where(s => s.TaxPeriodYear == year && s.GLRCalculationTypeID == null)
                .Select(s => s.CalculationGroupID)
                .Union(db.DataTaxBasisGroupLookup.Where(s => s.GLRCalculationTypeID == journal.GLRCalculationTypeID && s.TaxPeriodYear == year).Select(s => s.CalculationGroupID))
                .Union(calcGroup.Select(g => g.CalculationGroupID));

            var deductionIcId = capitalDeduction;

            var unitLowestEnteredItems = db.jp_GL_Calculation_Mapping_MoreLinq().ToList();

            // When a category is found, its own item is removed from the list. Otherwise item 164
            // is removed and the list is sorted by group and item.
            if (capitalDeduction != null)
            {
                if (capitalDeduction.IsRefined.Value)
                {
                    unitLowestEnteredItems = (from item in unitLowestEnteredItems
                                              where item.CalculationItemId != ((decimal?)capitalDeduction.IncomeCategoryID)
                                              select item).ToList();
                }
                else
                {
                    unitLowestEnteredItems = (from item in unitLowestEnteredItems
                                              where item.CalculationItemId != ((decimal?)capitalDeduction.IncomeCategoryID)
                                              select item).ToList();
                }
            }
            else
            {
                unitLowestEnteredItems = (from item in unitLowestEnteredItems
                                          where item.CalculationItemId != 164
                                          orderby item.CalculationGroup ascending, item.CalculationItem ascending
                                          select item).ToList();
            }

            // When currencies are combined, only items with no currency or with AUD (after
            // trimming) are kept.
            if (combineCurrencies)
            {
                var aud = new[] { "AUD" };
                unitLowestEnteredItems = (from item in unitLowestEnteredItems
                                          where item.CalculationItemCurrency == null || aud.Contains(item.CalculationItemCurrency.Trim())
                                          orderby item.CalculationGroup ascending, item.CalculationItem ascending
                                          select item).ToList();
            }


            return await XmlBuilder
                .CreateXml(db, disbsItems, unitLowestEnteredItems, journal, calcGroupIds, calcGroup, disbsGroup, deductionIcId, canUploadAccess, combineCurrencies, currentTaxPeriod).ConfigureAwait(true);
        }

        public static async Task<string> GetGLRMappingXML(IRenveFenDbContext db, int glrHeaderID, int calcHeaderID, LockInfo lockInfo, string[] roles)
        {
            var gridResult = await CreateGLRMappingXML(db, glrHeaderID, calcHeaderID, lockInfo, roles).ConfigureAwait(true);
            // The XML is sent unindented to keep the payload compact.
            var xml = gridResult.GetGridXml().ToString(SaveOptions.DisableFormatting);
            return xml;
        }

        internal static async Task<GridResult> CreateGeneralLedgerReconXml(IRenveFenDbContext db, int companyId, int taxPeriodId, bool export, bool showFunctionalCurrency, LockInfo lockInfo, string[] roles)
        {
            var glrJournal = db.GLRJournal
                .Where(j => j.CompanyID == companyId && j.TaxPeriodID == taxPeriodId)
                .Where(j => j.GLRCalculationType.GLRCalculationTypeCode == "PRIMARY")
                .SingleOrDefault();

            var year = glrJournal.TaxPeriod.Year;

            // Value throws if the setting has no calculation header.
            var calcHeaderId = glrJournal.CalculationTypeSetting.CalculationHeaderID.Value;

            var company = db.Company.Where(c => c.CompanyID == companyId).Single();
            var deductionIc = default(RenveFen.Framework.Model.Entities.CompanyIncomeCategory);
            // The category is looked up only when a non-deleted one exists for the journal's year.
            // Otherwise deductionIc stays null and the fallback branch below runs.
            if (company.CapitalDeductionIncomeCategory.Where(cic => cic.IsDeleted == false && cic.TaxPeriod.Year == year).IsNotEmpty())
            {
                deductionIc = company.CapitalDeductionIncomeCategory.SingleOrDefault(ci => (ci.TaxPeriod.Year == year && ci.IsDeleted == false) || ((ci.TaxPeriod.Year > year) && (ci.TaxPeriod.Year - year) == 1));
            }

            var currentTaxPeriod = db.TaxPeriod.Where(tp => tp.TaxTypeStructure.Country.CountryCode == "AU" && tp.TaxType.TaxTypeCode == "INCOME").OrderByDescending(x => x.Year).ThenByDescending(x => x.StartDussDate).First();

            var canUploadAccess = RenveFenStore.HasReadAccess(roles, Enums.Method.UploadGLRFile);

            // Get the metadata for all related calc items (favourites and visible) (excluding DISBS_D and ACCRUE_*)
            var dataForNext_xemDisbsItems = db.jp_GL_Calculation_Items_List(glrJournal.GLRHeader.GLRHeaderID, calcHeaderId).Where(i => i.CalculationGroup != "DISBS_D" && i.CalculationGroup != "ACCRUE_C" && i.CalculationDescription != "Total").ToList();
            // Optimise by only getting required fields
            var disbsItems = dataForNext_xemDisbsItems.Select(i => new { i.CalculationItemID, i.CalculationItem, i.CalculationDescription, i.CalculationGroup, i.CalculationGroupDescription, i.IsFavourite }).ToList();

            // Groups holding at least one favourite item. These limit which GLR groups appear in
            // this grid.
            var favouriteCalcGroups = disbsItems.Where(i => i.IsFavourite).Select(i => i.CalculationGroup).Distinct();

            var favouritesAsGroup = from item in disbsItems
                                    where item.IsFavourite
                                    group item by item.CalculationGroup;

            var calcGroup = db.CalculationGroup.Where(g => g.GroupCode.Contains("GLR"));
            var disbsGroup = db.CalculationGroup.Where(g => g.GroupCode == "DISBS_D");

            var calcGroupIds = db.DataTaxBasisGroupLookup
                .Where(s => s.TaxPeriodYear == year && s.GLRCalculationTypeID == null)
                .Select(s => s.CalculationGroupID)
                .Union(db.DataTaxBasisGroupLookup.Where(s => s.GLRCalculationTypeID == glrJournal.GLRCalculationTypeID && s.TaxPeriodYear == year).Select(s => s.CalculationGroupID))
                .Union(calcGroup.Where(i => favouriteCalcGroups.Contains(i.GroupCode)).Select(g => g.CalculationGroupID));


            // Fetch all the "hidden" data from the Calc UI Metadata
            var uiMetadata = db.jp_GL_Calculation_Categories_List(calcHeaderId, "", 0, "INC", 0, null, null);

            var unitLowestEnteredItems = db.jp_GL_Calculation_Mapping_MoreLinq().ToList();

            if (deductionIc != null)
            {
                // A category that is not refined leaves the list unfiltered here.
                if (deductionIc.IsRefined.Value)
                {
                    unitLowestEnteredItems = (from item in unitLowestEnteredItems
                                              where item.CalculationItemId != ((decimal?)deductionIc.IncomeCategoryID)
                                              select item).ToList();
                }
            }
            else
            {
                unitLowestEnteredItems = (from item in unitLowestEnteredItems
                                          where item.CalculationItemId != 164
                                          orderby item.CalculationGroup ascending, item.CalculationItem ascending
                                          select item).ToList();
            }

            // Without functional currency, only items with no currency or with AUD are shown.
            if (showFunctionalCurrency == false)
            {
                var aud = new[] { "AUD" };
                unitLowestEnteredItems = (from item in unitLowestEnteredItems
                                          where item.CalculationItemCurrency == null || aud.Contains(item.CalculationItemCurrency.Trim())
                                          orderby item.CalculationGroup ascending, item.CalculationItem ascending
                                          select item).ToList();
            }

            var allDeductions = db.DataCapitalDeductionItem.Where(i => i.IsDeleted == false);

            var xml = await XmlBuilder.CreateGeneralLedgerReconXml(db, null, disbsItems, unitLowestEnteredItems, glrJournal, calcGroupIds, favouritesAsGroup, allDeductions, calcGroup, disbsGroup, deductionIc, canUploadAccess, export, showFunctionalCurrency, currentTaxPeriod).ConfigureAwait(true);

            return xml;
        }

#endif

        // BuildQuickAccessFields stands only here and fits the model, so it is built (grid arguments mended to the 002 Cell.Create names)
        public static void BuildQuickAccessFields(CellList cellList, List<KeyValuePair<string, JsonSchemaProperty>> quickAccessProperties
                , List<string> uniqueQuickAccessPropertyNames, ColumnList cl, bool editable, GLRJournal glrJournal, JObject jObject)
        {
            // Vector columns to represent the JSON properties from the GLR Journal schema that have quick access
            if (quickAccessProperties.Any())
            {
                foreach (var jsp in quickAccessProperties)
                {
                    var index = uniqueQuickAccessPropertyNames.IndexOf(jsp.Key);
                    // Column names are chosen by position in the unique name list. For example
                    // ["A","B","C"] gives "RenveFenAmount" for A, "Difference" for B and
                    // "PropertyC" for C. A key missing from the list gives index -1, and the
                    // lookup then throws.
                    var colName = index == 0 ? "RenveFenAmount" : index == 1 ? "Difference" : "Property" + uniqueQuickAccessPropertyNames[index];

                    // If the journal lacks the property, the cell shows an empty string.
                    // SingleOrDefault throws if a name repeats.
                    var prop = jObject.Properties().SingleOrDefault(p => p.Name == jsp.Key);

                    var column = cl.ColumnIndex(colName);
                    // The cell is marked row-edited whenever editing is not allowed.
                    var rowEdited = !editable;
                    var cellType = CellType.QuickAccessField;
                    var keyValue = glrJournal.GLRJournalID;
                    var styleName = StyleName.Normal;
                    var val = prop?.Value.ToString() ?? string.Empty;

                    var cell = RenveFen.Data.Grid.Cell.Create<string>(column, val, styleName, readOnly: rowEdited, tagType: cellType, tagValue: keyValue, children: new RenveFen.Utilities.IXmlGenerator[]
                    {
                        new XmlList("d"){
                            // The property name travels with the cell so that a paste can be
                            // written back to the right JSON key.
                            new JsonQuickAccessFieldInfo{ PropertyName = jsp.Key },
                        }
                    });

                    cellList.Add(cell);
                }
            }
        }


#if OTHER_VERSION // the copy of GetGlrXml chosen is GeneralLedgerReconLogic.GetXmlAndDelete.cs
        public static async Task<string> GetGlrXml(IRenveFenDbContext db, int companyId, int taxPeriodId, bool export, bool showFunctionalCurrency, LockInfo lockInfo, string[] roles)
        {
            var gridResult = await CreateGeneralLedgerReconXml(db, companyId, taxPeriodId, export, showFunctionalCurrency, lockInfo, roles).ConfigureAwait(true);
            var xml = gridResult.GetGridXml().ToString(SaveOptions.DisableFormatting);
            return xml;
        }
#endif
    }
}
