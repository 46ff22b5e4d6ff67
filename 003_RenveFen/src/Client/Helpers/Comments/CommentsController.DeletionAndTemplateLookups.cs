/*
 * Keeps the client's cached comment data in step with the server and lazily loads template and
 * user lookups. Each deletion posts to a server endpoint first and only then removes the matching
 * items from LoadedLibraries, the in-memory cache keyed by tax period id. LoadSystemTemplateCodes
 * fills TemplateGroupCodes, UserNameLookup and _ColumnCodeLookup in one pass, and the
 * ColumnCodeLookup getter triggers it on first use. After cache changes, RebindUIsForPeriod
 * refreshes the controls registered in LoadedUIs for that period.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Client.UserControls.Comments;
using RenveFen.Utilities.Comments;

namespace RenveFen.Client.Helpers.Comments
{
    public static partial class CommentsController
    {
        /// <summary>
        /// Sends the whole SystemTemplateCommentsTextLookup as one JSON string under "Lookup"; the
        /// server's bool reply is discarded.
        /// </summary>
        public static void SaveSystemTemplateCommentsTextLookup()
        {
            var json = JsonConvert.SerializeObject(SystemTemplateCommentsTextLookup);
            Utils.ServerPostCall<bool>("Comments/SaveSystemTemplateLookup", new Dictionary<string, object>
            {
                { "Lookup", json}
            });
        }

        /// <summary>
        /// Returns the server's reply as is and leaves the local cache untouched.
        /// </summary>
        public static bool DeleteSystemTemplateCommentsTextLookup(int id)
        {
            return Utils.ServerPostCall<bool>("Comments/DeleteSystemTemplateLookup", new Dictionary<string, object>
            {
                { "ID", id }
            });
        }

        public static bool DeleteComment(int id)
        {
            return Utils.ServerPostCall<bool>("Comments/DeleteComment", new Dictionary<string, object>
            {
                { "ID", id }
            });
        }

        /// <summary>
        /// The empty catch swallows every failure: if the server call throws, the cache is left as
        /// it was, and if the period is not in LoadedLibraries the server deletion has already been
        /// posted.
        /// </summary>
        public static void DeleteAllWorkbookComments(int taxPeriodId)
        {
            try
            {
                Utils.ServerPostCall<string>("Comments/DeleteCommentsFromWorkbook", new Dictionary<string, object>
                {
                    { "taxPeriodID", taxPeriodId }
                });

                // ToList takes a snapshot so items can be removed from commentItems without
                // changing the sequence being enumerated.
                foreach (CommentItemDto item in LoadedLibraries[taxPeriodId].commentItems.Where(x => x.CalculationType == "Workbook").ToList())
                {
                    LoadedLibraries[taxPeriodId].commentItems.Remove(item); //remove workbook comments from library
                }
            }
            catch
            {
            }
        }

        public static bool DeleteCommentsFromWorksheet(int taxPeriodId, string sheetName)
        {
            // The result is set to false when the server call or the local removal throws.
            bool result = true;
            try
            {
                Utils.ServerPostCall<string>("Comments/DeleteCommentsFromWorksheet", new Dictionary<string, object>
                {
                    { "taxPeriodID", taxPeriodId },
                    { "worksheetName", sheetName }
                });

                // Matches on Section, while RelinkWorksheetComments selects by GroupName and then
                // sets both fields to the new sheet name.
                foreach (CommentItemDto item in LoadedLibraries[taxPeriodId].commentItems.Where(x => x.Section == sheetName).ToList())
                {
                    LoadedLibraries[taxPeriodId].commentItems.Remove(item); //remove comments from library
                }
            }
            catch
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Returns how many comments were relinked; throws if the period is not loaded, since there
        /// is no ContainsKey check here.
        /// </summary>
        public static int RelinkWorksheetComments(int taxPeriodId, string fromSheetName, string toSheetName)
        {
            // update comments to new worksheet name for current TaxPeriodID
            var comments = LoadedLibraries[taxPeriodId].commentItems.Where(x => x.GroupName == fromSheetName).ToList();                
            int result = 0;
            foreach (CommentItemDto comment in comments)
            {
                comment.GroupName = toSheetName;
                // Every occurrence of the old name is replaced, e.g. from "Sheet1" to "Sales"
                // turns "Sheet1!A1" into "Sales!A1".
                comment.ItemName = comment.ItemName.Replace(fromSheetName, toSheetName);
                comment.MetaAddress = comment.MetaAddress.Replace(fromSheetName, toSheetName);
                comment.ColumnName = comment.ColumnName.Replace(fromSheetName, toSheetName);
                comment.Section = toSheetName;
                comment.CheckListValidated = false; // A worksheet relink can cause a problem for comments. The change of the name causes the link to break.

                // Comments with an ID of zero or less are changed only in memory.
                if (comment.ID > 0) SaveComment(comment); // save to server if already exists
                result++;
            }
            return result;
        }

        public static void LoadSystemTemplateCodes()
        {
            // The load runs only while CalculationStateSets is empty.
            if (!CalculationStateSets.Any())
            {
                SetupStateSets();
                var templates = Utils.ServerPostCall<List<string>>("Comments/GetSystemTemplateCodes", new Dictionary<string, object>());
                foreach (var template in templates)
                {
                    string[] splitValue = template.Split('|');
                    // Each entry is "code|description"; "ABC|Sales" stores key "ABC" with value
                    // "ABC: Sales". Text after a second pipe is ignored, and an entry with no pipe
                    // throws.
                    TemplateGroupCodes[splitValue[0]] = splitValue[0] + ": " + splitValue[1];
                }

                LoadUsersNameList();
                _ColumnCodeLookup = Utils.ServerPostCall<List<SystemTemplateColumnLookupDto>>("Comments/FetchColumnLookupList", new Dictionary<string, object>());
                _LoadedSystemTemplaceCodes = true;
            }
        }

        public static List<SystemTemplateColumnLookupDto> ColumnCodeLookup
        {
            get
            {
                // If CalculationStateSets is already non-empty, the load is skipped, the flag
                // stays false and the current _ColumnCodeLookup is returned.
                if (!_LoadedSystemTemplaceCodes) LoadSystemTemplateCodes();
                return _ColumnCodeLookup;
            }
        }

        private static void LoadUsersNameList()
        {
            foreach (var user in Utils.ServerPostCall<List<string>>("Comments/FetchUserList", new Dictionary<string, object>()))
            {
                string[] splitValue = user.Split('|');
                // An entry "12|name" sets UserNameLookup[12] to "name"; a non-numeric id makes
                // int.Parse throw.
                UserNameLookup[int.Parse(splitValue[0])] = splitValue[1];
            }
            // Gives id -1 an empty name so lookups for a comment without a user still find an
            // entry.
            UserNameLookup[-1] = ""; //can appear when no user we've hit
        }

        public static void DeleteCommentsByCalcItemRowId(int taxPeriodId, string calculationType, int itemId)
        {
            // Does nothing when the period has no loaded library.
            if (LoadedLibraries.ContainsKey(taxPeriodId))
            {
                var comments = new List<CommentItemDto>();
                foreach (var commentItem in LoadedLibraries[taxPeriodId].commentItems)
                {
                    if (commentItem.CalculationType == calculationType)
                    {
                        if (commentItem.CalculationItemID == itemId)
                        { 
                            comments.Add(commentItem);
                        }
                    }
                }

                // Matches are gathered first so the library is not modified while it is being
                // enumerated; the server's bool is ignored and each comment is removed locally
                // either way.
                foreach(var c in comments)
                {
                    CommentsController.DeleteComment(c.ID);
                    LoadedLibraries[taxPeriodId].commentItems.Remove(c);
                }

                CommentsController.RebindUIsForPeriod(taxPeriodId); //rebind after removing the items
            }
        }

        public static void RebindUIsForPeriod(int taxPeriodId)
        {
            // If no UIs are registered for the period, nothing is rebound.
            if (CommentsController.LoadedUIs.TryGetValue(taxPeriodId, out var uis))
                foreach (var ui in uis)
                {
                    ui.RebindDataSource();
                };
        }
    }
}
