/*
 * Reads and maintains the per-tax-period comment lists held in LoadedLibraries and keeps them in
 * step with server endpoints reached through Utils.ServerPostCall. The validation pair walks the
 * calculation types that CalculationStateSets groups under a state name. It counts active,
 * unvalidated comments tied to calculation items and shows the user a per-type summary. The delete
 * and relink methods change server data and the in-memory lists. The loaders fill the static
 * lookup tables for template text, template group codes, users and column codes;
 * LoadSystemTemplateCodes does its loading only while CalculationStateSets is empty.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Tracer.Serilog;

namespace RenveFen.Helpers.Comments
{
    /// <summary>
    /// Controller for the Comments in the Calculation screen (Main worksheet)
    /// </summary>
    public static partial class CommentsController
    {
        /// <summary>
        /// Checks to see if all items on a sheet have been approved in this state
        /// </summary>
        /// <param name="taxPeriodId"></param>
        /// <param name="stateName"></param>
        /// <returns></returns>
        public static bool AreAllItemsValidatedForState(int taxPeriodId, string stateName)
        {
            try
            {
                // With no library loaded for the period nothing is checked, and the method reports
                // true.
                if (CommentsController.LoadedLibraries.ContainsKey(taxPeriodId))
                {
                    var stateNames = CommentsController.CalculationStateSets[stateName];
                    foreach (var stateNameToCheck in stateNames)
					{
                        // A comment blocks approval only when it is active, linked to a
                        // calculation item (ID above zero) and not yet checklist-validated.
                        if (CommentsController.LoadedLibraries[taxPeriodId].commentItems.Any(x => x.IsActive && x.CalculationItemID > 0 && x.CheckListValidated == false && x.CalculationType == stateNameToCheck))
                        {                            
                            // The summary is requested with this single calculation type as the
                            // state name, so GetOutstandingItemsListNotValidatedForState looks up
                            // CalculationStateSets with that type.
                            var items = CommentsController.GetOutstandingItemsListNotValidatedForState(taxPeriodId, stateNameToCheck);
                            // The warning is modal, and the method returns after the first
                            // calculation type that has outstanding items, so later types are not
                            // reported in the same call.
                            DevExpress.XtraEditors.XtraMessageBox.Show("There are outstanding User validations: ...\n\nPlease validate the following items:\n\n" + items, "Cannot approve calculation", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return false;
						}
	                }
                }               
                return true;
            }
            catch (Exception ex) { throw; }
        }

        /// <summary>
        /// Looks at all items on a sheet have been approved in this state and returns a string.
        /// </summary>
        /// <param name="taxPeriodId"></param>
        /// <param name="stateName"></param>
        /// <returns></returns>
        public static string GetOutstandingItemsListNotValidatedForState(int taxPeriodId, string stateName)
        {
            try
            {
                // Counts outstanding comments per raw calculation type; the display renaming
                // happens only when the text is built below.
                var stateChecks = new Dictionary<string, int>();
                var output = "";
                if (CommentsController.LoadedLibraries.ContainsKey(taxPeriodId))
                {
                  
                    // Same filter as the approval check, but it covers every calculation type in
                    // the state's set at once.
                    var summarizedComments = CommentsController.LoadedLibraries[taxPeriodId].commentItems.Where(x => x.IsActive && x.CalculationItemID > 0 && x.CheckListValidated == false && CommentsController.CalculationStateSets[stateName].Contains(x.CalculationType));
                    foreach (var summarizeComment in summarizedComments)
                    {
                        if (stateChecks.ContainsKey(summarizeComment.CalculationType) == false)
                        {
                            stateChecks.Add(summarizeComment.CalculationType, 0);
                        }
                        // Increments the count for this type, so two "DDT" comments end with the
                        // value 2.
                        var commentType = stateChecks[summarizeComment.CalculationType];
                        stateChecks[summarizeComment.CalculationType] = commentType + 1;
                    }

                    foreach(var itemCheckKey in stateChecks)
                    {
                        var stateNameKey = itemCheckKey.Key;
                        // Adds a newline only between entries, so the text has no trailing
                        // newline.
                        if (output.Length > 0)
                        {
                            output = output + "\n";
                        }
                        // Two type codes get display labels; for example two "DISBS" items and one
                        // "DDT" item give the lines "Discl. IS: 2" and "Discl. DT: 1", in the
                        // dictionary's enumeration order.
                        if (stateNameKey == "DISBS") 
                        { 
                            stateNameKey = "Discl. IS"; 
                        }
                        if (stateNameKey == "DDT") 
                        { 
                            stateNameKey = "Discl. DT"; 
                        }
                        output = output + stateNameKey + ": " + itemCheckKey.Value.ToString();
                    }

                }
                // Returns an empty string when the period has no library or nothing is
                // outstanding.
                return output;
            }
            catch (Exception ex) { throw; }
        }


        #region API Interface for comments, picklist and code lookup list
        /// <summary>
        /// loads available comment codes that are attached to a comment
        /// </summary>
        public static void LoadSystemTemplateCommentsTextLookup()
        {
            try
            {
                var search = new Dictionary<string, Object>();
                // Sends the literal "All" as the TaxPeriodID value instead of a period number.
                search.Add("TaxPeriodID", "All");
                // Replaces the whole static lookup list with the server's response.
                SystemTemplateCommentsTextLookup = Utils.ServerPostCall<List<RenveFen.Utilities.Comments.SystemTemplateInfoLookupDto>>("Comments/FetchSystemTemplateLookup", search);
            }
            catch (Exception ex) { throw; }
        }

        /// <summary>
        /// saves the comment codes lookup that are attached to a comment
        /// </summary>
        public static void SaveSystemTemplateCommentsTextLookup()
        {
            try
            {
                var search = new Dictionary<string, Object>();
                // Sends the entire in-memory lookup list as a single JSON string under the
                // "Lookup" key.
                var jsonObject = Newtonsoft.Json.JsonConvert.SerializeObject(SystemTemplateCommentsTextLookup);
                search.Add("Lookup", jsonObject);
                var result = Utils.ServerPostCall<bool>("Comments/SaveSystemTemplateLookup", search);
            }
            catch (Exception ex) { throw; }
        }

        /// <summary>
        /// Deletes a system template comment text lookup from the database
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool DeleteSystemTemplateCommentsTextLookup(int id)
        {
            try
            {
                var search = new Dictionary<string, Object>();
                search.Add("ID", id);
                // Deletes on the server only; the in-memory SystemTemplateCommentsTextLookup list
                // is left as it was.
                var result = Utils.ServerPostCall<bool>("Comments/DeleteSystemTemplateLookup", search);
                return result;
            }
            catch (Exception ex) { throw; }
        }


        /// <summary>
        /// Deletes a deactivated comment from the database
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool DeleteComment(int id)
        {
            try
            {               
                var search = new Dictionary<string, Object>();
                search.Add("ID", id);
                // Deletes on the server only; callers remove the local item themselves, as
                // DeleteCommentsByCalcItemRowId does.
                var result = Utils.ServerPostCall<bool>("Comments/DeleteComment", search);
                return result;        
            }
            catch (Exception ex) { throw; }
        }

        /// <summary>
        /// Deletes all comments that are workbook comments
        /// </summary>
        /// <param name="taxPeriodId"></param>
        public static void DeleteAllWorkbookComments(int taxPeriodId)
		{
            try
            {
                var param = new Dictionary<string, Object>();
                param.Add("taxPeriodID", taxPeriodId);
                // The server call runs first, so if it throws the local list is left untouched;
                // any exception here is caught and the method returns normally.
                try
                {
                    Utils.ServerPostCall<string>("Comments/DeleteCommentsFromWorkbook", param);
                    // Materialising with ToList takes a snapshot, so items can be removed from
                    // commentItems without disturbing the enumeration that found them.
                    var workbookComments = CommentsController.LoadedLibraries[taxPeriodId].commentItems.Where(x => x.CalculationType == "Workbook").ToList();
                    foreach(var wb in workbookComments)
                    {
                        CommentsController.LoadedLibraries[taxPeriodId].commentItems.Remove(wb);
                    }
                  
                }
                catch { }
            }
            catch (Exception ex) { throw; }
        }

        /// <summary>
        /// Deletes all comments that match this sheet name
        /// </summary>
        /// <param name="taxPeriodId"></param>
        public static bool DeleteCommentsFromWorksheet(int taxPeriodId, string sheetName)
        {
            try
            {
                var param = new Dictionary<string, Object>();
                param.Add("taxPeriodID", taxPeriodId);
                param.Add("worksheetName", sheetName);
                // Stays true unless the server call, the library lookup or the local removal
                // throws.
                var _result = true;
                try
                {
                    Utils.ServerPostCall<string>("Comments/DeleteCommentsFromWorksheet", param);
                    // Matches only comments grouped under this exact sheet name, as the server
                    // does. Failures are swallowed, and the method then returns false.
                    var commentsToKill = CommentsController.LoadedLibraries[taxPeriodId].commentItems.Where(x => x.GroupName == sheetName).ToList();
                    // Iterates the snapshot taken above, so removing items from commentItems does
                    // not disturb the loop.
                    foreach(var killMe in commentsToKill)
					{
                        CommentsController.LoadedLibraries[taxPeriodId].commentItems.Remove(killMe);
                    }
                }
                catch  { _result = false; }

                return _result;

            }
            catch (Exception ex) { throw; }
        }

        /// <summary>
        /// Relinks the comments that match this sheet name
        /// </summary>
        /// <param name="taxPeriodId"></param>
        public static void RelinkWorksheetComments(int taxPeriodId, string fromSheetName, string toSheetName)
        {
            try
            {
                // Matches only on an exact GroupName; a period missing from LoadedLibraries throws
                // here.
                var commentsToRelink = CommentsController.LoadedLibraries[taxPeriodId].commentItems.Where(x => x.GroupName == fromSheetName).ToList();
                foreach (var commentToRelink in commentsToRelink)
                {
                    commentToRelink.GroupName = toSheetName;
                    // Replace swaps every occurrence of the old name, not only the sheet part:
                    // with "Tax" renamed to "Tax2", "Tax!A1" becomes "Tax2!A1". ItemName,
                    // MetaAddress and ColumnName must be non-null.
                    commentToRelink.ItemName = commentToRelink.ItemName.Replace(fromSheetName, toSheetName);
                    commentToRelink.MetaAddress = commentToRelink.MetaAddress.Replace(fromSheetName, toSheetName);
                    commentToRelink.ColumnName = commentToRelink.ColumnName.Replace(fromSheetName, toSheetName);
                    commentToRelink.Section = toSheetName;
                    // Relinked comments lose their validation and must be checklist-validated
                    // again on the new sheet.
                    commentToRelink.CheckListValidated = false;
                    // Only comments with a positive server ID are saved; the others change only in
                    // memory.
                    if (commentToRelink.ID > 0)
                    {
                        CommentsController.SaveComment(commentToRelink);
                    }
                }

            }
            catch (Exception ex) { throw; }
        }


        public static void LoadSystemTemplateCodes()
        {
            try
            {
                // The whole loading block is skipped whenever CalculationStateSets already has
                // entries.
                if (CommentsController.CalculationStateSets.Any() == false)
				{
                    SetupStateSets();
                    var templateCodeList = Utils.ServerPostCall<List<string>>("Comments/GetSystemTemplateCodes", new Dictionary<string, object>());
                    var sortedList = templateCodeList.OrderBy(x => x);
                    var splitItem = new char[] { '|' };
                    foreach (var item in templateCodeList)
                    {
                        // Each code arrives as "code|description", and "AB|Text" becomes
                        // TemplateGroupCodes["AB"] = "AB: Text". Text after a second pipe is
                        // ignored, a repeated code overwrites the earlier entry, and an item with
                        // no pipe throws at listItem[1].
                        var listItem = item.Split(splitItem);
                        TemplateGroupCodes[listItem[0]] = listItem[0] + ": " + listItem[1];
                    }
                    var sortedItems = TemplateGroupCodes.OrderBy(x => x);
                    // Users are loaded before the column lookup list replaces ColumnCodeLookup.
                    LoadUsersNameList();
                    ColumnCodeLookup = Utils.ServerPostCall<List<RenveFen.Utilities.Comments.SystemTemplateColumnLookupDto>>("Comments/FetchColumnLookupList", new Dictionary<string, object>());
                }
            }
            catch (Exception ex) { throw; }
        }

        private static void LoadUsersNameList()
        {
            try
            {
                var userList = Utils.ServerPostCall<List<string>>("Comments/FetchUserList", new Dictionary<string, object>());
                var splitItem = new char[] { '|' };
                foreach (var item in userList)
                {
                    var listItem = item.Split(splitItem);
                    // Entries are "id|name"; a non-numeric id makes int.Parse throw, and a
                    // repeated id keeps the last name.
                    UserNameLookup[int.Parse(listItem[0])] = listItem[1];
                }
                // Adds an entry for -1 with an empty name, so lookups by -1 return a value.
                UserNameLookup[-1] = "";
            }
            catch (Exception ex) { throw; }
        }

        #endregion


        #region Delete Comments based on values
        public static void DeleteCommentsByCalcItemRowId(int taxPeriodId, string calculationType, int itemId)
        {
            try
            {
                if (LoadedLibraries.ContainsKey(taxPeriodId))
                {
                    // Matches are collected first, so the library's list is not modified while it
                    // is being enumerated.
                    var commentsToDelete = new List<RenveFen.Utilities.Comments.CommentItemDto>();
                    foreach (var item in LoadedLibraries[taxPeriodId].commentItems)
                    {
                        if (item.CalculationType == calculationType && item.CalculationItemID == itemId)
                        {
                            commentsToDelete.Add(item);
                        }
                    }

                    foreach (var item in commentsToDelete)
                    {
                        // Each match needs its own server delete call, and the local item is
                        // removed whatever the call returns.
                        DeleteComment(item.ID);
                        LoadedLibraries[taxPeriodId].commentItems.Remove(item);
                    }

                    // The UI is rebound once for the period, even when no comment matched.
                    RebindUIsForPeriod(taxPeriodId);
                }
            }
            catch (Exception ex) { throw; }
        }


        #endregion

    }
}
