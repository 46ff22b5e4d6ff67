/*
 * Defines a fixed set of CalculationItemDetail instances, one per source table, as public static
 * fields built once in declaration order. Each instance pairs a numeric value handed to the
 * Enumeration base with a table name, a readable caption and an SQL text that selects a one-column
 * description for one row of that table. Instance state is readonly once constructed.
 * CalculationItemDetailUtils finds an instance by comparing its TableName with a given name, then
 * returns its caption or its query.
 */
namespace RenveFen.Utilities
{
    /// <summary>
    /// Table names must stay unique across all instances, because the lookups use SingleOrDefault,
    /// which throws when more than one instance matches.
    /// </summary>
    public class CalculationItemDetail : Enumeration
    {
        /// <summary>
        /// Query text whose WHERE clause compares the row key to the literal token (itemId). It is
        /// empty for entries that have no description query.
        /// </summary>
        private readonly string _descriptionDetailQuery;
        private readonly string _tableName;
        private readonly string _itemDisplayName;

        /// <summary>
        /// Default is the only entry with value 0 and a null table name. Its query has the tokens
        /// (table) and (itemColumn) where the others name a fixed table and key column, so it is
        /// the generic shape of the joined queries below. A name lookup matches it only when the
        /// name compared is null.
        /// </summary>
        public static CalculationItemDetail Default = new CalculationItemDetail(
            0, 
            null, 
            "", 
            "SELECT C2.DisplayText + IIF(C3.DisplayText IS NULL, '', ' - ' + C3.DisplayText) as Description\r\n" +
            "            FROM (table) C1 \r\n" +
            "            INNER JOIN tbl_CalculationGroup C2 ON C1.CalculationGroupID = C2.CalculationGroupID \r\n" +
            "            LEFT OUTER JOIN tbl_CalculationItem C3 ON C1.CalculationItemID = C3.CalculationItemID \r\n" +
            "            WHERE (itemColumn) = (itemId)");

        /// <summary>
        /// Simple entries like this one read a single column straight from their own table by ID.
        /// Values rise in steps of 10, from 0 here to 180 at the end.
        /// </summary>
        public static CalculationItemDetail GLRItem = new CalculationItemDetail(
        10,
        "tbl_GLRItem",
        "General Ledger Recon Item", 
        "SELECT [Description] FROM tbl_GLRItem Where [GLRItemID] = (itemId)");

        public static CalculationItemDetail Company = new CalculationItemDetail(
        20,
        "tbl_Company",
        "Company Information",
        "SELECT [CompanyName] FROM tbl_Company Where [CompanyID] = (itemId)");

        public static CalculationItemDetail CalculationItem = new CalculationItemDetail(
        30,
        "tbl_CalculationItem",
        "Template Calculation Item",
        "SELECT TOP 1 [DisplayText] FROM [tbl_CalculationItem] where [CalculationItemID] = (itemId)");

        /// <summary>
        /// Joined pattern: the inner join on tbl_CalculationGroup means a row whose group is
        /// missing returns no description at all. The left join lets the item be absent. Group
        /// "Revenue" with item "Sales" gives "Revenue - Sales"; with no item it gives just
        /// "Revenue".
        /// </summary>
        public static CalculationItemDetail DTCItem = new CalculationItemDetail(
        40,
        "tbl_DTCItem",
        "Deferred Tax Item", 
        "SELECT C2.DisplayText + IIF(C3.DisplayText IS NULL, '', ' - ' + C3.DisplayText) as Description\r\n" +
            "            FROM tbl_DTCItem C1 \r\n" +
            "            INNER JOIN tbl_CalculationGroup C2 ON C1.CalculationGroupID = C2.CalculationGroupID \r\n" +
            "            LEFT OUTER JOIN tbl_CalculationItem C3 ON C1.CalculationItemID = C3.CalculationItemID \r\n" +
            "            WHERE DTCItemID = (itemId)");

        public static CalculationItemDetail DISBSItem = new CalculationItemDetail(
        50,
        "tbl_DISBSItem",
        "Disclosure Income Statement/Balance Sheet Item", 
        "SELECT C2.DisplayText + IIF(C3.DisplayText IS NULL, '', ' - ' + C3.DisplayText) as Description\r\n" +
            "            FROM tbl_DISBSItem C1 \r\n" +
            "            INNER JOIN tbl_CalculationGroup C2 ON C1.CalculationGroupID = C2.CalculationGroupID \r\n" +
            "            LEFT OUTER JOIN tbl_CalculationItem C3 ON C1.CalculationItemID = C3.CalculationItemID \r\n" +
            "            WHERE DISBSItemID = (itemId)");

        public static CalculationItemDetail CTLItem = new CalculationItemDetail(
        60,
        "tbl_CTLItem",
        "Current Tax Liability Item", 
        "SELECT C2.DisplayText + IIF(C3.DisplayText IS NULL, '', ' - ' + C3.DisplayText) as Description\r\n" +
            "            FROM tbl_CTLItem C1 \r\n" +
            "            INNER JOIN tbl_CalculationGroup C2 ON C1.CalculationGroupID = C2.CalculationGroupID \r\n" +
            "            LEFT OUTER JOIN tbl_CalculationItem C3 ON C1.CalculationItemID = C3.CalculationItemID \r\n" +
            "            WHERE CTLItemID = (itemId)");

        /// <summary>
        /// Adds a third optional part from tbl_CompanyIncomeCategory in square brackets. Group
        /// "Revenue", item "Sales" and category "Trading" give "Revenue - Sales [Trading]". A
        /// missing category adds nothing. RTCItem below follows the same form.
        /// </summary>
        public static CalculationItemDetail CTCItem = new CalculationItemDetail(
        70,
        "tbl_CTCItem",
        "Current Tax Calculation Item",
        "SELECT C2.DisplayText + IIF(C3.DisplayText IS NULL, '', ' - ' + C3.DisplayText) + IIF(c4.CategoryDescription is null, '', ' [' + c4.CategoryDescription + ']') as Description\r\n" +
            "            FROM tbl_CTCItem C1\r\n" +
            "            INNER JOIN tbl_CalculationGroup C2 ON C1.CalculationGroupID = C2.CalculationGroupID\r\n" +
            "            LEFT OUTER JOIN tbl_CalculationItem C3 ON C1.CalculationItemID = C3.CalculationItemID\r\n" +
            "            LEFT OUTER JOIN tbl_CompanyIncomeCategory C4 ON C1.CompanyIncomeCategoryID = C4.CompanyIncomeCategoryID\r\n" +
            "            WHERE CTCItemID = (itemId)");

        public static CalculationItemDetail RTLItem = new CalculationItemDetail(
        80,
        "tbl_RTLItem",
        "Royalty Tax Liability Item", 
        "SELECT C2.DisplayText + IIF(C3.DisplayText IS NULL, '', ' - ' + C3.DisplayText) as Description\r\n" +
            "            FROM tbl_RTLItem C1 \r\n" +
            "            INNER JOIN tbl_CalculationGroup C2 ON C1.CalculationGroupID = C2.CalculationGroupID \r\n" +
            "            LEFT OUTER JOIN tbl_CalculationItem C3 ON C1.CalculationItemID = C3.CalculationItemID \r\n" +
            "            WHERE RTLItemID = (itemId)");

        public static CalculationItemDetail RTCItem = new CalculationItemDetail(
        90,
        "tbl_RTCItem",
        "Royalty Tax Calculation Item",
        "SELECT C2.DisplayText + IIF(C3.DisplayText IS NULL, '', ' - ' + C3.DisplayText) + IIF(c4.CategoryDescription is null, '', ' [' + c4.CategoryDescription + ']') as Description\r\n" +
            "            FROM tbl_RTCItem C1\r\n" +
            "            INNER JOIN tbl_CalculationGroup C2 ON C1.CalculationGroupID = C2.CalculationGroupID\r\n" +
            "            LEFT OUTER JOIN tbl_CalculationItem C3 ON C1.CalculationItemID = C3.CalculationItemID\r\n" +
            "            LEFT OUTER JOIN tbl_CompanyIncomeCategory C4 ON C1.CompanyIncomeCategoryID = C4.CompanyIncomeCategoryID\r\n" +
            "            WHERE RTCItemID = (itemId)");

        public static CalculationItemDetail TRDTCItem = new CalculationItemDetail(
        100,
        "tbl_TRDTCItem",
        "Tax Return Deferred Tax Item", 
        "SELECT C2.DisplayText + IIF(C3.DisplayText IS NULL, '', ' - ' + C3.DisplayText) as Description\r\n" +
            "            FROM tbl_TRDTCItem C1 \r\n" +
            "            INNER JOIN tbl_CalculationGroup C2 ON C1.CalculationGroupID = C2.CalculationGroupID \r\n" +
            "            LEFT OUTER JOIN tbl_CalculationItem C3 ON C1.CalculationItemID = C3.CalculationItemID \r\n" +
            "            WHERE TRDTCItemID = (itemId)");

        /// <summary>
        /// This entry and those after it carry string.Empty as their query. For these tables,
        /// GetCalculationItemDescriptionQuery returns an empty string. It returns null only for a
        /// table name that no entry has.
        /// </summary>
        public static CalculationItemDetail RTCHeader = new CalculationItemDetail(
        110,
        "tbl_RTCHeader",
        "Royalty Tax Calculation Header",
        string.Empty);

        public static CalculationItemDetail GLRJournal = new CalculationItemDetail(
        120,
        "tbl_GLRJournal",
        "General Ledger Recon Journal",
        string.Empty);

        public static CalculationItemDetail GLRMapping = new CalculationItemDetail(
        130,
        "tbl_GLRMapping",
        "General Ledger Recon Mapping",
        string.Empty);

        public static CalculationItemDetail Group = new CalculationItemDetail(
        140,
        "tbl_Group",
        "Entity Group",
        string.Empty);

        public static CalculationItemDetail CBC = new CalculationItemDetail(
        150,
        "tbl_CBC",
        "Country-by-Country data",
        string.Empty);

        public static CalculationItemDetail User = new CalculationItemDetail(
        160,
        "tbl_User",
        "User Information",
        string.Empty);

        public static CalculationItemDetail DDTMapping = new CalculationItemDetail(
        170,
        "tbl_DDTMapping",
        "Disclosure Deferred Tax Mapping",
        string.Empty);

        public static CalculationItemDetail DDTItem = new CalculationItemDetail(
        180,
        "tbl_DDTItem",
        "Disclosure Deferred Tax Item",
        string.Empty);

        /// <summary>
        /// Passes value to the Enumeration base and stores the other three arguments as given. None
        /// are checked, so null or empty strings are kept.
        /// </summary>
        public CalculationItemDetail(int value, string tableName, string itemDisplayName, string descriptionDetailQuery) : base(value) 
        {
            _tableName = tableName;
            _itemDisplayName = itemDisplayName;
            _descriptionDetailQuery = descriptionDetailQuery;
        }

        public string DescriptionDetailQuery
        {
            get
            {
                return _descriptionDetailQuery;
            }
        }

        public string TableName
        {
            get
            {
                return _tableName;
            }
        }

        public string ItemDisplayName
        {
            get
            {
                return _itemDisplayName;
            }
        }
    }
}
