/*
 * Deletes one controlled foreign company and every row that hangs off it, walking down from the
 * company to its calculation templates, their calculation groups, and each group's items, mappings
 * and comments. Each level is loaded with its own query and marked for removal in the shared
 * context, with children marked before their parents. Nothing reaches the database until the
 * single SaveChangesAsync at the end. While it runs, progress messages go out on a wait-operation
 * channel. The caller gets true when the save succeeds and false when the guard refuses or the
 * save throws.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Data.Entity;

using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities.WaitOperations;

namespace RenveFen.Logic.Calculations.Accrual.CFC
{
    public static partial class CfcOperations
    {
        /// <summary>
        /// ID is the company's primary key and is matched against Id on ControlledForeignCompany
        /// and against the foreign-key columns one level down; the same context db is used for
        /// every query and for the final save.
        /// </summary>
        public static async Task<bool> DeleteCFC(IRenveFenDbContext db, int ID)
        {
            // The guard only refuses when two or more calculation rows point at this company, so
            // zero or one such row lets the deletion go ahead, and that single row is removed with
            // the rest below.
            if (db.ControlledForeignCompanyCalculation.Count(x => x.ControlledForeignCompanyId == ID) > 1 )
               return false;
            // Stays true unless the save throws; errors from the queries or the progress sends
            // above the try block are not caught here and reach the caller.
            var success = true;

            // The channel is fetched once and reused for every progress message in this method.
            var channel = WaitOperationUpdateChannel.GetWaitOperationUpdateChannel();
            // The task is created with the 10 passed here, and the later UpdateTask calls pass
            // increasing step values 0, 2, 4, 6 and 8 alongside their messages.
            var measuredTask = WaitOperationUpdateChannel.CreateMeasuredTask("Cleaning...", 10);

            await channel.SendUpdateAsync(measuredTask);
            // Step 0 is sent once, before any query runs.
            await channel.SendUpdateAsync(measuredTask.UpdateTask("Deleting..: ControlledForeignCompany,ID...", 0)); 
            
            // Matching on the primary key gives at most one item; when no company has this ID the
            // loops do nothing, an empty save runs and the method returns true.
            var ControlledForeignCompanyitems = db.ControlledForeignCompany.Where(record => record.Id == ID).ToList();
        
            foreach (var ControlledForeignCompanyitem in ControlledForeignCompanyitems)
            {

                // Steps 2, 4 and 6 are sent once per company item, so once per call here.
                await channel.SendUpdateAsync(measuredTask.UpdateTask("Deleting..: ControlledForeignCompanyCalculation,ControlledForeignCompanyId...", 2)); 
                // These queries run against the database, not the context's pending changes, so
                // rows marked here are still visible to later queries until the save.
                db.ControlledForeignCompanyCalculation.RemoveRange(db.ControlledForeignCompanyCalculation.Where(record => record.ControlledForeignCompanyId == ControlledForeignCompanyitem.Id).ToList());


                await channel.SendUpdateAsync(measuredTask.UpdateTask("Deleting..: ControlledForeignCompanyHistory,ControlledForeignCompanyId...", 4)); 
                db.ControlledForeignCompanyHistory.RemoveRange(db.ControlledForeignCompanyHistory.Where(record => record.ControlledForeignCompanyId == ControlledForeignCompanyitem.Id).ToList());


                await channel.SendUpdateAsync(measuredTask.UpdateTask("Deleting..: CalculationTemplate,ControlledForeignCompanyId...", 6)); 
                // The template list is kept so the whole list can be removed after its groups are
                // handled, at the end of this loop body.
                var CalculationTemplateitems = db.CalculationTemplate.Where(record => record.ControlledForeignCompanyId == ControlledForeignCompanyitem.Id).ToList();

                foreach (var CalculationTemplateitem in CalculationTemplateitems)
                {


                    // Step 8 is sent once per template, for example twice for a company with two
                    // templates, and no step is sent per group.
                    await channel.SendUpdateAsync(measuredTask.UpdateTask("Deleting..: CalculationGroup,CalculationTemplateID...", 8)); 
                    var CalculationGroupitems = db.CalculationGroup.Where(record => record.CalculationTemplateID == CalculationTemplateitem.CalculationTemplateID).ToList();

                    foreach (var CalculationGroupitem in CalculationGroupitems)
                    {

                        // From here to the end of the group loop, every table keyed by
                        // CalculationGroupID is cleared, and any table with its own child rows has
                        // those children removed first.
                        var CalcCommentitems = db.CalcComment.Where(record => record.CalculationGroupID == CalculationGroupitem.CalculationGroupID).ToList();
                        db.CalcComment.RemoveRange(CalcCommentitems);

                        var CalcReviewCommentitems = db.CalcReviewComment.Where(record => record.CalculationGroupID == CalculationGroupitem.CalculationGroupID).ToList();
                        // Review comment items are removed per parent comment before the parent
                        // list itself is removed.
                        foreach (var CalcReviewCommentitem in CalcReviewCommentitems)
                        {
                            var CalcReviewCommentItemitems = db.CalcReviewCommentItem.Where(record => record.CalcReviewCommentId == CalcReviewCommentitem.Id).ToList();
                            db.CalcReviewCommentItem.RemoveRange(CalcReviewCommentItemitems);
                        }
                        // Removing the parent list only after its items keeps child rows ahead of
                        // their parent in the context.
                        db.CalcReviewComment.RemoveRange(CalcReviewCommentitems);



                        var CalculationItemitems = db.CalculationItem.Where(record => record.CalculationGroupID == CalculationGroupitem.CalculationGroupID).ToList();
                        db.CalculationItem.RemoveRange(CalculationItemitems);


                        var CTCItemitems = db.CTCItem.Where(record => record.CalculationGroupID == CalculationGroupitem.CalculationGroupID).ToList();

                        // Each CTC item can be referenced from DISBSMapping by two different
                        // columns, so both are searched.
                        foreach (var CTCItemitem in CTCItemitems)
                        {

                            var DISBSMappingitems = db.DISBSMapping.Where(record => record.CTCItemID == CTCItemitem.CTCItemID).ToList();
                            db.DISBSMapping.RemoveRange(DISBSMappingitems);


                            // Catches mappings that point at this CTC item as the previous item
                            // rather than as the current one.
                            var DISBSMappingitems1 = db.DISBSMapping.Where(record => record.PreviousCTCItemID == CTCItemitem.CTCItemID).ToList();
                            db.DISBSMapping.RemoveRange(DISBSMappingitems1);


                            var DTCMappingitems = db.DTCMapping.Where(record => record.CTCItemID == CTCItemitem.CTCItemID).ToList();
                            db.DTCMapping.RemoveRange(DTCMappingitems);
                        }

                        // Only removed after all its DISBSMapping and DTCMapping references have
                        // been marked.
                        db.CTCItem.RemoveRange(CTCItemitems);

                        var DDTItemitems = db.DDTItem.Where(record => record.CalculationGroupID == CalculationGroupitem.CalculationGroupID).ToList();

                        // Each DDT item has two mapping tables pointing at it, DDTMapping and
                        // GLRMapping, and both are cleared before the items themselves.
                        foreach (var DDTItemitem in DDTItemitems)
                        {



                            var DDTMappingitems = db.DDTMapping.Where(record => record.DDTItemID == DDTItemitem.DDTItemID).ToList();
                            db.DDTMapping.RemoveRange(DDTMappingitems);


                            var GLRMappingitems = db.GLRMapping.Where(record => record.DDTItemID == DDTItemitem.DDTItemID).ToList();
                            db.GLRMapping.RemoveRange(GLRMappingitems);
                        }

                        // Removing the DDT items comes after their mappings, matching the
                        // child-first order used throughout.
                        db.DDTItem.RemoveRange(DDTItemitems);

                        var DISBSItemitems = db.DISBSItem.Where(record => record.CalculationGroupID == CalculationGroupitem.CalculationGroupID).ToList();

                        // DISBSMapping and GLRMapping are searched again here by DISBSItemID, a
                        // third and second key column respectively for these tables.
                        foreach (var DISBSItemitem in DISBSItemitems)
                        {

                            var DISBSMappingitems2 = db.DISBSMapping.Where(record => record.DISBSItemID == DISBSItemitem.DISBSItemID).ToList();
                            db.DISBSMapping.RemoveRange(DISBSMappingitems2);


                            var GLRMappingitems1 = db.GLRMapping.Where(record => record.DISBSItemID == DISBSItemitem.DISBSItemID).ToList();
                            db.GLRMapping.RemoveRange(GLRMappingitems1);
                        }

                        db.DISBSItem.RemoveRange(DISBSItemitems);


                        // The following tables have no child rows handled here, so each is loaded
                        // and removed directly by group.
                        var DTCItemitems = db.DTCItem.Where(record => record.CalculationGroupID == CalculationGroupitem.CalculationGroupID).ToList();

                        db.DTCItem.RemoveRange(DTCItemitems);

                        var DTCOpeningBalanceitems = db.DTCOpeningBalance.Where(record => record.CalculationGroupID == CalculationGroupitem.CalculationGroupID).ToList();

                        db.DTCOpeningBalance.RemoveRange(DTCOpeningBalanceitems);

                        var DTFCAitems = db.DTFCA.Where(record => record.CalculationGroupID == CalculationGroupitem.CalculationGroupID).ToList();

                        db.DTFCA.RemoveRange(DTFCAitems);

                        var CTLItemitems = db.CTLItem.Where(record => record.CalculationGroupID == CalculationGroupitem.CalculationGroupID).ToList();

                        db.CTLItem.RemoveRange(CTLItemitems);

                        var CTLOBItemitems = db.CTLOBItem.Where(record => record.CalculationGroupID == CalculationGroupitem.CalculationGroupID).ToList();

                        db.CTLOBItem.RemoveRange(CTLOBItemitems);

                        var ProvCTCItemitems = db.ProvCTCItem.Where(record => record.CalculationGroupID == CalculationGroupitem.CalculationGroupID).ToList();

                        db.ProvCTCItem.RemoveRange(ProvCTCItemitems);

                        var ProvCTCLineModeitems = db.ProvCTCLineMode.Where(record => record.CalculationGroupID == CalculationGroupitem.CalculationGroupID).ToList();

                        db.ProvCTCLineMode.RemoveRange(ProvCTCLineModeitems);

                        var ProvRTCItemitems = db.ProvRTCItem.Where(record => record.CalculationGroupID == CalculationGroupitem.CalculationGroupID).ToList();

                        db.ProvRTCItem.RemoveRange(ProvRTCItemitems);

                        var ProvRTCLineModeitems = db.ProvRTCLineMode.Where(record => record.CalculationGroupID == CalculationGroupitem.CalculationGroupID).ToList();

                        db.ProvRTCLineMode.RemoveRange(ProvRTCLineModeitems);

                        var RTCItemitems = db.RTCItem.Where(record => record.CalculationGroupID == CalculationGroupitem.CalculationGroupID).ToList();

                        db.RTCItem.RemoveRange(RTCItemitems);

                        var RTLItemitems = db.RTLItem.Where(record => record.CalculationGroupID == CalculationGroupitem.CalculationGroupID).ToList();

                        db.RTLItem.RemoveRange(RTLItemitems);

                        var RTLOBItemitems = db.RTLOBItem.Where(record => record.CalculationGroupID == CalculationGroupitem.CalculationGroupID).ToList();

                        db.RTLOBItem.RemoveRange(RTLOBItemitems);

                        var TaxJournalItemitems = db.TaxJournalItem.Where(record => record.CalculationGroupID == CalculationGroupitem.CalculationGroupID).ToList();

                        db.TaxJournalItem.RemoveRange(TaxJournalItemitems);

                        var TRCommentitems = db.TRComment.Where(record => record.CalculationGroupID == CalculationGroupitem.CalculationGroupID).ToList();

                        db.TRComment.RemoveRange(TRCommentitems);

                        var TRCTCItemitems = db.TRCTCItem.Where(record => record.CalculationGroupID == CalculationGroupitem.CalculationGroupID).ToList();

                        // TRDTCMapping rows are found through each TR CTC item's own ID, not
                        // through the group ID.
                        foreach (var TRCTCItemitem in TRCTCItemitems)
                        {

                            var TRDTCMappingitems = db.TRDTCMapping.Where(record => record.TRCTCItemID == TRCTCItemitem.TRCTCItemID).ToList();

                            db.TRDTCMapping.RemoveRange(TRDTCMappingitems);
                        }

                        db.TRCTCItem.RemoveRange(TRCTCItemitems);

                        var TRDocumentItemitems = db.TRDocumentItem.Where(record => record.CalculationGroupID == CalculationGroupitem.CalculationGroupID).ToList();

                        db.TRDocumentItem.RemoveRange(TRDocumentItemitems);

                        var TRDTCItemitems = db.TRDTCItem.Where(record => record.CalculationGroupID == CalculationGroupitem.CalculationGroupID).ToList();

                        db.TRDTCItem.RemoveRange(TRDTCItemitems);

                        var TRReviewCommentitems = db.TRReviewComment.Where(record => record.CalculationGroupID == CalculationGroupitem.CalculationGroupID).ToList();

                        // Same child-first pattern as the CalcReviewComment block: items per
                        // comment, then the comments.
                        foreach (var TRReviewCommentitem in TRReviewCommentitems)
                        {
                            var TRReviewCommentItemitems = db.TRReviewCommentItem.Where(record => record.TRReviewCommentID == TRReviewCommentitem.TRReviewCommentID).ToList();
                            db.TRReviewCommentItem.RemoveRange(TRReviewCommentItemitems);
                        }

                        db.TRReviewComment.RemoveRange(TRReviewCommentitems);

                        var TRRTCItemitems = db.TRRTCItem.Where(record => record.CalculationGroupID == CalculationGroupitem.CalculationGroupID).ToList();

                        db.TRRTCItem.RemoveRange(TRRTCItemitems);

                    }
                    // Groups are removed after every per-group table above has been marked, with
                    // one call per template.
                    db.CalculationGroup.RemoveRange(CalculationGroupitems);
                }
                // Templates are removed after all their groups, once per company item.
                db.CalculationTemplate.RemoveRange(CalculationTemplateitems);
            }
            // The company row is marked last, so it sits behind every dependent row in the pending
            // changes.
            db.ControlledForeignCompany.RemoveRange(ControlledForeignCompanyitems);


            // All removals above are committed by this one save call.
            try
            {
                await db.SaveChangesAsync();
            }
            catch
            {
                // Any exception from the save is swallowed and reported only as false; the
                // removals marked above are not undone here and stay pending in db.
                success = false;
            }

            // True means the save completed, including the case where nothing matched ID.
            return success;
        }
    }
}
