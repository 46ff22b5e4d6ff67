/*
 * Records supporting documents and comments against a tax period's calculation, resolving each
 * calculation type code to its ID through DatabaseSelector. Every operation awaits
 * AccessLogic.GetLockOrFail before touching data, creates the entity and adds it to the context,
 * then populates it inside a LogLogic.LogChange callback keyed by db.TransactionID and
 * lockInfo.UserID. A single SaveChangesAsync then persists the changes. A finally block releases
 * the screen lock when lockInfo.OnceOff is set, so a one-off lock is dropped whether the save
 * succeeded or threw.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic.Global;
using RenveFen.Utilities;


namespace RenveFen.Logic
{
    public static partial class CalculationLogic
    {
        /// <summary>
        /// Joins the document parts into one file value, stores it as a new CalcDocument for the
        /// period and type, and returns the document's Id once saved. GetLockOrFail sits outside
        /// the try, so if it fails the finally never runs and no lock removal is attempted.
        /// </summary>
        public static async Task<long> AddDocument(IRenveFenDbContext db,
                                                    int taxPeriodId,
                                                    string fileName,
                                                    string calculationType,
                                                    string[] document,
                                                    LockInfo lockInfo)
        {
            // ensure we have a valid lock
            await AccessLogic.GetLockOrFail(db, lockInfo);

            // Everything from here on runs under the acquired lock, which the finally below
            // releases for one-off locks.
            try
            {
                // create object
                var doc = FileUtils.JoinFile(document);
                long documentID = 0;
                int calcTypeID = DatabaseSelector.SelectCalculationTypeByCode(db, calculationType).CalculationTypeID;
                CalcDocument newDocument = db.CalcDocument.Create();
                db.CalcDocument.Add(newDocument);
                // newDocument.Id is read here, before SaveChangesAsync, so the logged Id is
                // whatever the newly created entity holds at that moment.
                LogLogic.LogChange(db.TransactionID, newDocument.Id, lockInfo.UserID, newDocument, obj =>
                {
                    obj.TaxPeriodId = taxPeriodId;
                    obj.CalculationTypeId = calcTypeID;
                    obj.FileName = fileName;
                    obj.SupportingDocument = doc;
                });
                await db.SaveChangesAsync();
                // Read after the save so the caller gets the Id held once the context has
                // persisted the document.
                documentID = newDocument.Id;
                return documentID;
            }
            finally
            {
                // Only one-off locks are released here; a lock that is not one-off stays with the
                // caller after this method returns.
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }


        /// <summary>
        /// Stores a new document and, in the same save, a CalcDocumentItem that places it after the
        /// existing items of the group or group item.
        /// </summary>
        public static async Task AddDocumentAndItem(IRenveFenDbContext db,
                                                    int taxPeriodID,
                                                    string fileName,
                                                    int calculationGroupID,
                                                    long? calculationItemID,
                                                    string calculationType, 
                                                    string[] document,
                                                    LockInfo lockInfo)
        {
            // ensure we have a valid lock
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // get the calculation type
                int calcType = DatabaseSelector.SelectCalculationTypeByCode(db, calculationType).CalculationTypeID;

                // The document is joined before any entity is created, so a failure here leaves
                // nothing added to the context.
                var doc = FileUtils.JoinFile(document);

                // add the calculation document
                CalcDocument newDocument = db.CalcDocument.Create();
                db.CalcDocument.Add(newDocument);
                LogLogic.LogChange(db.TransactionID, newDocument.Id, lockInfo.UserID, newDocument, obj =>
                {
                    obj.TaxPeriodId = taxPeriodID;
                    obj.CalculationTypeId = calcType;
                    obj.FileName = fileName;
                    obj.SupportingDocument = doc;
                });

                // get the document items
                List<CalcDocumentItem> cdiList = new List<CalcDocumentItem>();
                // A null item id selects the items for the whole calculation group; otherwise only
                // those for that group and item are selected.
                if (calculationItemID == null)
                {
                    cdiList = DatabaseSelector.TrackCalcDocumentItemsByTaxPeriodAndCalculationGroup(db, taxPeriodID, calculationGroupID);
                }
                else
                {
                    cdiList = DatabaseSelector.TrackCalcDocumentItemsByTaxPeriodAndCalculationGroupItem(db, taxPeriodID, calculationGroupID, calculationItemID);
                }
                // get the sequence to be used
                int? sequence = cdiList.Count + 1;

                // Each existing item is passed to LogChange with an empty update, so it is logged
                // under this transaction without any property being altered.
                for (int i = 0; i < cdiList.Count; i++)
                {
                    CalcDocumentItem calcDocumentItem = cdiList[i];
                    LogLogic.LogChange(db.TransactionID, calcDocumentItem.Id, lockInfo.UserID, calcDocumentItem, obj =>
                    {
                    });
                }

                // add the calculation document item
                CalcDocumentItem docItem = db.CalcDocumentItem.Create();
                db.CalcDocumentItem.Add(docItem);
                // Sequence is the existing item count plus one. For example, three existing items
                // give the new item a sequence of 4, and an empty list gives 1.
                LogLogic.LogChange(db.TransactionID, docItem.Id, lockInfo.UserID, docItem, obj =>
                {
                    obj.TaxPeriodId = taxPeriodID;
                    obj.CalculationTypeId = calcType;
                    obj.CalculationGroupID = calculationGroupID;
                    obj.CalculationItemID = calculationItemID;
                    obj.Sequence = sequence.Value;
                    // The item is linked through the navigation property rather than an id, so the
                    // one SaveChangesAsync below stores both and connects them.
                    obj.CalcDocument = newDocument;
                });
                await db.SaveChangesAsync();


            }
            finally
            {
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

        /// <summary>
        /// Links an already stored document, given by calcDocumentID, to a calculation group or
        /// item by adding only a CalcDocumentItem. Unlike AddDocumentAndItem, no Sequence is set
        /// and existing items are not looked up.
        /// </summary>
        public static async Task AddDocumentToItem(IRenveFenDbContext db,
                                                    int taxPeriodID,
                                                    string calculationType,
                                                    int calculationGroupID,
                                                    long? calculationItemID,
                                                    long calcDocumentID,
                                                    LockInfo lockInfo)
        {
            // ensure we have a valid lock
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {
                // get the calculation type
                int calcType = DatabaseSelector.SelectCalculationTypeByCode(db, calculationType).CalculationTypeID;

                // add the calculation document item
                CalcDocumentItem docItem = db.CalcDocumentItem.Create();
                db.CalcDocumentItem.Add(docItem);
                LogLogic.LogChange(db.TransactionID, docItem.Id, lockInfo.UserID, docItem, obj =>
                {
                    obj.TaxPeriodId = taxPeriodID;
                    obj.CalculationTypeId = calcType;
                    obj.CalculationGroupID = calculationGroupID;
                    obj.CalculationItemID = calculationItemID;
                    // The document is referenced by id alone, so its existence is not checked
                    // before the save.
                    obj.CalcDocumentId = calcDocumentID;
                });
                await db.SaveChangesAsync();
            }
            finally
            {
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }


        /// <summary>
        /// Stores a free-text comment for the period, calculation type and group. The item id and
        /// CalcHeaderId are nullable and are copied unchanged, so a comment can be recorded without
        /// an item or a header.
        /// </summary>
        public static async Task AddGeneralComment(IRenveFenDbContext db,
                                                    int taxPeriodID,
                                                    string calculationType,
                                                    int calculationGroupID,
                                                    long? calculationItemID,
                                                    int? CalcHeaderId,
                                                    string comment,
                                                    LockInfo lockInfo)
        {
            // ensure we have a valid lock
            await AccessLogic.GetLockOrFail(db, lockInfo);

            try
            {

                int calcType = DatabaseSelector.SelectCalculationTypeByCode(db, calculationType).CalculationTypeID;

                // add the calculation comment
                CalcComment comm = db.CalcComment.Create();
                db.CalcComment.Add(comm);
                LogLogic.LogChange(db.TransactionID, comm.Id, lockInfo.UserID, comm, obj =>
                {
                    obj.TaxPeriodId = taxPeriodID;
                    obj.CalculationTypeId = calcType;
                    obj.CalculationGroupID = calculationGroupID;
                    obj.CalculationItemID = calculationItemID;
                    obj.CalcHeaderId = CalcHeaderId;
                    obj.Comment = comment;
                });
                // The comment is saved on its own; nothing else is added to the context in this
                // method.
                await db.SaveChangesAsync();
            }
            finally
            {
                if (lockInfo.OnceOff)
                {
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
                }
            }
        }

    }
}
