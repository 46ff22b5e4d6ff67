using AutoMapper;
using AutoMapper.QueryableExtensions;
using DevExpress.Spreadsheet;
using MoreLinq;
using Newtonsoft.Json;
using NJsonSchema;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Linq;


using RenveFen.Data;
using RenveFen.Framework.Model;
using RenveFen.Logic.Helpers;
using RenveFen.Utilities;
using RenveFen.Utilities.WorkbookAttachments;

using Enumerable = System.Linq.Enumerable;
using IntegrationDefinitionAtomicReference = RenveFen.Data.DTO.IntegrationDefinitionAtomicReference;
using Type = System.Type;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.SqlServer;
using RenveFen.Data.DTO;

namespace RenveFen.Logic
{
    public static partial class WorkbookLogic
    {
        /// <summary>
        /// Updates the specified workbook with the integration definitions specified.  This update will alter any current loaded workbook.
        /// </summary>
        /// <param name="db">The database context used for the update</param>
        /// <param name="calculationType">The type of Calculation that is used to select the calculation for updating</param>
        /// <param name="calculationId">The id of the calculation that will be updated</param>
        /// <param name="workbook">The array of bytes that represent the serialized workbook to update</param>
        /// <param name="isNewWorkbook">Flag to show whether or not this is being added to an empty workbook or an workbook that was already partially built</param>
        /// <param name="alteredMappings">A container to hold the information related to the altered mappings in the workbook</param>
        /// <param name="actionLogBlock">This is the new action log block. If null or empty, then logging is not required.</param>
        /// <param name="attachmentData">Optionally provides the required attachments and their specification. If null, then no modification of the attachments will be made during the call</param>
        /// <param name="integrationDefinitionsToDelete">Optionally a list of integration definitions to remove from the workbook with OID's matching these IDs. If null, then no modification to definition collection will be made during the call</param>
        /// <param name="integrationDefinitionsToUpdate">Optionally a list of integration definitions with IDs to update in the workbook. If null, then no modification to the definition collection will be made during the call</param>
        /// <param name="lockInfo">The persistent lock information to be used when saving; Specify null for create and set a value only for updates as this value is sent on true updates to validate the higher synchronization objects is current.</param>
        /// <returns>The task resulting from the save and subsequent calculation and analysis</returns>
        public static async Task UpdateWorkbookAtomicTransaction(this IRenveFenDbContext db, string calculationType, int calculationId, byte[] workbook,
            bool isNewWorkbook, MappingAlterations alteredMappings,
           string actionLogBlock = null, List<WBAttachmentTransport> attachmentData = null,
           List<int> integrationDefinitionsToDelete = null, List<IntegrationDefinitionAtomicReference> integrationDefinitionsToUpdate = null,
           LockInfo lockInfo = null)
        {
            // The save runs first and is awaited to completion, so the mapping refresh and
            // recalculation below read the workbook, attachments and integration definitions as
            // just written rather than the previous state.
            await UpdateWorkbook(db, calculationType, calculationId, workbook,
                isNewWorkbook,
                actionLogBlock, attachmentData,
                integrationDefinitionsToDelete, integrationDefinitionsToUpdate, lockInfo);
            // The same lock information is handed to the recalculation step, so both steps work
            // against the same synchronization object rather than re-reading it between calls.
            await UpdateAllMappingsAndRecalculate(db, calculationType, calculationId, lockInfo, alteredMappings);
        }
    }
}
