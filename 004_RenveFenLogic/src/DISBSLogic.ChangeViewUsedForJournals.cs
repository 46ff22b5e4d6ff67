using System;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Logic
{
    public static partial class DISBSLogic
    {
        private static readonly LoggerAdapter logger =
            LogManagerAdapter.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().ReflectedType);

#if NOT_YET_COMPILING // another model: DISBSItem.CategoryCode/CategoryLayer/CategoryLeg/DisplayOrder/Indent/IsSubtotal/..., DISBSMapping.MappingID, DISBSSplitMapping members exist nowhere; its other copy in DISBSLogic.ItemsAndDeleteView.cs calls DISBSView.CloneView (exists nowhere)
        /// <summary>
        /// Copies a view with its lines, account mappings and split mappings under the same header,
        /// saves, then recalculates the header's tax period. Returns the new view's ID.
        /// </summary>
        public static async Task<int> CloneView(IRenveFenDbContext db, int viewId, string newName, LockInfo lockInfo)
        {
            using (logger.TraceMethod(new LogTraceOptions
                                      {
                                          traceLevel = LogTraceOptions.LogTraceLevel.Level1_ExternalOnly
                                      }))
            {
                // Single throws when no view has this ID, so an unknown viewId fails before any
                // copy is made.
                var view = db.DISBSView
                             .Include(x => x.DISBSHeader)
                             .Include(x => x.DISBSItem.Select(y => y.CalculationGroup))
                             .Include(x => x.DISBSItem.Select(y => y.CalculationItem))
                             .Include(x => x.DISBSMapping)
                             .Include(x => x.DISBSSplitMapping)
                             .Include(x => x.DISBSSplitMappingItem)
                             .Single(x => x.DISBSViewID == viewId);

                // Names must be unique within a header, so a duplicate name stops the copy before
                // anything is created or logged.
                var existingView = db.DISBSView.SingleOrDefault(x => x.DISBSHeaderID == view.DISBSHeaderID && x.Name == newName);
                if (existingView != null)
                {
                    throw new ArgumentException("A view with that name already exists.");
                }

                var newDISBSView = db.DISBSView.Create();
                newDISBSView.Name = newName;
                newDISBSView.DISBSHeaderID = view.DISBSHeaderID;
                db.DISBSView.Add(newDISBSView);
                await db.SaveChangesAsync();

                // DisplayOrder, Indent and the calculation group and item IDs are carried across
                // unchanged, so the copy keeps the source layout and calculation links.
                foreach (var existingDISBSItem in view.DISBSItem)
                {
                    var newDISBSItem = db.DISBSItem.Create();
                    db.DISBSItem.Add(newDISBSItem);
                    LogLogic.LogChange(db.TransactionID, newDISBSItem.DISBSItemID, lockInfo.UserID, newDISBSItem, item =>
                                          {
                                              // The new view was saved above, so the view ID read
                                              // here is the one the database assigned.
                                              item.DISBSViewID = newDISBSView.DISBSViewID;
                                              item.CategoryCode = existingDISBSItem.CategoryCode;
                                              item.CategoryLayer = existingDISBSItem.CategoryLayer;
                                              item.CategoryLeg = existingDISBSItem.CategoryLeg;
                                              item.DisplayOrder = existingDISBSItem.DisplayOrder;
                                              item.Indent = existingDISBSItem.Indent;
                                              item.LegalEntityID = existingDISBSItem.LegalEntityID;
                                              item.IsAccrualIndicator = existingDISBSItem.IsAccrualIndicator;
                                              item.IsCalculationOnly = existingDISBSItem.IsCalculationOnly;
                                              item.IsExcess = existingDISBSItem.IsExcess;
                                              item.IsSubtotal = existingDISBSItem.IsSubtotal;
                                              item.IsSummary = existingDISBSItem.IsSummary;
                                              item.IsTotal = existingDISBSItem.IsTotal;
                                              item.IsMapping = existingDISBSItem.IsMapping;
                                              item.CalculationGroupID = existingDISBSItem.CalculationGroupID;
                                              item.CalculationItemID = existingDISBSItem.CalculationItemID;
                                              item.ReferenceCode = existingDISBSItem.ReferenceCode;
                                              item.Name = existingDISBSItem.Name;
                                          });
                    await db.SaveChangesAsync();

                    // Only mappings whose item ID matches the source item are copied, and each is
                    // reattached to that item's copy, so every line keeps its own account
                    // mappings.
                    foreach (var DISBSMapping in view.DISBSMapping.Where(x => x.DISBSItemID == existingDISBSItem.DISBSItemID))
                    {
                        var newDISBSMapping = db.DISBSMapping.Create();
                        db.DISBSMapping.Add(newDISBSMapping);
                        LogLogic.LogChange(db.TransactionID, newDISBSMapping.DISBSMappingID, lockInfo.UserID, newDISBSMapping,
                                              mapping =>
                                              {
                                                  mapping.DISBSItemID = newDISBSItem.DISBSItemID;
                                                  mapping.MappingID = DISBSMapping.MappingID;
                                              });
                    }
                }

                // clone split mappings
                foreach (var disbsSplitMappingItem in view.DISBSSplitMappingItem)
                {
                    var newMapping = db.DISBSSplitMappingItem.Create();
                    db.DISBSSplitMappingItem.Add(newMapping);
                    LogLogic.LogChange(db.TransactionID, newMapping.DISBSSplitMappingItemID, lockInfo.UserID, newMapping, mapping =>
                    {
                        mapping.Amount = disbsSplitMappingItem.Amount;
                        mapping.DISBSViewID = newDISBSView.DISBSViewID;
                        mapping.GlrGroupID = disbsSplitMappingItem.GlrGroupID;
                        mapping.GlrItemID = disbsSplitMappingItem.GlrItemID;
                        mapping.IsCredit = disbsSplitMappingItem.IsCredit;
                    });
                    await db.SaveChangesAsync();

                    // Split mappings are copied through their parent split mapping item and
                    // attached to that item's copy, so each child stays grouped under the same
                    // amount and credit flag.
                    foreach (var disbsSplitMapping in disbsSplitMappingItem.DISBSSplitMapping)
                    {
                        var splitMapping = db.DISBSSplitMapping.Create();
                        db.DISBSSplitMapping.Add(splitMapping);
                        LogLogic.LogChange(db.TransactionID, splitMapping.DISBSSplitMappingID, lockInfo.UserID, splitMapping, mapping =>
                        {
                            mapping.AccountID = disbsSplitMapping.AccountID;
                            mapping.DISBSSplitMappingItemID = newMapping.DISBSSplitMappingItemID;
                            mapping.FinancialActivityID = disbsSplitMapping.FinancialActivityID;
                        });
                    }
                }

                // The save must come before the calculation so the calculation reads the copied
                // rows.
                await db.SaveChangesAsync();
                await CalculationLogic.CalculateDisbs(db, view.DISBSHeader.TaxPeriodID, lockInfo);

                // The ID is read after the save, so it is the one the database assigned.
                return newDISBSView.DISBSViewID;
            }
        }
#endif

        /// <summary>
        /// Makes the given view the only one in its header that feeds journals, removes the journal
        /// mappings of the views that held that role, and recalculates the ledger figures.
        /// </summary>
        public static async Task ChangeViewUsedForJournals(IRenveFenDbContext db, int newJournalViewId, LockInfo lockInfo)
        {
            using (logger.TraceMethod(new LogTraceOptions
            {
                traceLevel = LogTraceOptions.LogTraceLevel.Level1_ExternalOnly
            }))
            {
                var disbsView = db.DISBSView
                                       .Include(x => x.DISBSHeader)
                                       .Single(x => x.DISBSViewID == newJournalViewId);

                // Every view in the header flagged for journals is collected, the target included
                // if it is already flagged. Its mappings are then cleared too, and the flag is set
                // again below.
                var disbsViews = db.DISBSView
                                        .Where(x => x.DISBSHeaderID == disbsView.DISBSHeaderID && x.UseForJournals)
                                        .ToList();

                foreach (var view in disbsViews)
                {
                    view.UseForJournals = false;
                    var glrMappings = db.GLRMapping
                                        .Where(x => x.DISBSItem.DISBSViewID == view.DISBSViewID)
                                        .ToList();
                    // Journal mappings point at items of the view that feeds journals, so they are
                    // dropped along with the flag to leave none on a view that no longer holds the
                    // role.
                    db.GLRMapping.RemoveRange(glrMappings);
                }

                // The flag is set after the loop, so the target ends up flagged even when the loop
                // has just cleared it.
                disbsView.UseForJournals = true;
                // The save must come before the recalculation, which reads the flag and the
                // remaining mappings from the database.
                await db.SaveChangesAsync();

                // The ledger header is found by the view header's company and tax period, so the
                // recalculation covers the period of the chosen view.
                var glrHeader = DatabaseSelector.SelectGLRHeaderByCompanyTaxPeriod(db, disbsView.DISBSHeader.CompanyID,
                                                                             disbsView.DISBSHeader.TaxPeriodID);

                await CalculationLogic.CalculateGLR(db, glrHeader.GLRHeaderID, lockInfo);
            }
        }
    }
}
