/*
 * Keeps a client-side queue of pending workbook changes and pushes it to the server on save.
 * Integration definitions queued for update are kept one per sheet name, and can carry an import
 * map. Definitions queued for deletion are kept in a separate list. Process posts each queued
 * definition, clears the update queue, soft-deletes the queued removals and records which ones
 * succeeded. It then drops attachments flagged Deleted from the shared attachment list, so
 * _workbookAttachmentUtils must be assigned before Process or GetAttachmentsAtomTransport is
 * called.
 */
using DevExpress.XtraRichEdit.Model;
using MoreLinq;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Data;
using RenveFen.Data.DataIntegration;
using RenveFen.Utilities;
using RenveFen.Utilities.WorkbookAttachments;

namespace RenveFen.Client.Helpers.NewWorkbookUtils
{
    public class WorkbookChangesAtom
    {
        /// <summary>
        /// Holds the attachment list that GetAttachmentsAtomTransport reads and
        /// CleanupDeletedAttachmentDataPostSave trims; nothing in this class creates it.
        /// </summary>
        public WorkbookAttachmentUtils _workbookAttachmentUtils;

        /// <summary>
        /// passing of shallow Structure off to a transport structure
        /// to serialize in lower layer
        /// </summary>
        /// <returns></returns>
        public List<WBAttachmentTransport> GetAttachmentsAtomTransport()
        {
            return _workbookAttachmentUtils.GetAtomicData();
        }

        /// <summary>
        /// Pending saves, at most one per SheetName; every method that adds to it looks up an
        /// existing entry by SheetName first.
        /// </summary>
        public List<IntegrationDefinitionAtomicReference> updateIntergrationDefinitions = new List<IntegrationDefinitionAtomicReference>();
        public List<IntegrationDefinition> removeIntergrationDefinitions = new List<IntegrationDefinition>();
        /// <summary>
        /// Filled only by ProcessRemovalOfDataIntegrationDefs with the definitions whose soft
        /// delete returned true on the last run.
        /// </summary>
        public List<IntegrationDefinition> removedIntergrationDefinitions = new List<IntegrationDefinition>();

        public class IntegrationDefinitionAtomicReference
        {
            public string SheetName { get; set; }

            public IntegrationDefinition integrationDefinition { get; set; }
            public DataImportMapDefinition mapDefinition { get; set; }

            /// <summary>
            /// SheetName is copied rather than read through the definition, so a rename can change
            /// the lookup key without changing the wrapped definition.
            /// </summary>
            public IntegrationDefinitionAtomicReference(IntegrationDefinition definition)
            {
                SheetName = definition.SheetName;
                integrationDefinition = definition;
            }
        }

        public void AddIntegrationDefinitionToDelete(IntegrationDefinition def)
        {
            if (!removeIntergrationDefinitions.Contains(def))
            {
                removeIntergrationDefinitions.Add(def);
            }
        }

        public void AddIntegrationDefinitionToUpdate(IntegrationDefinition def)
        {
            // add only if not already queued
            var existingDef = updateIntergrationDefinitions.FirstOrDefault(x => x.SheetName == def.SheetName);
            if (existingDef == null)
            {
                var newASomicRefDef = new IntegrationDefinitionAtomicReference(def);
                updateIntergrationDefinitions.Add(newASomicRefDef);
            }
        }

        public void AddImportDataForDefinition(IntegrationDefinition definition, DataImportMapDefinition mapDefinition)
        {
            // Adds or updates the entry for this sheet: a new entry wraps this definition, while
            // an existing entry keeps its definition and only has its map replaced.
            var existingDef = updateIntergrationDefinitions.FirstOrDefault(x => x.SheetName == definition.SheetName);

            if (existingDef == null)
            {
                var newEditedDefinition = new IntegrationDefinitionAtomicReference(definition);
                newEditedDefinition.mapDefinition = mapDefinition;
                updateIntergrationDefinitions.Add(newEditedDefinition);
            }
            else
            {
                existingDef.mapDefinition = mapDefinition;
            }
        }


        public void RanameIntegrationDefinitionToUpdate(IntegrationDefinition def, String OldName)
        {
            // check for existing if exists update
            var existingDef = updateIntergrationDefinitions.FirstOrDefault(x => x.SheetName == OldName);
            if(existingDef != null) 
                existingDef.SheetName = def.SheetName;
        }

        public List<IntegrationDefinitionAtomicReference> GetIntegrationDefinitionsToUpdate()
        {
            // Returns the live list rather than a copy, so Process and CleanupDefinitionQues clear
            // what callers hold.
            return updateIntergrationDefinitions;
        }

        public List<int> GetIntergationDefinitionToDelete()
        {
            var removedIds = new List<int>();
            foreach (var def in removeIntergrationDefinitions)
            {
                removedIds.Add(def.ID);
            }
            return removedIds;
        }

        public void Process()
        {
            // Only integrationDefinition is posted and the result is ignored. Anything that needs
            // mapDefinition must read the queue before the Clear below.
            updateIntergrationDefinitions.ForEach(x => SaveDefinition(x.integrationDefinition));
            updateIntergrationDefinitions.Clear();
            ProcessRemovalOfDataIntegrationDefs();
            CleanupDeletedAttachmentDataPostSave();
        }

        public void CleanupDefinitionQues()
        {
            updateIntergrationDefinitions.Clear();
            removeIntergrationDefinitions.Clear();
        }
        public void CleanupDeletedAttachments()
        {
            CleanupDeletedAttachmentDataPostSave();
        }

        public void ProcessRemovalOfDataIntegrationDefs()
        {
            // Cleared first so the list reflects only this run; definitions whose delete returns
            // false are not recorded, and the removal queue itself is left as it is.
            removedIntergrationDefinitions.Clear();
            foreach (IntegrationDefinition def in removeIntergrationDefinitions)
            {
                if (DeleteDefinition(def))
                {
                    removedIntergrationDefinitions.Add(def);
                }
            }
        }

        public void CleanupDeletedAttachmentDataPostSave()
        {
            // Flagged items are gathered first and removed in a second loop, so the collection is
            // not changed while it is being enumerated.
            var removedAttachments = new List<AttachmentData>();
            foreach (var aData in _workbookAttachmentUtils.Attachments)
            {
                if (aData.Deleted == true)
                {
                    removedAttachments.Add(aData);
                }
            }
            foreach (var remove in removedAttachments)
            {
                _workbookAttachmentUtils.Attachments.Remove(remove);
            }
        }


        public bool DeleteDefinition(IntegrationDefinition def)
        {
            // Only the ID is sent, and the server's bool becomes the success flag.
            return Utils.ServerPostCall<bool>("DataIntegration/SoftDeleteIntegrationDefinition", def.ID);
        }

        public void SaveDefinition(Data.DataIntegration.IntegrationDefinition def)
        {
            Utils.ServerPostCall<bool>("DataIntegration/SaveIntegrationDefinition", def);
        }

        public bool isIntegrationDefinitionMarkedForDelete(String sheetName)
        {
            // Matches on the definition's own current SheetName, not on any renamed key in the
            // update queue.
            foreach (IntegrationDefinition def in removeIntergrationDefinitions)
            {
                if (def.SheetName == sheetName)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first queued deletion for the sheet, or null if there is none. It leaves
        /// removeIntergrationDefinitions unchanged.
        /// </summary>
        public IntegrationDefinition UnDeleteIntegrationDefinition(String sheetName)
        {
            IntegrationDefinition remove = null;
            foreach (IntegrationDefinition def in removeIntergrationDefinitions)
            {
                if (def.SheetName == sheetName) // looking for the same sheetname as we do not matter how many name changes the user made they always sorterd out the connection on cell update
                {
                    remove = def;
                    break;
                }
            }
            return remove;
        }
    }
}
