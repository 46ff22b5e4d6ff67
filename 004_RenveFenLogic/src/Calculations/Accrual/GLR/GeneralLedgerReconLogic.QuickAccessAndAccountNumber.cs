/*
 * Writes pasted grid cell values into stored journal and item records, one cell at a time. Journal
 * cells set one named property in the credit or debit JSON text, building a blank template from a
 * stored schema when none exists yet. Account-number cells are applied under a lock taken first;
 * numbers already used by another item of the same header are skipped and returned.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.JsonSchemas;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model;
using RenveFen.Logic.Global;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RenveFen.Logic.Calculations.Accrual.GLR{
    public static partial class GeneralLedgerReconLogic {

        #region Database actions

        public static async Task UpdateJsonQuickAccessField(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues) {
            foreach (var cell in cellValues)
            {
                // Single throws unless exactly one journal row matches the ID, so an unknown ID
                // stops the loop after earlier cells were already saved.
                var item = db.GLRJournal.Single(x => x.GLRJournalID == cell.CalculationItemID);
                var itemJson = cell.GLRCredit ? item.AdditionalDataCredit : item.AdditionalDataDebit;
                if (string.IsNullOrWhiteSpace(itemJson))
                {
                    var code = cell.GLRCredit ? "JournalJsonSchemaDataCredit" : "JournalJsonSchemaDataDebit";
                    var jsonString = await ManagerLogic.GetReferenceCodeValue(db, code);
                    // The schema's sample JSON supplies the property names, and each value is then
                    // blanked so only the pasted property carries data.
                    itemJson = JsonConvert.DeserializeObject<JsonSchemaStoreData>(jsonString).GetSchema().ToSampleJson().ToString();
                    JObject obj = JObject.Parse(itemJson);
                    foreach (var property in obj.Properties())
                        property.Value = string.Empty;
                    itemJson = obj.ToString();
                }
                var json = JObject.Parse(itemJson);
                json.Property(cell.GlrpropertyName).Value = cell.CellValue;
                if (cell.GLRCredit)
                    item.AdditionalDataCredit = json.ToString();
                else
                    item.AdditionalDataDebit = json.ToString();
                // Saving inside the loop commits each cell on its own, not all pasted cells
                // together.
                await db.SaveChangesAsync();
            }
        }

        public static async Task<List<string>> UpdateGlrAccountNumber(IRenveFenDbContext db, List<XmlDataGridMultiplePaste> cellValues, LockInfo lockInfo) {
            await AccessLogic.GetLockOrFail(db, lockInfo);
            List<string> result = new List<string>();
            try
            {
                foreach (var cell in cellValues)
                {
                    var item = DatabaseSelector.TrackGLRItem(db, cell.CalculationItemID);
                    // Excluding the item's own ID lets a cell re-paste the number it already has;
                    // a number held by a sibling item under the same header goes into result and
                    // leaves this item unchanged.
                    if (DatabaseSelector.SelectGLRItems(db, item.GLRHeaderID).Where(i => i.GLRItemID != cell.CalculationItemID && i.AccountNumber == cell.accountNumber).Any())
                    {
                        result.Add(cell.accountNumber);
                        continue;
                    }
                    else
                    {
                        item.AccountNumber = cell.accountNumber;
                        item.ModifiedByUserID = lockInfo.UserID;
                        item.DateModified = DateTime.Now;
                        await db.SaveChangesAsync();
                    }
                }
                return result;
            }
            finally
            {
                // One-off locks are released whether the loop finished or threw; other locks stay
                // held for the caller.
                if (lockInfo.OnceOff)
                    await RenveFen.Logic.Global.LockLogic.RemoveScreenLock(db, lockInfo);
            }
        }
        #endregion Database actions
    }
}
