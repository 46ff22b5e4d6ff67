using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Security.Policy;
using System.Text;
using System.Threading.Tasks;
using System.Web.Hosting;
using System.Windows.Forms;
using System.Xml.XPath;
using RenveFen.Data;
using RenveFen.Framework;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Security;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;
using RenveFen.Utilities.Communications;
using RenveFen.Utilities.Extensions;
using RenveFen.Utilities.WaitOperations;
using EmailServerInfo = RenveFen.Utilities.Communications.EmailServerInfo;

namespace RenveFen.Logic.Calculations.Global
{
    public static partial class GlobalLogic
    {
#if OTHER_VERSION // the _logger built is GlobalLogic.LastTaxYearAndOpenTRApprovedCalc.cs's (same initialiser)
        static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(GlobalLogic));
#endif


        #region AR External
        public static async Task<string> GetSystemDefault(IRenveFenDbContext db, string code)
        {
            // The reference code is expected to exist, because its Value is read without a null
            // check.
            var rc = await FetchHelper.SelectReferenceCodeByTypeAndCode(db, ReferenceCodeType.SystemDefaults, code);
            return rc.Value;
        }
        public static async Task<EmailServerInfo> GetEmailServerInformation(IRenveFenDbContext db)
        {
            var rc = await FetchHelper.SelectReferenceCodeByTypeAndCode(db, "System Defaults", "E-mail Server");
            var emailServerInfo = new EmailServerInfo();
            // A missing reference code, an empty value or an empty decryption result all mean the
            // mail server is not used.
            if (string.IsNullOrEmpty(rc?.Value))
            {
                emailServerInfo.UseServer = false;
                return emailServerInfo;
            }

            var encryptedValue = Encryption.Decrypt(rc.Value);
            if (string.IsNullOrEmpty(encryptedValue))
            {
                emailServerInfo.UseServer = false;
                return emailServerInfo;
            }

            // The decrypted value holds tab-separated fields in a fixed order: address, port, SSL
            // flag, SSL type, auth flag, domain, user, password, from address. Missing trailing
            // fields fall back to the defaults given. A present but malformed port or flag makes
            // int.Parse or bool.Parse throw.
            var values = encryptedValue.Split('\t');
            emailServerInfo.UseServer = true;
            emailServerInfo.Address = values.GetItemAtIndexOrDefaultValue(0, "");
            emailServerInfo.Port = int.Parse(values.GetItemAtIndexOrDefaultValue(1, "0"));
            emailServerInfo.UseSSL = bool.Parse(values.GetItemAtIndexOrDefaultValue(2, "false"));
            emailServerInfo.SslType = values.GetItemAtIndexOrDefaultValue(3, "");
            emailServerInfo.UseAuthentication = bool.Parse(values.GetItemAtIndexOrDefaultValue(4, "false"));
            emailServerInfo.Domain = values.GetItemAtIndexOrDefaultValue(5, "");
            emailServerInfo.UserName = values.GetItemAtIndexOrDefaultValue(6, "");
            emailServerInfo.Password = values.GetItemAtIndexOrDefaultValue(7, "");
            emailServerInfo.FromEmailAddress = values.GetItemAtIndexOrDefaultValue(8, "noreply@mailhost.example");
            return emailServerInfo;
        }

        public static async Task<int> GetExchangeRateDecimalPlaces(IRenveFenDbContext db)
        {
            var rc = await FetchHelper.SelectReferenceCodeByTypeAndCode(db, "System Defaults", "Decimal Places for Exchange Rates");
            // This throws if the code is absent or its value is not an integer.
            var decimalPlaces = int.Parse(rc.Value);
            return decimalPlaces;
        }
#if NOT_YET_COMPILING // PerformTaxCalculationsAsync: WaitOperation, TaxResult, GridResultXmlResult, CalculationRoles and FetchHelper.GetUserTaxThresholdRate exist nowhere
        public static async Task<Tuple<List<GridResult>, XmlList>> PerformTaxCalculationsAsync
                                                                        (CalculationSelection calculations,
                                                                        IReadOnlyDictionary<CalculationSelection, string> options,
                                                                        IRenveFenDbContext db,
                                                                        int groupId,
                                                                        DateTime startDate,
                                                                        DateTime endDate,
                                                                        int currentUserId,
                                                                        string[] roles)
        {
            using (WaitOperationUpdateChannel updateChannel = WaitOperation.CreatePerformanceSummaryWaitOperationUpdateChannel("Calculating tax numbers..."))
            {
                updateChannel.ProgressTitleCaption = "Updating tax numbers...";

                MeasuredWaitOperationTask calcTask;
                int x = 0;
                var resultAssessments = new List<GridResult>();
                var xmlList = new XmlList();

                // The maximum matches the six status steps below.
                updateChannel.MaximumValue = 6f;

                updateChannel.UpdateStatus(caption: "Cleaning up results (Step 1 of 6)");
                calcTask = WaitOperation.StartNew(() => TaxResult.RemoveUnusedTaxResultsAsync(db), "Deleting unused tax numbers from the database");
                await calcTask.WaitForCompletionAsync();

                updateChannel.UpdateStatus(caption: "Processing income protection parts (Step 2 of 6)");
                calcTask = WaitOperation.StartNew(() => TaxCredit.ProcessTaxCreditsEarnedForDisability(db, groupId, startDate, endDate), "Automatically creating any required income protection tax part entries for people who have a qualifying disability condition");
                await calcTask.WaitForCompletionAsync();

                updateChannel.UpdateStatus(caption: "Performing calculations (Step 3 of 6)");
                x = 0;
                foreach (var calc in TaxResult.GroupedCalcTypes)
                {
                    // calculations is a flag set. A group type runs only when its bit is set.
                    if ((calculations & calc.CalculationSelection) != 0)
                    {
                        // The task is created before it is wrapped, so the same task can be
                        // awaited again afterwards to get its GridResult.
                        var entityTask = TaxResult.CalculateTaxNumbersForEntityAsync(db, calc.Type, groupId, startDate, endDate, currentUserId);
                        calcTask = WaitOperation.StartNew(() => entityTask, $"Calculating {calc.Type}s");
                        await calcTask.WaitForCompletionAsync();
                        var result = await entityTask;
                        resultAssessments.Add(result);
                        var xml = new GridResultXmlResult(result);
                        xmlList.AddList(xml);
                        // The loop is left once the wait operation reports it did not complete or a
                        // cancel was requested. Any remaining group types are then neither
                        // calculated nor counted in x.
                        if ((calcTask.State != WaitOperationState.Completed) || (calcTask.CancelRequest != CancelRequestType.None))
                            break;
                    }
                    // x advances for skipped types too, so the progress value tracks the position
                    // in GroupedCalcTypes.
                    x++;
                    updateChannel.UpdateValue(x);
                }

                updateChannel.UpdateStatus(caption: "Processing tax numbers (Step 4 of 6)");
                var userThresholds = await FetchHelper.GetUserTaxThresholdRate(db, currentUserId);
                // With no roles, role thresholds are passed as null and only the user thresholds
                // are applied.
                var roleThresholds = (roles == null) ? null : await FetchHelper.GetRolesTaxThresholdRate(db, roles);
                var calcRoles = new CalculationRoles(userThresholds, roleThresholds);
                calcTask = WaitOperation.StartNew(() => TaxResult.RecalculateTaxNumbersForInterestAsync(db, groupId, startDate, endDate, calcRoles), "Automatically recalculating the interest amount on any tax numbers with unpaid discounts or final thresholds");
                await calcTask.WaitForCompletionAsync();

                updateChannel.UpdateStatus(caption: "Processing tax numbers (Step 5 of 6)");
                calcTask = WaitOperation.StartNew(() => TaxResult.RecalculateTaxNumbersForTransactionsAsync(db, currentUserId), "Recalculating any transactions with amounts for which the tax numbers are configured to be recalculated");
                await calcTask.WaitForCompletionAsync();

                updateChannel.UpdateStatus(caption: "Processing salary adjustments (Step 6 of 6)");
                calcTask = WaitOperation.StartNew(() => TaxTransaction.PerformSalaryAdjustments(db), "Processing any pending salary adjustments");
                await calcTask.WaitForCompletionAsync();

                // The channel is marked Completed before the using block disposes it.
                updateChannel.OperationState = WaitOperationState.Completed;
                return new Tuple<List<GridResult>, XmlList>(resultAssessments, xmlList);
            }
        }
#endif
        #endregion


#if NOT_YET_COMPILING // purge/extract members: OldTableData, ApplicationConstants.PurgeDataTypes and FetchHelper.GetAppSettings/GetOldTableData/DeleteOldTableData exist nowhere
        #region Purge
        public static List<OldTableData> GetOldTableDataRows(IRenveFenDbContext db, ApplicationConstants.PurgeDataTypes purgeDataTypes)
        {
            var oldTableDataRows = new List<OldTableData>();

            // Task.Run(...).Result blocks on a thread-pool thread, so the awaited fetch does not
            // resume on the caller's synchronization context. When no settings exist, both purge
            // limits become 0.
            var settings = Task.Run(() => FetchHelper.GetAppSettings(db)).Result;
            var loggingSettings = settings != null ? settings.IntegrationLoggingPurgeHoursAfterWhichToDelete : 0;
            var taxTransactionSettings = settings != null ? settings.TaxTransactionPurgeDaysAfterWhichToDelete : 0;

            var tableDatas = FetchHelper.GetOldTableData(db, "Administrator", "<password>");
            var tables = tableDatas.Select(g => g.TableName).Distinct().ToList();
            
            //remove any rows that are not configured to be purged from the original set
            tableDatas.RemoveAll(r => r.PurgeAfterUnits == 0);

            // This branch runs when neither TaxTransactions nor All is set.
            if ((purgeDataTypes & ApplicationConstants.PurgeDataTypes.TaxTransactions) != ApplicationConstants.PurgeDataTypes.TaxTransactions && 
                (purgeDataTypes & ApplicationConstants.PurgeDataTypes.All) != ApplicationConstants.PurgeDataTypes.All)
            {
                var hourDataRows = tableDatas.Where(td => td.PurgeAfterUnits == TimeDateUnit.Hours.Value).ToList();
                foreach (var row in hourDataRows)
                    row.PurgeAfter = loggingSettings;

                // The chosen Days rows are relabelled as Hours so that BuildListDictionary with
                // includeBackup false keeps them.
                oldTableDataRows = tableDatas.Where(td => td.PurgeAfterUnits == TimeDateUnit.Days.Value && tables.Contains(td.TableName)).ToList();
                
                foreach (var r in oldTableDataRows)
                    r.PurgeAfterUnits = TimeDateUnit.Hours.Value;
            }

            // This branch runs when TaxTransactions or All is set, so a call with All goes through
            // it and skips the branch above.
            if ((purgeDataTypes & ApplicationConstants.PurgeDataTypes.TaxTransactions) == ApplicationConstants.PurgeDataTypes.TaxTransactions ||
                (purgeDataTypes & ApplicationConstants.PurgeDataTypes.All) == ApplicationConstants.PurgeDataTypes.All)
            {
                var dayDataRows = tableDatas.Where(td => td.PurgeAfterUnits == TimeDateUnit.Days.Value).ToList();
                foreach (var row in dayDataRows)
                    row.PurgeAfter = taxTransactionSettings;

                // With IntegrationLogging or All also set, both unit kinds are returned. Otherwise
                // only rows currently marked Hours are returned.
                if ((purgeDataTypes & ApplicationConstants.PurgeDataTypes.IntegrationLogging) != ApplicationConstants.PurgeDataTypes.IntegrationLogging &&
                    (purgeDataTypes & ApplicationConstants.PurgeDataTypes.All) != ApplicationConstants.PurgeDataTypes.All)
                    oldTableDataRows = tableDatas.Where(td => td.PurgeAfterUnits == TimeDateUnit.Hours.Value && tables.Contains(td.TableName)).ToList();
                else
                    oldTableDataRows = tableDatas.Where(td => td.PurgeAfterUnits == TimeDateUnit.Hours.Value || td.PurgeAfterUnits == TimeDateUnit.Days.Value).ToList();
            }

            return oldTableDataRows;
        }

        public static ListDictionary BuildListDictionary(List<OldTableData> oldTableDataRows, bool includeBackup)
        {
            var rows = new ListDictionary();

            foreach (var row in oldTableDataRows)
            {
                // With includeBackup false, only rows currently marked Hours are kept. The
                // dictionary is keyed by table name, so a later row for the same table replaces
                // the earlier key name.
                if (includeBackup || (row.PurgeAfterUnits == TimeDateUnit.Hours.Value))
                    rows[row.TableName] = row.PrimaryKeyName;
            }

            return rows;
        }

        public static int PurgeOldTableData(IRenveFenDbContext db, string archiveDataFilePath)
        {
            var oldTableDataRows = GetOldTableDataRows(db, ApplicationConstants.PurgeDataTypes.All);

            var rows = BuildListDictionary(oldTableDataRows, true);

            // The Result call blocks until every selected row has been backed up and deleted. The
            // return value is the delete count.
            var count = Task.Run(() => FetchHelper.DeleteOldTableData(db, rows, (t, k, a) => BackupTableRow(t, k, a), archiveDataFilePath));

            return count.Result;
        }

        public static void PurgeOldSystemLoggingTableData(IRenveFenDbContext db)
        {
            var oldTableDataRows = GetOldTableDataRows(db, ApplicationConstants.PurgeDataTypes.IntegrationLogging);
            var rows = BuildListDictionary(oldTableDataRows, false);

            //purge testdata
            foreach(string key in rows.Keys)
            {
                // The key column is matched against both a number and a text literal. The
                // description is passed as parameter p2 instead of being inlined.
                var where = $"({rows[key]}=1234 OR {rows[key]}='XXYYZZ') AND Description=@p2";
                var parameters = new Dictionary<string, string> { ["p2"] = "YYYYMMDD" };

                // These deletes are started but never awaited, so the method returns before they
                // finish and their counts are discarded.
                Task.Run(() => PurgeDataFromDatabase(key, where, parameters));
            }

            //purge logging tables
            Task.Run(() => PurgeDataFromDatabase(oldTableDataRows));
        }

        public static void PurgeOldTaxTransactionData(IRenveFenDbContext db)
        {
            var oldTableDataRows = GetOldTableDataRows(db, ApplicationConstants.PurgeDataTypes.TaxTransactions);
            var rows = BuildListDictionary(oldTableDataRows, false);

            //purge tax transaction logging
            foreach (string key in rows.Keys)
            {
                // The same filter and parameters are used for every table key.
                var where = $"TaxMatch=@p1 OR (TaxMatch=@p2 AND Description=@p3)";
                var parameters = new Dictionary<string, string> 
                { 
                    ["p1"] = "Full", 
                    ["p2"] = "Partial", 
                    ["p3"] = "YYYYMMDD" 
                };

                // This delete is started without being awaited, so the method can return before it
                // completes.
                Task.Run(() => PurgeDataFromDatabase(key, where, parameters));
            }
        }
        #endregion


        #region ExtractData
        public static void ExtractData(ApplicationConstants.PurgeDataTypes extractDataTypes, string archiveDataFilePath)
        {
            // Extraction uses its own context, which is disposed after the archive task has been
            // waited on.
            using (var db = RenveFenContext.Create())
            {
                var oldTableDataRows = GetOldTableDataRows(db, extractDataTypes);

                var rows = BuildListDictionary(oldTableDataRows, true);

                // Wait blocks until the archive is written. Each row goes through BackupTableRow.
                Task.Run(() => FetchHelper.ArchiveSelectedTableData(db, rows, (t, k, a) => BackupTableRow(t, k, a), archiveDataFilePath)).Wait();
            }
        }
        #endregion
#endif


        #region Text Encoding
        /// <summary>
        /// Copies the UTF-16 code units, two bytes per char. For example, "AB" gives 4 bytes.
        /// </summary>
        public static byte[] GetCharacterBytes(string s)
        {
            byte[] bytes = new byte[s.Length * sizeof(char)];
            Buffer.BlockCopy(s.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }

        /// <summary>
        /// Only the first s.Length bytes of the UTF-16 data are copied. For example, "AB" gives 2
        /// bytes: the low and high byte of 'A'.
        /// </summary>
        public static byte[] GetRawBytes(string s)
        {
            byte[] bytes = new byte[s.Length * sizeof(byte)];
            Buffer.BlockCopy(s.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }

        /// <summary>
        /// The input length must be even. Otherwise BlockCopy writes past the end of the char array
        /// and throws.
        /// </summary>
        static string GetString(byte[] bytes)
        {
            char[] chars = new char[bytes.Length / sizeof(char)];
            Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
            return new string(chars);
        }
        #endregion


#if NOT_YET_COMPILING // purge helper: RenveFenContext and FetchHelper.BackupTableData/DeleteOldTableDataFiltered exist nowhere
        /// <summary>
        /// Each backup opens its own context, so it does not share the one the caller is deleting
        /// through. Returns false when the backup reports failure.
        /// </summary>
        private static bool BackupTableRow(string tableName, string keyValue, string archiveDataFilePath)
        {
            using (var db = RenveFenContext.Create())
            {
                var backupTableDataProc = Task.Run(() => FetchHelper.BackupTableData(db, tableName, keyValue, archiveDataFilePath));
                backupTableDataProc.Wait();

                if (!backupTableDataProc.Result)
                    return false;
            }
            
            return true;
        }
#endif

#if NOT_YET_COMPILING // purge helper: RenveFenContext and FetchHelper.BackupTableData/DeleteOldTableDataFiltered exist nowhere
        private static async Task<int> PurgeDataFromDatabase(string tableName, string where, IDictionary<string, string> parameters)
        {
            // A fresh context is used per call, because these run as separate unawaited tasks.
            using (var db = RenveFenContext.Create())
            {
                var count = await FetchHelper.DeleteOldTableDataFiltered(db, tableName, where, parameters);
                return count;
            }
        }
#endif

#if NOT_YET_COMPILING // OldTableData exists nowhere (see the purge members above)
        /// <summary>
        /// Rebuilds the table-to-key map from every row regardless of unit. Duplicate tables keep
        /// the last key name.
        /// </summary>
        private static async Task<int> PurgeDataFromDatabase(List<OldTableData> oldTableDataRows)
        {
            var rows = new ListDictionary();
            foreach (var row in oldTableDataRows)
                rows[row.TableName] = row.PrimaryKeyName;

            using (var db = RenveFenContext.Create())
            {
                var count = await FetchHelper.DeleteOldTableData(db, rows);
                return count;
            }
        }
#endif
    }

}
