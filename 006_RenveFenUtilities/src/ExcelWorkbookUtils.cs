/*
 * Chooses worksheet protection permissions by sheet kind, and keeps per-sheet passwords in a
 * custom XML part embedded in the workbook. GetRenveFenSheetPermissions tests a sheet against
 * WorkbookUtils predicates in order and returns the permission value of the first match. The
 * password side loads every entry from the embedded part into a WorkbookPasswordPack, edits that
 * in-memory list, and writes it back by removing the old part and adding a new one. Each Worksheet
 * extension method builds its own pack from the workbook, so nothing is cached between calls and
 * an edit lasts only once it is saved and embedded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Spreadsheet;
using System.Xml;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities
{
    public static class WorksheetProtectionFlags
    {
        private static LoggerAdapter _x_LoggerAdapter = LogManagerAdapter.GetLogger(typeof(WorksheetProtectionFlags));

        /// <summary>
        /// Permission values are cast from raw integers. These fields are public and not readonly,
        /// so any caller can reassign them and change what GetRenveFenSheetPermissions returns.
        /// </summary>
        public static WorksheetProtectionPermissions RenveFenDataSheetPermissions = (WorksheetProtectionPermissions)2059;

        public static WorksheetProtectionPermissions RenveFenLegacyReconSheetPermissions = (WorksheetProtectionPermissions)2059;

        public static WorksheetProtectionPermissions RenveFenLegacyTrialBalanceSheetPermissions = (WorksheetProtectionPermissions)11;

        public static WorksheetProtectionPermissions RenveFenLegacyReportSheetPermissions = (WorksheetProtectionPermissions)11;

        public static WorksheetProtectionPermissions RenveFenHiddenSheetPermissions = (WorksheetProtectionPermissions)3;

        /// <summary>
        /// Checks run in a fixed order and the first match wins, so a sheet that is both hidden and
        /// a recon sheet gets the hidden-sheet permissions. Recon data sheets and interactive
        /// sheets share the data-sheet value.
        /// </summary>
        public static WorksheetProtectionPermissions GetRenveFenSheetPermissions(this Worksheet worksheet) {
            if (WorkbookUtils.IsAHiddenRenveFenSheet(worksheet)) {
                return RenveFenHiddenSheetPermissions;
            }
            if (WorkbookUtils.IsReconSheet(worksheet)) {
                return RenveFenLegacyReconSheetPermissions;
            }
            if (WorkbookUtils.IsReconDataSheet(worksheet)) {
                return RenveFenDataSheetPermissions;
            }
            if (WorkbookUtils.IsAnInteractiveRenveFenSheet(worksheet)) {
                return RenveFenDataSheetPermissions;
            }
            // Sheets that match no predicate get a literal value that is not read from any field
            // above, so reassigning the hidden-sheet field does not change this fallback.
            return (WorksheetProtectionPermissions)3;
        }
    }

    public static class WorksheetProtectionUtils {
        #region "PasswordData"
        /// <summary>
        /// Holds the per-sheet password entries read from one embedded custom XML part, keyed by
        /// sheet name.
        /// </summary>
        public class WorkbookPasswordPack {
            private const string EmbeddedDocumentName = "RenveFen_Pds";
            public List<PasswordEntryRecord> PasswordEntries = new List<PasswordEntryRecord>();

            public WorkbookPasswordPack(IWorkbook workbook) {
                // With no embedded part the list starts empty. FirstChild is the root element
                // written by SaveAndEmbedRenveFenPasswords, and its children are the entries.
                XmlDocument existing = GetEmbeddedRenveFenPasswordXMLDocument(workbook);
                if (existing != null) {
                    BuildFromXML(existing.FirstChild);
                }
            }

            public void ClearEmbeddedRenveFenPasswordDoc(IWorkbook workbook) {
                ICustomXmlPart definitionPart = GetEmbeddedRenveFenPasswordDocPart(workbook);
                if (definitionPart != null) {
                    workbook.CustomXmlParts.Remove(definitionPart);
                }
            }

            public ICustomXmlPart SaveAndEmbedRenveFenPasswords(IWorkbook workbook) {
                // The old part is removed first so the workbook holds only one part with this root
                // name. The lookup returns the first match, so a stale duplicate could shadow the
                // new data.
                ClearEmbeddedRenveFenPasswordDoc(workbook);

                ICustomXmlPart definitionPart = workbook.CustomXmlParts.Add();
                XmlElement topElement = definitionPart.CustomXmlPartDocument.CreateElement(EmbeddedDocumentName);

                foreach (var passwordArgEntry in PasswordEntries)
                {
                    XmlNode filterNode = definitionPart.CustomXmlPartDocument.CreateElement("Entry");
                    // Each entry is stored as pipe-joined text; for example, sheet Data with
                    // password pw set by user1 becomes Data|pw|user1| followed by the time text.
                    filterNode.InnerText = passwordArgEntry.GetXMLNodeString();
                    topElement.AppendChild(filterNode);
                }                
                definitionPart.CustomXmlPartDocument.AppendChild(topElement);

                return definitionPart;
            }

            public PasswordEntryRecord GetSheetEntry(string sheetName) {
                // Uses ordinal, case-sensitive comparison and returns null when no entry has this
                // name.
                return PasswordEntries.FirstOrDefault(s => s.SheetName == sheetName);
            }

            /// <summary>
            /// Adds an entry for a new sheet or overwrites every field of the existing one; only
            /// the in-memory list changes until the pack is saved.
            /// </summary>
            public void SetPassword(string sheetName, string password, string username) {

                PasswordEntryRecord existing = GetSheetEntry(sheetName);

                if (existing == null) {
                    existing = new PasswordEntryRecord();
                    existing.SheetName = sheetName;
                    PasswordEntries.Add(existing);
                }

                existing.Password = password;
                existing.SetByUser = username;
                // Stored as local time text in the current culture's format.
                existing.DateSet = DateTime.Now.ToString();
            }

            public PasswordActionResult ClearPassword(string sheetName, string password) {
                PasswordEntryRecord existing = GetSheetEntry(sheetName);

                if (existing == null) {
                    return new PasswordActionResult {Result = PasswordActionResults.Failed, FailReason = PasswordActionFailedReasons.EntryDoesNotExist };
                }

                // Removal needs an exact ordinal match; on a mismatch the entry stays in the list.
                if (password == existing.Password) {
                    PasswordEntries.Remove(existing);

                    return new PasswordActionResult {Result = PasswordActionResults.Passed};
                }

                return new PasswordActionResult {Result = PasswordActionResults.Failed, FailReason = PasswordActionFailedReasons.EntryWordDoesNotMatch};
            }
            public enum PasswordActionResults {
                Passed, 
                Failed
            }

            public enum PasswordActionFailedReasons
            {
                EntryDoesNotExist,
                EntryWordDoesNotMatch
            }

            /// <summary>
            /// FailReason is not set on success, so it keeps the enum's first value,
            /// EntryDoesNotExist; callers must check Result first.
            /// </summary>
            public class PasswordActionResult {

                public PasswordActionResults Result;
                public PasswordActionFailedReasons FailReason;

            }

            public XmlDocument GetEmbeddedRenveFenPasswordXMLDocument(IWorkbook workbook) {
                ICustomXmlPart definitionPart = GetEmbeddedRenveFenPasswordDocPart(workbook);

                return definitionPart == null ? null : definitionPart.CustomXmlPartDocument;
            }
            public ICustomXmlPart GetEmbeddedRenveFenPasswordDocPart(IWorkbook workbook) {

                foreach (ICustomXmlPart part in workbook.CustomXmlParts) {
                    // A part is recognised by the name of its first child node, which is the root
                    // element.
                    if (part != null && part.CustomXmlPartDocument.ChildNodes[0].Name == EmbeddedDocumentName) { return part; }
                }

                return null;
            }

            public void BuildFromXML(XmlNode xmlDocument) {
                // Every child node becomes a record, whatever its element name.
                foreach (XmlNode argNode in xmlDocument.ChildNodes) {
                    PasswordEntryRecord newDef = new PasswordEntryRecord();
                    newDef.CreateFromXMLnode(argNode);
                    PasswordEntries.Add(newDef);
                }

            }
        }
        public class PasswordEntryRecord {
            public string SheetName;
            public string Password;
            public string SetByUser;
            public string DateSet;

            public void CreateFromXMLnode(XmlNode node) {
                // Fields are read by position, so the text needs at least four pipe-separated
                // parts, in the order GetXMLNodeString writes them.
                var words = node.InnerText.Split('|');
                SheetName = words[0];
                Password = words[1];
                SetByUser = words[2];
                DateSet = words[3];
            }

            public string GetXMLNodeString() {
                return SheetName + "|" + Password + "|" + SetByUser + "|" + DateSet;
            }
        }
        #endregion

        private static LoggerAdapter _x_LoggerAdapter = LogManagerAdapter.GetLogger(typeof(WorksheetProtectionUtils));

        public static WorkbookPasswordPack RenveFenCustomPasswords(this IWorkbook workbook) {
            return new WorkbookPasswordPack(workbook);
        }

        public static void SetRenveFenCustomPassword(this Worksheet worksheet, string password, string username) {
            // Loads, edits and saves in one call, so the new password is embedded at once.
            WorkbookPasswordPack thisPack = new WorkbookPasswordPack(worksheet.Workbook);
            thisPack.SetPassword(worksheet.Name, password, username);
            thisPack.SaveAndEmbedRenveFenPasswords(worksheet.Workbook);
        }

        /// <summary>
        /// Returns null when the sheet has no entry.
        /// </summary>
        public static string GetRenveFenCustomPassword(this Worksheet worksheet) {
            WorkbookPasswordPack thisPack = new WorkbookPasswordPack(worksheet.Workbook);
            var entry = thisPack.GetSheetEntry(worksheet.Name);

            return entry == null ? null : entry.Password; 
        }

        public static PasswordEntryRecord GetRenveFenCustomPasswordData(this Worksheet worksheet) {
            WorkbookPasswordPack thisPack = new WorkbookPasswordPack(worksheet.Workbook);
            return thisPack.GetSheetEntry(worksheet.Name);
        }

        public static WorkbookPasswordPack.PasswordActionResult ClearPassword(this Worksheet worksheet, string existingPassword) {
            // A null worksheet is reported as a missing entry rather than raising an exception.
            if (worksheet == null) {
                return new WorkbookPasswordPack.PasswordActionResult {Result = WorkbookPasswordPack.PasswordActionResults.Failed, FailReason = WorkbookPasswordPack.PasswordActionFailedReasons.EntryDoesNotExist};
            }

            WorkbookPasswordPack thisPack = new WorkbookPasswordPack(worksheet.Workbook);
            var clearResult = thisPack.ClearPassword(worksheet.Name, existingPassword);
            // Saving only on success leaves the embedded part untouched when the password does not
            // match or no entry exists.
            if (clearResult.Result == WorkbookPasswordPack.PasswordActionResults.Passed) {
                thisPack.SaveAndEmbedRenveFenPasswords(worksheet.Workbook);
            }

            return clearResult;
        }
    }
}
