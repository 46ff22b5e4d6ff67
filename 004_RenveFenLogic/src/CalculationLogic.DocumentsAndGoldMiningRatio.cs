using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Tracer;

namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {

#if OTHER_VERSION // RemoveDocumentFromItem: the copy built is CalculationLogic.RecalculatePeriod.cs; this one is written for another model (CalculationDocument/DocumentData/CalculationComment, db.CalculationDocuments/DocumentDatas, SaveChangesAsync(lockInfo), GridResult.Serialize)
        [Tracepoint]
        public static async Task RemoveDocumentFromItem(IRenveFenDbContext db, string calculationType, long calcDocumentItemID, LockInfo lockInfo)
        {
            try
            {
                // The owning document is looked up before the item is unlinked, because the lookup
                // goes through the item link that the next lines clear.
                CalculationDocument document = db.CalculationDocuments.Where(d => d.CalculationType == calculationType)
                    .Where(d => d.CalculationDocumentItems.Any(i => i.CalculationDocumentItemID == calcDocumentItemID)).FirstOrDefault();
                CalculationDocumentItem item = db.CalculationDocumentItems.Where(i => i.CalculationDocumentItemID == calcDocumentItemID).FirstOrDefault();
                // item is assumed to exist. An unknown ID throws a NullReferenceException here
                // before anything is saved.
                item.CalculationDocumentID = null;
                await db.SaveChangesAsync(lockInfo);
                // Once the item is unlinked, the whole document it belonged to is deleted,
                // including its data and its other item links.
                if (document != null)
                {
                    await CalculationLogic.DeleteDocument(db, document.CalculationDocumentID, lockInfo);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
#endif

#if OTHER_VERSION // AddDocument: the copy built is CalculationLogic.AddDocumentsAndComments.cs; this one is written for another model (CalculationDocument/DocumentData/CalculationComment, db.CalculationDocuments/DocumentDatas, SaveChangesAsync(lockInfo), GridResult.Serialize)
        [Tracepoint]
        public static async Task<long> AddDocument(IRenveFenDbContext db, int taxPeriodId, string calculationType, string fileName, string[] document, RenveFen.Data.LockInfo lockInfo)
        {
            try
            {
                CalculationDocument calculationdocument = new CalculationDocument();
                calculationdocument.TaxPeriodID = taxPeriodId;
                calculationdocument.CalculationType = calculationType;
                db.CalculationDocuments.Add(calculationdocument);
                // The document row is saved first so the generated CalculationDocumentID exists
                // before DocumentData and the calculation items point at it. These saves pass a
                // null lock, while the item creation below uses lockInfo.
                await db.SaveChangesAsync((LockInfo)null);
                DocumentData documentdata = new DocumentData();
                documentdata.CalcDocumentID = calculationdocument.CalculationDocumentID;
                documentdata.DocumentID = 0;
                documentdata.DocumentType = calculationType;
                documentdata.RequestType = "xls";
                documentdata.Description = fileName;
                documentdata.Document = document;
                db.DocumentDatas.Add(documentdata);
                await db.SaveChangesAsync((LockInfo)null);
                // Only "AR" and "TC" create items. Any other type throws after both rows are
                // already saved, so they stay stored.
                switch (calculationType)
                {
                    case "AR":
                        await db.AddIACalculationItems(calculationdocument.CalculationDocumentID, lockInfo);
                        break;
                    case "TC":
                        await db.AddTCCalculationItems(calculationdocument.CalculationDocumentID, lockInfo);
                        break;
                    default:
                        throw new NotSupportedException("Dit berekeningstype wordt niet ondersteund.");
                }


                return calculationdocument.CalculationDocumentID;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
#endif

#if OTHER_VERSION // DeleteDocument: the copy built is CalculationLogic.CreateRtlCalculationAndDeletes.cs; this one is written for another model (CalculationDocument/DocumentData/CalculationComment, db.CalculationDocuments/DocumentDatas, SaveChangesAsync(lockInfo), GridResult.Serialize)
        [Tracepoint]
        public static async Task DeleteDocument(IRenveFenDbContext db, long calcDocumentID, LockInfo lockInfo)
        {
            try
            {

                var Documentdata = db.DocumentDatas.Where(d => d.CalcDocumentID == calcDocumentID).FirstOrDefault();
                // Only the first DocumentData row for the document is removed, when one exists.
                if (Documentdata != null)
                {
                    db.DocumentDatas.Remove(Documentdata);
                }
                var calcDocItemId = db.CalculationDocumentItems.Where(di => di.CalculationDocumentID == calcDocumentID).Select(di => (long?)di.CalculationDocumentItemID).ToList();

                // ToList never returns null, so this block always runs. An empty list simply
                // matches nothing.
                if (calcDocItemId != null)
                {
                    var cpoitems = db.CalcPopulationOverviewItems.Where(d => calcDocItemId.Contains(d.CalculationDocumentItemId)).ToList();


                    // Overview items are unlinked before the document is removed, and each change
                    // is saved as it goes. The pending DocumentData removal is committed by the
                    // first of these saves.
                    foreach (var cpo in cpoitems)
                    {

                        cpo.CalculationDocumentItemId = null;
                        await db.SaveChangesAsync(lockInfo);
                    }
                }
                // If no overview item needed unlinking, the DocumentData removal is first saved
                // here. That only happens when the document row still exists.
                var Documents = db.CalculationDocuments.Where(d => d.CalculationDocumentID == calcDocumentID).FirstOrDefault();
                if (Documents != null)
                {
                    db.CalculationDocuments.Remove(Documents);
                    await db.SaveChangesAsync(lockInfo);
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
           
        }
#endif

#if OTHER_VERSION // AddDocumentAndItem: the copy built is CalculationLogic.AddDocumentsAndComments.cs; this one is written for another model (CalculationDocument/DocumentData/CalculationComment, db.CalculationDocuments/DocumentDatas, SaveChangesAsync(lockInfo), GridResult.Serialize)
        [Tracepoint]
        public static async Task AddDocumentAndItem(IRenveFenDbContext db, int taxPeriodID, string calculationType, int calculationGroupID, long? calculationItemID, string fileName, string[] document, LockInfo lockInfo)
        {
            try
            {
                CalculationDocument calculationdocument = new CalculationDocument();
                calculationdocument.TaxPeriodID = taxPeriodID;
                calculationdocument.CalculationType = calculationType;
                db.CalculationDocuments.Add(calculationdocument);
                // This save runs first so the new CalculationDocumentID is available for the
                // DocumentData row and for linking the item.
                await db.SaveChangesAsync((LockInfo)null);
                DocumentData documentdata = new DocumentData();
                documentdata.CalcDocumentID = calculationdocument.CalculationDocumentID;
                documentdata.DocumentID = 0;
                documentdata.DocumentType = calculationType;
                documentdata.RequestType = "xls";
                documentdata.Description = fileName;
                documentdata.Document = document;
                db.DocumentDatas.Add(documentdata);
                await db.SaveChangesAsync((LockInfo)null);
                // With no item given, items are generated instead. "AR" is refused here even
                // though AddDocument does accept it, and by that point both rows are already
                // saved.
                if (calculationItemID == null)
                {
                    switch (calculationType)
                    {
                        case "AR":
                            throw new NotSupportedException("Nog niet guard tegen automatisch invoegen.");
                        case "TC":
                            await db.AddTCCalculationItems(calculationdocument.CalculationDocumentID, lockInfo);
                            break;
                        default:
                            throw new NotSupportedException("Dit berekeningstype wordt niet ondersteund.");
                    }
                }
                else
                {
                    var item = await db.CalculationDocumentItems.Where(i => i.CalculationDocumentItemID == calculationItemID).FirstOrDefaultAsync();
                    // If the item ID matches no row, the stored document is left without any
                    // linked item.
                    if (item != null)
                    {
                        item.CalculationDocumentID = calculationdocument.CalculationDocumentID;
                        await db.SaveChangesAsync((LockInfo)null);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
#endif

#if OTHER_VERSION // GetDocument: the copy built is CalculationLogic.DisbsTaxExpenseAndDocuments.cs; this one is written for another model (CalculationDocument/DocumentData/CalculationComment, db.CalculationDocuments/DocumentDatas, SaveChangesAsync(lockInfo), GridResult.Serialize)
        [Tracepoint]
        public static async Task<string[]> GetDocument(IRenveFenDbContext db, long calcDocumentID)
        {
            try
            {
                // Returns null when the document has no data row.
                return await (from r in db.DocumentDatas where r.CalcDocumentID == calcDocumentID select r.Document).FirstOrDefaultAsync();                
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
#endif

#if OTHER_VERSION // CreateCommentXML: the copy built is CalculationLogic.CreateCommentXML.cs; this one is written for another model (CalculationDocument/DocumentData/CalculationComment, db.CalculationDocuments/DocumentDatas, SaveChangesAsync(lockInfo), GridResult.Serialize)
        [Tracepoint]
        private static async Task<GridResult> CreateCommentXML(RenveFen.Framework.Model.IRenveFenDbContext db, int taxPeriodID, int calculationGroupID, long? calculationItemID, LockInfo lockInfo, string[] roles)
        {

            GridResultCalcDocumentItem gr = new GridResultCalcDocumentItem();

            gr.Success = true;
            // TotalCount is fixed at 1 no matter how many comments are found.
            gr.TotalCount = 1;


            // Only comments that are not deleted for this period and group are included, narrowed
            // to a single item when one is given.
            var comments = db.SoftwareComments.Where(s => s.TaxPeriodID == taxPeriodID && s.CalculationGroupID == calculationGroupID &&s.IsDeleted==false);
            if (calculationItemID != null)
            {
                comments = comments.Where(c => c.CalculationItemID == calculationItemID);
            }

            List<CalculationComment> clist = new List<CalculationComment>();

            foreach (var comment in comments)
            {
                // Each comment is fetched with its own query. Links to missing comments are
                // skipped.
                var cmnt = db.CalculationComments.Where(c => c.CalculationCommentID == comment.CommentID).FirstOrDefault();
                if (cmnt != null)
                {
                    clist.Add(cmnt);
                }

            }



            await GetManualCalculationGridResult(gr,clist.AsQueryable(), lockInfo, roles);
            return gr;

        }
#endif

#if NOT_YET_COMPILING // GetCommentXML: written for another model (CalculationDocument/DocumentData/CalculationComment, db.CalculationDocuments/DocumentDatas, SaveChangesAsync(lockInfo), GridResult.Serialize); other copy: CalculationLogic.CombinedDivisionData.cs
        [Tracepoint]
        public static async Task<string> GetCommentXML(IRenveFenDbContext db, int taxPeriodID, int calculationGroupID, long?
           calculationItemID, int? calcHeaderId, LockInfo lockInfo, string[] roles)
        {
            var childCommentsGridResult = ChildCommentsGridResult.Serialize(ChildCommentsGridResult.Create(await CreateCommentXML(db, taxPeriodID, calculationGroupID, calculationItemID, lockInfo, roles)));
            return childCommentsGridResult;
        }
#endif


#if OTHER_VERSION // CreateItemDocumentXml: the copy built is CalculationLogic.CreateItemDocumentXml.cs; this one is written for another model (CalculationDocument/DocumentData/CalculationComment, db.CalculationDocuments/DocumentDatas, SaveChangesAsync(lockInfo), GridResult.Serialize)
        [Tracepoint]
        internal static async Task<GridResult> CreateItemDocumentXml(IRenveFenDbContext db, int taxPeriodId, string calculationType, int calculationGroupId,
            long? calculationItemId, LockInfo lockInfo, string[] roles)
        {
            var rows = from cdi in db.CalculationDocuments
                       join cdu in db.CalculationDocumentItems on cdi.CalculationDocumentID equals cdu.CalculationDocumentID
                        where cdi.TaxPeriodID == taxPeriodId && cdi.CalculationType == calculationType && cdu.CalculationItemID == calculationItemId
                       && cdu.Exclude == false
                       orderby cdu.LastModificationDateTime 
                       select new { CalculationItemID = cdu.CalculationItemID, CalculationDocumentItemID = cdu.CalculationDocumentItemID, CalculationComment = cdu.CalculationComment,
                           CalculationType = cdi.CalculationType, cdu.Name, AmountId = cdu.AmountID,  cdu.Message, cdu.Warning, cdu.Error, cdu.LastModificationDateTime, Remarks = cdu.Remarks};
         

            return await GetManualCalculationGridResult(rows.AsEnumerable().Select(r => new CalcDocumentItems()
            {
                CalculationItemID = r.CalculationItemID,
                CalculationDocumentItemID = r.CalculationDocumentItemID,
                ItemID = r.CalculationDocumentItemID,
                Opmerking =r.Remarks,
                SourceCreated = calculationItemId == null ? "Particulier" : r.CalculationType,
                Name = r.Name,
                Title = r.CalculationComment.StartsWith(CalcDocumentItemLogic.Prefix) ? r.CalculationComment.Substring(CalcDocumentItemLogic.Prefix.Length) : r.CalculationComment,
                AmountId = r.AmountId,
                Message = r.Message,
                Warning = r.Warning,
                Error = r.Error,
                LastModificationDateTime = r.LastModificationDateTime,
                CalculationType = r.CalculationType,
            }), lockInfo, roles);
        }
#endif

#if OTHER_VERSION // GetItemDocumentXml: the copy built is CalculationLogic.GetFunctionalCurrencyDisbsIncomeSplit.cs; this one is written for another model (CalculationDocument/DocumentData/CalculationComment, db.CalculationDocuments/DocumentDatas, SaveChangesAsync(lockInfo), GridResult.Serialize)
        [Tracepoint]
        public static async Task<string> GetItemDocumentXml(IRenveFenDbContext db, int taxPeriodId, string calculationType, int calculationGroupId, long?
           calculationItemId, LockInfo lockInfo, string[] roles)
        {

            string val;



            var gridResult = await CreateItemDocumentXml(db, taxPeriodId, calculationType, calculationGroupId, calculationItemId, lockInfo, roles);
            // Get the associated calculation group
            var calculationGroup = db.CalculationGroups.Where(cg => cg.CalculationGroupID == calculationGroupId).FirstOrDefault();

            // Clear the calculation group's "edited" flag
            if (calculationGroup != null)
            {
                // Only a group whose flag is null or false is written back, which turns null into
                // false. A group with the flag set to true is left as it is.
                if (calculationGroup.Edited == null || calculationGroup.Edited == false)
                {
                    calculationGroup.Edited = false;

                    // This loads every calculation group. It returns the same tracked entity as
                    // the lookup above, so the group is not duplicated.
                    var calcGroup = db.CalculationGroups.ToList();

                    calculationGroup = calcGroup.Where(cg => cg.CalculationGroupID == calculationGroupId).FirstOrDefault();
                    calculationGroup.Edited = false;

                    await db.SaveChangesAsync(lockInfo);
                }

            }

            val = GridResult.Serialize(gridResult);
            return val;
        }
#endif

        
#if OTHER_VERSION // CreateDocumentXML: the copy built is CalculationLogic.CreateDocumentXML.cs; this one is written for another model (CalculationDocument/DocumentData/CalculationComment, db.CalculationDocuments/DocumentDatas, SaveChangesAsync(lockInfo), GridResult.Serialize)
        [Tracepoint]
        internal static async Task<GridResult> CreateDocumentXML(IRenveFenDbContext db, int taxPeriodID, string calculationType, LockInfo lockInfo, string[] roles)
        {
                var rows = from cd in db.CalculationDocuments
            where cd.TaxPeriodID == taxPeriodID && cd.CalculationType == calculationType
               where cd.CalculationDocumentItems.Any(cdi=> cdi.Exclude == false)
            orderby cd.CalculationDocumentID
            select new { CalculationDocumentID = cd.CalculationDocumentID, ModificationDateTime = cd.ModificationDateTime,
                CalculationType = cd.CalculationType, Description = cd.DocumentDatas.Count() == 0
                            ? null : cd.DocumentDatas.FirstOrDefault().Description, HasDocument = cd.DocumentDatas.Count() != 0
                  ? cd.DocumentDatas.FirstOrDefault().Document == null ? false : cd.DocumentDatas.FirstOrDefault().Document.Length > 0 ? true : false:false , DocumentId = cd.DocumentDatas.Count() == 0
                            ? 0 : cd.DocumentDatas.FirstOrDefault().DocumentID, RequestType = cd.DocumentDatas.Count() == 0
                            ? null : cd.DocumentDatas.FirstOrDefault().RequestType };

            return await GetManualCalculationGridResult(rows.AsEnumerable().Select(r => new CalcDocumentItems()
            {
                CalculationItemID = r.CalculationDocumentID,
                CalculationDocumentItemID = r.CalculationDocumentID,
                HasDocument= r.HasDocument,
                ItemID = r.CalculationDocumentID,
                Name = r.Description,
                CalculationType = r.CalculationType,
                LastModificationDateTime = r.ModificationDateTime,
                Title = "Bekijk document"
            }), lockInfo, roles);
        }
#endif

#if OTHER_VERSION // GetDocumentXML: the copy built is CalculationLogic.DisbsTaxExpenseAndDocuments.cs; this one is written for another model (CalculationDocument/DocumentData/CalculationComment, db.CalculationDocuments/DocumentDatas, SaveChangesAsync(lockInfo), GridResult.Serialize)
        [Tracepoint]
        public static async Task<string> GetDocumentXML(IRenveFenDbContext db, int taxPeriodID, string calculationType, LockInfo lockInfo, string[] roles)
        {
                return GridResult.Serialize(await CreateDocumentXML(db, taxPeriodID, calculationType, lockInfo, roles));
        }
#endif

        #region -- Operations --
        /// <summary>
        /// Returns the assumed-profit fraction as a percentage, along with the mining ratio derived
        /// from it and the given rate.
        /// </summary>
        [Tracepoint]
        public static GoldMiningRatioAndRate GetGoldMiningRatioAndRate(decimal profit, decimal revenue, decimal goldminingrate)
        {
            decimal fractionAssumedProfit = 0;

            // The fraction is a percentage of revenue. With revenue zero or negative it stays 0,
            // so no division by zero occurs.
            if (revenue > 0)
            {
                fractionAssumedProfit = profit / revenue * 100;
            }

            decimal goldMiningRatio = 0;

            // This guard keeps the division from hitting zero, which happens when revenue is zero
            // or negative or profit is zero, and keeps a loss out. In both cases the ratio stays 0.
            if (fractionAssumedProfit > 0)
            {
                // Worked example: profit 20, revenue 100 and rate 10 give a fraction of 20 and a
                // ratio of 10 - (10 * 5 / 20) = 7.5. A fraction of 5 gives 0, and anything below 5
                // goes negative before the clamp.
                goldMiningRatio = goldminingrate - (goldminingrate * 5 / fractionAssumedProfit);
            }

            // A negative ratio is clamped to 0, so the returned ratio is never below zero.
            if (goldMiningRatio < 0)
            {
                goldMiningRatio = 0;
            }

            return new GoldMiningRatioAndRate(fractionAssumedProfit, goldMiningRatio);
        }
        #endregion
    }
}
