using DevExpress.Data;
using DevExpress.Spreadsheet;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using RenveFen.Data;
using RenveFen.Data.Grid;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities;
using RenveFen.Utilities.Communications;
using RenveFen.Utilities.Extensions;
using RenveFen.Tracer.Serilog.Adapters;
using User = RenveFen.Framework.Model.Entities.User;
using EmailServerInfo = RenveFen.Utilities.Communications.EmailServerInfo;

namespace RenveFen.Logic.Calculations.Global
{
    public static partial class GlobalLogic
    {
        #region Decimal Places

#if OTHER_VERSION // built from the GlobalLogic pieces (GlobalLogic.ExchangeRateFormats/GlobalLogic.NewCalcWizard/GlobalLogic.RoyaltyAndPercentageFormats/GlobalLogic.FetchExchangeRate/GlobalLogic.GetCompanyTaxPeriodAndLastCalculationState/GlobalLogic.OverviewXml/GlobalLogic.PrintDataAndProxyGetters/GlobalLogic.ValidTaxPeriodAndVersionInfo)
        /// <summary>
        /// Each of these getters truncates the stored double toward zero. A negative stored value
        /// passes through unchanged, and the format builders below that do not clamp will throw
        /// when new string is called with a negative count.
        /// </summary>
        public static async Task<int> GetDecimalPlaces(IRenveFenDbContext db)
        {
            var setting = await db.GetSystemSettingValue<double>("MDPP_DataEntryPrecisionSYID");
            return (int)setting;
        }
#endif

#if OTHER_VERSION // built from the GlobalLogic pieces (GlobalLogic.ExchangeRateFormats/GlobalLogic.NewCalcWizard/GlobalLogic.RoyaltyAndPercentageFormats/GlobalLogic.FetchExchangeRate/GlobalLogic.GetCompanyTaxPeriodAndLastCalculationState/GlobalLogic.OverviewXml/GlobalLogic.PrintDataAndProxyGetters/GlobalLogic.ValidTaxPeriodAndVersionInfo)
        public static async Task<int> GetPercentageDecimalPlaces(IRenveFenDbContext db)
        {
            var setting = await db.GetSystemSettingValue<double>("PctDecPlaces_SYID");
            return (int)setting;
        }
#endif

#if OTHER_VERSION // built from the GlobalLogic pieces (GlobalLogic.ExchangeRateFormats/GlobalLogic.NewCalcWizard/GlobalLogic.RoyaltyAndPercentageFormats/GlobalLogic.FetchExchangeRate/GlobalLogic.GetCompanyTaxPeriodAndLastCalculationState/GlobalLogic.OverviewXml/GlobalLogic.PrintDataAndProxyGetters/GlobalLogic.ValidTaxPeriodAndVersionInfo)
        /// <summary>
        /// The setting is read as a double and truncated toward zero, so 3.9 becomes 3. The
        /// nullable return type never carries null here.
        /// </summary>
        public static async Task<int?> GetPercentageDecimalPlaceLimitForRoyalties(IRenveFenDbContext db)
        {
            var setting = await db.GetSystemSettingValue<double>("MDPP_DataEntryPctPrecisionSYID");
            return (int)setting;
        }
#endif

#if OTHER_VERSION // built from the GlobalLogic pieces (GlobalLogic.ExchangeRateFormats/GlobalLogic.NewCalcWizard/GlobalLogic.RoyaltyAndPercentageFormats/GlobalLogic.FetchExchangeRate/GlobalLogic.GetCompanyTaxPeriodAndLastCalculationState/GlobalLogic.OverviewXml/GlobalLogic.PrintDataAndProxyGetters/GlobalLogic.ValidTaxPeriodAndVersionInfo)
        public static async Task<int> GetPercentageDecimalPlacesForRoyalities(IRenveFenDbContext db)
        {
            var setting = await db.GetSystemSettingValue<double>("PctDecPlaces_ROYA_SYID");
            return (int)setting;
        }
#endif

#if OTHER_VERSION // built from the GlobalLogic pieces (GlobalLogic.ExchangeRateFormats/GlobalLogic.NewCalcWizard/GlobalLogic.RoyaltyAndPercentageFormats/GlobalLogic.FetchExchangeRate/GlobalLogic.GetCompanyTaxPeriodAndLastCalculationState/GlobalLogic.OverviewXml/GlobalLogic.PrintDataAndProxyGetters/GlobalLogic.ValidTaxPeriodAndVersionInfo)
        public static async Task<int> GetTaxReturnPercentageDecimalPlaces(IRenveFenDbContext db)
        {
            var setting = await db.GetSystemSettingValue<double>("TaxRetPctDecPlaces_SYID");
            return (int)setting;
        }
#endif

#if OTHER_VERSION // built from GlobalLogic.SystemSettingsAndDataPurge.cs
        public static async Task<int> GetExchangeRateDecimalPlaces(IRenveFenDbContext db)
        {
            var setting = await db.GetSystemSettingValue<double>("EXRatePctDecPlaces_SYID");
            return (int)setting;
        }
#endif

        #endregion


        #region Grid Formats

#if NOT_YET_COMPILING // CannotExport/CheckExportAllowed: the approval getters CBCRLogic.GetCBCRApproval, DLLogic.GetDLApproval, GLLogic.GetGLApproval, OBRLogic.GetOBRApproval, EVLogic.GetEVApproval exist nowhere
        private static readonly Dictionary<CalculationSelection, Func<IRenveFenDbContext, int, Task<CalculationApproval>>> CannotExport =
           new Dictionary<CalculationSelection, Func<IRenveFenDbContext, int, Task<CalculationApproval>>>
           {
                { CalculationSelection.CBCR, CBCRLogic.GetCBCRApproval },
                { CalculationSelection.DTR, DLLogic.GetDLApproval},
                { CalculationSelection.GL, GLLogic.GetGLApproval},
                { CalculationSelection.OBR, OBRLogic.GetOBRApproval},
                { CalculationSelection.EV, EVLogic.GetEVApproval}
           };
#endif

        private static readonly CalculationStateHistory EmptyCalculationStateHistory = new CalculationStateHistory();
        private static readonly User EmptyUser = new User();
        private static RenveFenStyleList _globalStyleList;

        public static string CreateDateFormat()
        {
            string dateFormat = "dd MMM yyyy"; //default to DD MMM YYYY
            return dateFormat;
        }

        public static string CreateIntFormat()
        {
            string intFormat = "0"; //default to 0
            return intFormat;
        }

        public static string CreateGeneralNumberFormat(int decimalPlaces)
        {
            // Ensure that the decimal places is not a negative number
            decimalPlaces = decimalPlaces >= 0 ? decimalPlaces : 0;

            // Builds a two-section custom format: positives, then negatives in parentheses with no
            // minus sign. For 2 places this gives "#,0.00 ;(#,0.00)". The trailing space in the
            // positive section keeps positive values aligned with the closing parenthesis of
            // negatives. With 0 places the result ends in a bare "." in each section.
            return new StringBuilder()
                .Append("#,0.")
                .Append(new string('0', decimalPlaces))
                .Append(" ;")
                .Append("(#,0.")
                .Append(new string('0', decimalPlaces))
                .Append(")")
                .ToString();
        }

        public static string CreateExponentNumberFormat(int decimalPlaces)
        {
            // Ensure that the decimal places is not a negative number
            decimalPlaces = decimalPlaces >= 0 ? decimalPlaces : 0;

            // Same two-section shape as the general format but in scientific notation. For 3
            // places this gives "#,0.000e00;(#,0.000e00)". No trailing space is added here, so
            // positive and negative values do not line up the way the general format does.
            return new StringBuilder()
                .Append("#,0.")
                .Append(new string('0', decimalPlaces))
                .Append("e00")
                .Append(";")
                .Append("(#,0.")
                .Append(new string('0', decimalPlaces))
                .Append("e00")
                .Append(")")
                .ToString();
        }

#if OTHER_VERSION // built from the GlobalLogic pieces (GlobalLogic.ExchangeRateFormats/GlobalLogic.NewCalcWizard/GlobalLogic.RoyaltyAndPercentageFormats/GlobalLogic.FetchExchangeRate/GlobalLogic.GetCompanyTaxPeriodAndLastCalculationState/GlobalLogic.OverviewXml/GlobalLogic.PrintDataAndProxyGetters/GlobalLogic.ValidTaxPeriodAndVersionInfo)
        public static async Task<string> CreateNumberFormat(IRenveFenDbContext db)
        {
            int decimalPlaces = await GetDecimalPlaces(db);

            return CreateGeneralNumberFormat(decimalPlaces);
        }
#endif

#if OTHER_VERSION // built from the GlobalLogic pieces (GlobalLogic.ExchangeRateFormats/GlobalLogic.NewCalcWizard/GlobalLogic.RoyaltyAndPercentageFormats/GlobalLogic.FetchExchangeRate/GlobalLogic.GetCompanyTaxPeriodAndLastCalculationState/GlobalLogic.OverviewXml/GlobalLogic.PrintDataAndProxyGetters/GlobalLogic.ValidTaxPeriodAndVersionInfo)
        public static async Task<string> CreateNumberFormatForRoyalties(IRenveFenDbContext db)
        {
            int? decimalPlaceLimit = await GetPercentageDecimalPlaceLimitForRoyalties(db);

            //If there is no limit, set to default
            int decimalPlaces = decimalPlaceLimit != null ? (int)decimalPlaceLimit : 5;


            return CreateGeneralNumberFormat(decimalPlaces);
        }
#endif


#if OTHER_VERSION // built from the GlobalLogic pieces (GlobalLogic.ExchangeRateFormats/GlobalLogic.NewCalcWizard/GlobalLogic.RoyaltyAndPercentageFormats/GlobalLogic.FetchExchangeRate/GlobalLogic.GetCompanyTaxPeriodAndLastCalculationState/GlobalLogic.OverviewXml/GlobalLogic.PrintDataAndProxyGetters/GlobalLogic.ValidTaxPeriodAndVersionInfo)
        public static async Task<string> CreatePercentageFormat(IRenveFenDbContext db)
        {
            int percentageDecimalPlaces = await GetPercentageDecimalPlaces(db);

            // Percentages show four more places than the setting, capped at 9 below. For example,
            // a setting of 2 gives 6 places, and a setting of 7 gives 11, which is capped to 9.
            int decimalPlaceLimit = percentageDecimalPlaces + 4;

            // Ensure that the new decimal places is not more than 9
            decimalPlaceLimit = decimalPlaceLimit > 9 ? 9 : decimalPlaceLimit;

            return CreateExponentNumberFormat(decimalPlaceLimit);

        }
#endif

#if OTHER_VERSION // built from the GlobalLogic pieces (GlobalLogic.ExchangeRateFormats/GlobalLogic.NewCalcWizard/GlobalLogic.RoyaltyAndPercentageFormats/GlobalLogic.FetchExchangeRate/GlobalLogic.GetCompanyTaxPeriodAndLastCalculationState/GlobalLogic.OverviewXml/GlobalLogic.PrintDataAndProxyGetters/GlobalLogic.ValidTaxPeriodAndVersionInfo)
        public static async Task<string> CreateFormattedPercentageFormat(IRenveFenDbContext db)
        {
            int decimalPlaces = await GetPercentageDecimalPlaces(db);
            // The "%" in a .NET-style custom format multiplies the value by 100. For example,
            // 0.1234 with 2 places shows as "12.34%".
            return new StringBuilder()
                .Append("0.")
                .Append(new string('0', decimalPlaces))
                .Append("%")
                .ToString();
        }
#endif


#if OTHER_VERSION // built from the GlobalLogic pieces (GlobalLogic.ExchangeRateFormats/GlobalLogic.NewCalcWizard/GlobalLogic.RoyaltyAndPercentageFormats/GlobalLogic.FetchExchangeRate/GlobalLogic.GetCompanyTaxPeriodAndLastCalculationState/GlobalLogic.OverviewXml/GlobalLogic.PrintDataAndProxyGetters/GlobalLogic.ValidTaxPeriodAndVersionInfo)
        public static async Task<string> CreatePercentageFormatForRoyalties(IRenveFenDbContext db)
        {
            int maxRoyaltyDecPlaces = await GetPercentageDecimalPlacesForRoyalities(db);

            return new StringBuilder()
                .Append("0.")
                .Append(new string('0', maxRoyaltyDecPlaces))
                .Append("%")
                .ToString();
        }
#endif


        public static async Task<string> CreateTaxReturnPercentageFormat(IRenveFenDbContext db)
        {
            int taxReturnDecimalPlaces = await GetTaxReturnPercentageDecimalPlaces(db);

            return new StringBuilder()
                .Append("0.")
                .Append(new string('0', taxReturnDecimalPlaces))
                .Append("%")
                .ToString();
        }

#if OTHER_VERSION // built from the GlobalLogic pieces (GlobalLogic.ExchangeRateFormats/GlobalLogic.NewCalcWizard/GlobalLogic.RoyaltyAndPercentageFormats/GlobalLogic.FetchExchangeRate/GlobalLogic.GetCompanyTaxPeriodAndLastCalculationState/GlobalLogic.OverviewXml/GlobalLogic.PrintDataAndProxyGetters/GlobalLogic.ValidTaxPeriodAndVersionInfo)
        /// <summary>
        /// This reads the tax-return place count, not the royalty one, so it yields the same string
        /// as CreateTaxReturnPercentageFormat.
        /// </summary>
        public static async Task<string> CreateRoyaltyPercentageFormat(IRenveFenDbContext db)
        {
            int taxReturnDecimalPlaces = await GetTaxReturnPercentageDecimalPlaces(db);

            return new StringBuilder()
                .Append("0.")
                .Append(new string('0', taxReturnDecimalPlaces))
                .Append("%")
                .ToString();
        }
#endif

#if OTHER_VERSION // built from the GlobalLogic pieces (GlobalLogic.ExchangeRateFormats/GlobalLogic.NewCalcWizard/GlobalLogic.RoyaltyAndPercentageFormats/GlobalLogic.FetchExchangeRate/GlobalLogic.GetCompanyTaxPeriodAndLastCalculationState/GlobalLogic.OverviewXml/GlobalLogic.PrintDataAndProxyGetters/GlobalLogic.ValidTaxPeriodAndVersionInfo)
        public static async Task<string> CreateExchangeRateFormat(IRenveFenDbContext db)
        {
            int exchangeRatePercentageDecimalPlaces = await GetExchangeRateDecimalPlaces(db);

            // Negative values keep a leading minus sign in the second section. For 4 places this
            // gives "0.0000;-0.0000".
            return new StringBuilder()
                .Append("0.")
                .Append(new string('0', exchangeRatePercentageDecimalPlaces))
                .Append(";-0.")
                .Append(new string('0', exchangeRatePercentageDecimalPlaces))
                .ToString();

        }
#endif

#if OTHER_VERSION // built from the GlobalLogic pieces (GlobalLogic.ExchangeRateFormats/GlobalLogic.NewCalcWizard/GlobalLogic.RoyaltyAndPercentageFormats/GlobalLogic.FetchExchangeRate/GlobalLogic.GetCompanyTaxPeriodAndLastCalculationState/GlobalLogic.OverviewXml/GlobalLogic.PrintDataAndProxyGetters/GlobalLogic.ValidTaxPeriodAndVersionInfo)
        /// <summary>
        /// Uses the royalty percentage place count for exchange rates shown with royalties.
        /// </summary>
        public static async Task<string> CreateExchangeRateFormatForRoyalities(IRenveFenDbContext db)
        {
            int exchangeRatePercentageDecimalPlaces = await GetPercentageDecimalPlacesForRoyalities(db);

            return new StringBuilder()
                .Append("0.")
                .Append(new string('0', exchangeRatePercentageDecimalPlaces))
                .Append(";-0.")
                .Append(new string('0', exchangeRatePercentageDecimalPlaces))
                .ToString();

        }
#endif

        #endregion

        private static EmailServerInfo _emailServerInfo;
#if OTHER_VERSION // the _logger built is GlobalLogic.LastTaxYearAndOpenTRApprovedCalc.cs's
        private static LoggerAdapter _logger;
#endif

#if OTHER_VERSION // built from GlobalLogic.SystemSettingsAndDataPurge.cs
        public static async Task<EmailServerInfo> GetEmailServerInformation(IRenveFenDbContext db)
        {
            var result = new EmailServerInfo();
            result.Server = await db.GetSystemSettingValue<string>("EMail_Server_SYID");
            // SingleOrDefaultAsync throws if more than one port lookup is flagged as the default.
            // If none is flagged, the port is left at its default value.
            var smtpPortLookup = await db.SystemSettingLookups.SingleOrDefaultAsync(x => x.SystemSetting.SystemSettingCode == "EMail_SmtpPort_SYID" && x.IsDefault);
            if (smtpPortLookup != null)
            {
                result.Port = smtpPortLookup.LookupCode;
            }
            result.Address = await db.GetSystemSettingValue<string>("EMail_PrivateAddress_SYID");
            result.Username = await db.GetSystemSettingValue<string>("EMail_UserName_SYID");
            result.Password = await db.GetSystemSettingValue<string>("EMail_Password_SYID");
            result.UseSsl = await db.GetSystemSettingValue<bool>("EMail_SSL_SYID");
            result.UseAuthentication = await db.GetSystemSettingValue<bool>("EMail_Authentication_SYID");
            return result;
        }
#endif

        

#if OTHER_VERSION // the copy built is GlobalLogic.RollbackAndSaveUpdate.cs; this one calls db.SetSystemSettingValue, which exists nowhere
        public static async Task<bool> SetEmailServerInformation(IRenveFenDbContext db, EmailServerInfo emailServerInfo, LockInfo lockInfo)
        {
            await db.SetSystemSettingValue("EMail_Server_SYID", emailServerInfo.Server, lockInfo);
            // The port is saved by moving the IsDefault flag between the existing lookup rows. A
            // port that has no lookup row is not stored and is silently ignored.
            var smtpPortLookup = await db.SystemSettingLookups.SingleOrDefaultAsync(x => x.SystemSetting.SystemSettingCode == "EMail_SmtpPort_SYID"
                && x.LookupCode == emailServerInfo.Port);
            if (smtpPortLookup != null && !smtpPortLookup.IsDefault)
            {
                var previousDefaultSmtpPort =
                    await db.SystemSettingLookups.SingleOrDefaultAsync(
                        x => x.SystemSetting.SystemSettingCode == "EMail_SmtpPort_SYID" && x.IsDefault);
                if (previousDefaultSmtpPort != null)
                {
                    // The old default is cleared before the new one is set, so that exactly one
                    // default remains after the single SaveChangesAsync below.
                    previousDefaultSmtpPort.IsDefault = false;
                }
                smtpPortLookup.IsDefault = true;
            }
            await db.SetSystemSettingValue("EMail_PrivateAddress_SYID", emailServerInfo.Address, lockInfo);
            await db.SetSystemSettingValue("EMail_UserName_SYID", emailServerInfo.Username, lockInfo);
            await db.SetSystemSettingValue("EMail_Password_SYID", emailServerInfo.Password, lockInfo);
            await db.SetSystemSettingValue("EMail_SSL_SYID", emailServerInfo.UseSsl, lockInfo);
            await db.SetSystemSettingValue("EMail_Authentication_SYID", emailServerInfo.UseAuthentication, lockInfo);
            // All setting writes and the port flag change are saved together in this one call.
            await db.SaveChangesAsync();
            return true;
        }
#endif

        public static string EmailServerSendTestMail(string toAddress, EmailServerInfo testEmailServerInfo)
        {
            // The subject includes the local time, so that repeated test mails can be told apart.
            return EmailHelper.SendMail(testEmailServerInfo, "recipient", toAddress, $"Test {DateTime.Now}", "Test mail settings");
        }



#if OTHER_VERSION // built from the GlobalLogic pieces (GlobalLogic.ExchangeRateFormats/GlobalLogic.NewCalcWizard/GlobalLogic.RoyaltyAndPercentageFormats/GlobalLogic.FetchExchangeRate/GlobalLogic.GetCompanyTaxPeriodAndLastCalculationState/GlobalLogic.OverviewXml/GlobalLogic.PrintDataAndProxyGetters/GlobalLogic.ValidTaxPeriodAndVersionInfo)
        public static async Task<ProxyInfo> GetProxyInformation(IRenveFenDbContext db, int currentUserId)
        {
            var result = new ProxyInfo();
            result.ProxyAdress = await db.GetSystemSettingValue<string>("HTTP_Proxy_SYID");
            result.ProxyPort = await db.GetSystemSettingValue<string>("HTTP_ProxyPort_SYID");
            result.ProxyUser = await db.GetSystemSettingValue<string>("HTTP_ProxyUser_SYID");
            result.ProxyPassword = await db.GetSystemSettingValue<string>("HTTP_ProxyPassword_SYID");
            result.ProxyAuthentication = await db.GetSystemSettingValue<bool>("Proxy_Authentication_SYID");
            result.IntegratedSecurity = await db.GetSystemSettingValue<bool>("Proxy_Integrated_Secuirty_SYID");
            result.SimulateUserAuthentication = await db.GetSystemSettingValue<bool>("Proxy_Simulate_User_Authentication_SYID");

            // If User Authentication is set use the current users Locale, otherwise use the Default System Locale
            var setLocale = result.SimulateUserAuthentication
                ? await db.GetSystemSettingValue<int>("HTTP_Proxy_Default_US_EBPRLLC", currentUserId)
                : await db.GetSystemSettingValue<int>("HTTP_Proxy_Default_US_EBPRLLC");

            // Get all valid proxy bypass locales 
            result.DefaultProxyBypassLocales = [.. (await db.GetSystemSettingValue<string>("Proxy_Default_Bypass", setLocale))
                .AsStringOrEmpty()
                .Split(';')
                .TrimAndRemoveEmptyEntries()];
            
            result.AutomaticProxyBypassLocales = [.. (await db.GetSystemSettingValue<string>("Proxy_Automatic_Bypass", setLocale))
                .AsStringOrEmpty()
                .Split(';')
                .TrimAndRemoveEmptyEntries()];

            return result;
        }
#endif

#if OTHER_VERSION // the copy built is GlobalLogic.SetMaintenanceAndProxy.cs; this one calls db.SetSystemSettingValue, which exists nowhere
        /// <summary>
        /// The bypass lists and locale are read here but never written, so only the listed flags
        /// and values are persisted.
        /// </summary>
        public static async Task<bool> SetProxyInformation(IRenveFenDbContext db, ProxyInfo proxyInfo, LockInfo lockInfo)
        {
            await db.SetSystemSettingValue("HTTP_Proxy_SYID", proxyInfo.ProxyAdress, lockInfo);
            await db.SetSystemSettingValue("HTTP_ProxyPort_SYID", proxyInfo.ProxyPort, lockInfo);
            await db.SetSystemSettingValue("HTTP_ProxyUser_SYID", proxyInfo.ProxyUser, lockInfo);
            await db.SetSystemSettingValue("HTTP_ProxyPassword_SYID", proxyInfo.ProxyPassword, lockInfo);
            await db.SetSystemSettingValue("Proxy_Authentication_SYID", proxyInfo.ProxyAuthentication, lockInfo);
            await db.SetSystemSettingValue("Proxy_Integrated_Secuirty_SYID", proxyInfo.IntegratedSecurity, lockInfo);
            await db.SetSystemSettingValue("Proxy_Simulate_User_Authentication_SYID", proxyInfo.SimulateUserAuthentication, lockInfo);

            await db.SaveChangesAsync();
            return true;
        }
#endif

        #region AutoUpdate

#if OTHER_VERSION // built from the GlobalLogic pieces (GlobalLogic.ExchangeRateFormats/GlobalLogic.NewCalcWizard/GlobalLogic.RoyaltyAndPercentageFormats/GlobalLogic.FetchExchangeRate/GlobalLogic.GetCompanyTaxPeriodAndLastCalculationState/GlobalLogic.OverviewXml/GlobalLogic.PrintDataAndProxyGetters/GlobalLogic.ValidTaxPeriodAndVersionInfo)
        public static async Task<UpdateInfo> GetLatestVersion(IRenveFenDbContext db)
        {
            var latestVersionText = await db.GetSystemSettingValue<string>("AutoUpdate_LatestVersion_SYID");

            if (string.IsNullOrEmpty(latestVersionText) || latestVersionText == "0.0.0.0")
            {
                return null;
            }


            return await GetVersionInfo(db, latestVersionText);
        }
#endif

#if OTHER_VERSION // built from the GlobalLogic pieces (GlobalLogic.ExchangeRateFormats/GlobalLogic.NewCalcWizard/GlobalLogic.RoyaltyAndPercentageFormats/GlobalLogic.FetchExchangeRate/GlobalLogic.GetCompanyTaxPeriodAndLastCalculationState/GlobalLogic.OverviewXml/GlobalLogic.PrintDataAndProxyGetters/GlobalLogic.ValidTaxPeriodAndVersionInfo)
        public static async Task<UpdateInfo> GetVersionInfo(IRenveFenDbContext db, string version)
        {
            // AsNoTracking is used because the row is only copied out. SingleOrDefaultAsync throws
            // if the same version is stored twice.
            var result = await db.Updates.AsNoTracking().SingleOrDefaultAsync(x => x.Version == version);
            if (result != null)
            {
                return new UpdateInfo { VersionNumber = result.Version, Description = result.Description, FileName = result.FileName, UpdateFile = result.UpdateFile.ToArray() };
            }
            return null;
        }
#endif

        public static UpdateInfo GetUpdate(IRenveFenDbContext db)
        {
            var update = DatabaseSelector.SelectUpdate(db);
            if (update == null)
            {
                return null;
            }
            var zipContents = update.UpdateFile.ToArray();
            // Non-zip files are zipped first, so the parts produced by the split always come from
            // a zip. FileName keeps the original name.
            if (!update.FileName.EndsWith(".zip", StringComparison.InvariantCultureIgnoreCase))
            {
                zipContents = ZipUtils.ZipFile(zipContents, update.FileName);
            }
            // UpdateFile here holds the split pieces rather than the whole file that
            // GetVersionInfo returns.
            var splitContents = FileUtils.SplitFile(zipContents);
            var result = new UpdateInfo { VersionNumber = update.Version, Description = update.Description, FileName = update.FileName, UpdateFile = splitContents };
            return result;
        }

#if OTHER_VERSION // built from the GlobalLogic pieces (GlobalLogic.ExchangeRateFormats/GlobalLogic.NewCalcWizard/GlobalLogic.RoyaltyAndPercentageFormats/GlobalLogic.FetchExchangeRate/GlobalLogic.GetCompanyTaxPeriodAndLastCalculationState/GlobalLogic.OverviewXml/GlobalLogic.PrintDataAndProxyGetters/GlobalLogic.ValidTaxPeriodAndVersionInfo)
        /// <summary>
        /// Unlike GetVersionInfo, this query is tracked and returns the entity itself, so changes
        /// made to it can be saved through db.
        /// </summary>
        public static async Task<Update> GetUpdateFile(IRenveFenDbContext db, string version)
        {
            return await db.Updates.SingleOrDefaultAsync(x => x.Version == version);
        }
#endif

        #endregion
    }
}
