/*
 * Holds string names that installer code shares for setup features, installer properties and
 * configuration entries, plus one SQL error number and a fixed list of built-in service accounts.
 * Everything is a compile-time constant except BuiltInServiceAccounts, which is a static read-only
 * list.
 */
using System.Collections.Generic;

namespace RenveFen.Utilities.Installers
{

    public static class RenveFenSetupConstants
    {
                /// <summary>
                /// Windows Installer's ADDLOCAL and REMOVE properties take comma-separated feature
                /// names, such as this one, SERVER_FEATURE_NAME or EXCEL_FEATURE_NAME.
                /// </summary>
                public const string CLIENT_FEATURE_NAME = "RenveFenClient";
        public const string CUSTOM_UI_FLAG_PROPERTY = "CUSTOM_UI";
        public const string INSTALL_DESKTOP_SHORTCUT_PROPERTY = "INSTALLDESKTOPSHORTCUT";

        /// <summary>
        /// All-uppercase names like these are public Windows Installer properties, which can be set
        /// on the msiexec command line and passed from the UI sequence to the execute sequence, so
        /// renaming one changes that contract.
        /// </summary>
        public const string SERVICE_ACCOUNT_USERNAME_PROPERTY = "SERVICEACCOUNTUSERNAME";
        public const string SERVICE_ACCOUNT_PASSWORD_PROPERTY = "SERVICEACCOUNTPASSWORD";

        public const string SQL_SERVER_NAME_PROPERTY = "SQLSERVERNAME";
        public const string SQL_INSTALL_TIME_AUTHENTICATION_PROPERTY = "SQLINSTALLTIMEAUTH";
        public const string SQL_INSTALL_TIME_USERNAME_PROPERTY = "SQLINSTALLTIMEUSERNAME";
        public const string SQL_INSTALL_TIME_PASSWORD_PROPERTY = "SQLINSTALLTIMEPASSWORD";
        public const string SQL_RUN_TIME_USERNAME_PROPERTY = "SQLRUNTIMEUSERNAME";
        public const string SQL_RUN_TIME_CONNECTION_STRING_PROPERTY_NAME = "RUNTIMECONNECTIONSTRING";
        public const string SCRIPT_TABLE_PROPERTY_NAME = "SCRIPTTABLE";

        /// <summary>
        /// ADDLOCAL, REMOVE and INSTALLDIR are standard Windows Installer property names, not names
        /// defined by this product.
        /// </summary>
        public const string ADD_LOCAL_PARAMETER_NAME = "ADDLOCAL";
        public const string REMOVE_PARAMETER_NAME = "REMOVE";
        public const string INSTALL_DIR_PARAMETER_NAME = "INSTALLDIR";

        public const string RENVEFEN_SERVICE_CONFIG_FILE = "RenveFen.Service.exe.config";
        public const string SERVER_URL_APP_SETTING_NAME = "ServerUrl";
        public const string SERVER_CONNECTION_STRING_NAME = "Default";
        public const string SERVER_URL_PROPERTY_NAME = "SERVERURL";
        public const string RESTART_CLIENT_AFTER_COMPLETE_PROPERTY = "RESTARTCLIENTAFTERINSTALLCOMPLETE";
        public const string GRANT_LOGON_AS_A_SERVICE_RIGHT_PROPERTY = "GRANTLOGONASASERVICE";
        public const string SQL_DATABASE_REQUIRES_MAINTENANCE = "SQLDATABASEREQUIRESMAINTENANCE";

        /// <summary>
        /// Unlike the names around it this is a number, meant for matching an SQL error number
        /// rather than naming an installer property.
        /// </summary>
        public const int SQL_ERR_INVALID_LOGIN = 18456;

        /// <summary>
        /// AsReadOnly wraps the list so callers cannot add or remove entries through the exposed
        /// interface. Each entry is built from two strings; the second is an account name, with
        /// LocalSystem given bare and the other two given under NT AUTHORITY.
        /// </summary>
        public static readonly IReadOnlyList<BuiltInServiceAccount> BuiltInServiceAccounts = new List<BuiltInServiceAccount>
        {
            new BuiltInServiceAccount("Local Service", @"NT AUTHORITY\LocalService"),
            new BuiltInServiceAccount("System", "LocalSystem"),
            new BuiltInServiceAccount("Network Service", @"NT AUTHORITY\NetworkService"),
        }.AsReadOnly();

        public const string SERVER_FEATURE_NAME = "RenveFenServer";
        public const string EXCEL_FEATURE_NAME = "Excel_Plugin";

        /// <summary>
        /// Certificate hash property name.
        /// </summary>
        public const string CERTIFICATE_HASH_PROPERTY_NAME = "CERTIFICATEHASH";

        /// <summary>
        /// Certificate store name property name.
        /// </summary>
        public const string CERTIFICATE_STORE_PROPERTY_NAME = "CERTIFICATESTORE";

        /// <summary>
        /// Upgrade code property name.
        /// </summary>
        public const string UPGRADE_CODE_PROPERTY_NAME = "UpgradeCode";

        /// <summary>
        /// Script debug property name.
        /// </summary>
        public const string SCRIPT_DEBUG_PROPERTY_NAME = "SCRIPTDEBUG";

        /// <summary>
        /// Client setup file property name.
        /// </summary>
        public const string CLIENT_SETUP_FILE_PROPERTY_NAME = "ClientSetupFile";
    }
}
