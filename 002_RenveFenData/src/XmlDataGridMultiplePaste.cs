/*
 * Carries the data for one pasted spreadsheet cell: its header, period and year ids, calculation
 * ids, numeric value and display text, journal and account details, amounts kept as text, and sign
 * constraints. Each value sits in a field or auto-property that it is read and written through,
 * with no checks or links between members, so a filled instance is just a snapshot. The one static
 * method turns a list of duplicated item names into a message for the user, or an empty string
 * when the list is empty.
 */
using DevExpress.Spreadsheet;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace RenveFen.Data
{
    /// <summary>
    /// Deriving from EventArgs lets an instance be passed as the data of a standard .NET event; no
    /// constructor is declared, so a new instance starts with ids and decimals at zero, strings
    /// null and flags false.
    /// </summary>
    public class XmlDataGridMultiplePaste : EventArgs
    {
        private int calcHeaderid;
        private int taxPeriodid;
        private int taxYearid;
        private int provHeaderid;
        private long calculationItemid;
        private decimal cellValue;
        private string cellDisplaytext;
        private long groupCalculationid;
        private CellType cellType;
        private string controlType;
        private long templateCalculationid;
        private bool isFC;
        private string journalName;
        private string dRJournal;
        private string cRJournal;
        private int groupid;
        private string glrpropertyName;
        private bool gLRCredit;
        private decimal ODt;
        private decimal cca;
        private decimal ctb;
        private string accountnumber;
        /// <summary>
        /// Original and RenveFen amounts are held as text, not decimals, so they keep their pasted
        /// form and are not parsed here.
        /// </summary>
        private string originalamount;
        private string renvefenamount;
        /// <summary>
        /// Nullable, so this flag has three states (null, true, false), unlike the positive flag
        /// below, which can only default to false.
        /// </summary>
        private bool? CellvaluemustbeNegetive;
        private bool CellvaluemustbePositive;



        public int CalcHeaderID
        {
            get
            {
                return calcHeaderid;
            }
            set
            {
                calcHeaderid = value;
            }
        }
        public int TaxPeriodID
        {
            get
            {
                return taxPeriodid;
            }
            set
            {
                taxPeriodid = value;
            }
        }
        public int TaxYearID
        {
            get
            {
                return taxYearid;
            }
            set
            {
                taxYearid = value;
            }
        }
        public int ProvHeaderID
        {
            get
            {
                return provHeaderid;
            }
            set
            {
                provHeaderid = value;
            }
        }
        public long CalculationItemID
        {
            get
            {
                return calculationItemid;
            }
            set
            {
                calculationItemid = value;
            }
        }
        /// <summary>
        /// CellValue and CellDisplaytext are stored separately, so setting one never updates the
        /// other; a caller changing the value must set the text too if both are to agree.
        /// </summary>
        public decimal CellValue
        {
            get
            {
                return cellValue;
            }
            set
            {
                cellValue = value;
            }
        }
        public string CellDisplaytext
        {
            get
            {
                return cellDisplaytext;
            }
            set
            {
                cellDisplaytext = value;
            }
        }
        public long GroupCalculationID
        {
            get
            {
                return groupCalculationid;
            }
            set
            {
                groupCalculationid = value;
            }
        }
        public CellType CellType
        {
            get
            {
                return cellType;
            }
            set
            {
                cellType = value;
            }
        }
        /// <summary>The pasted item's calculation tag and formula, copied onto the calculation item.</summary>
        public string CalculationTag { get; set; }
        /// <summary>
        /// These auto-properties have no backing field declared here, and they follow the same
        /// plain get/set rules as the longer properties.
        /// </summary>
        public string CellFormula { get; set; }
        public string Comments { get; set; }
        public string Color { get; set; }
        /// <summary>
        /// CellValue defaults to 0, so on its own it cannot tell an empty cell from a zero; this
        /// flag is held apart, and nothing in this class keeps the two consistent.
        /// </summary>
        public bool HasNoValue { get; set; }
        public string ControlType
        {
            get
            {
                return controlType;
            }
            set
            {
                controlType = value;
            }
        }
        public long TemplateCalculationID
        {
            get
            {
                return templateCalculationid;
            }
            set
            {
                templateCalculationid = value;
            }
        }
        public bool IsFC
        {
            get
            {
                return isFC;
            }
            set
            {
                isFC = value;
            }
        }
        public string JournalName
        {
            get
            {
                return journalName;
            }
            set
            {
                journalName = value;
            }
        }
        public string DRJournal
        {
            get
            {
                return dRJournal;
            }
            set
            {
                dRJournal = value;
            }
        }
        public string CRJournal
        {
            get
            {
                return cRJournal;
            }
            set
            {
                cRJournal = value;
            }
        }
        public int GroupID
        {
            get
            {
                return groupid;
            }
            set
            {
                groupid = value;
            }
        }
        public string GlrpropertyName
        {
            get
            {
                return glrpropertyName;
            }
            set
            {
                glrpropertyName = value;
            }
        }
        public bool GLRCredit
        {
            get
            {
                return gLRCredit;
            }
            set
            {
                gLRCredit = value;
            }
        }
       
        /// <summary>
        /// Getter and setter pass straight through to the ODt field, like CCA and CTB below, with
        /// no rounding or range check on the decimal.
        /// </summary>
        public decimal ODT
        {
            get
            {
                return ODt;
            }
            set
            {
                ODt = value;
            }
        }
        public decimal CCA
        {
            get
            {
                return cca;
            }
            set
            {
                cca = value;
            }
        }
        public decimal CTB
        {
            get
            {
                return ctb;
            }
            set
            {
                ctb = value;
            }
        }
        /// <summary>
        /// The account number is text, so whatever characters are set, such as leading zeros, are
        /// returned unchanged.
        /// </summary>
        public string accountNumber
        {
            get
            {
                return accountnumber;
            }
            set
            {
                accountnumber = value;
            }
        }
        public string ORIGINALAMOUNT
        {
            get
            {
                return originalamount;
            }
            set
            {
                originalamount = value;
            }
        }
        public string RENVEFENAMOUNT
        {
            get
            {
                return renvefenamount;
            }
            set
            {
                renvefenamount = value;
            }
        }
        public bool? CellValueMustbeNegetive
        {
            get
            {
                return CellvaluemustbeNegetive;
            }
            set
            {
                CellvaluemustbeNegetive = value;
            }
        }
        /// <summary>
        /// Not nullable, so an unset instance reads false here even though the negative flag above
        /// reads null.
        /// </summary>
        public bool CellValueMustbepositive
        {
            get
            {
                return CellvaluemustbePositive;
            }
            set
            {
                CellvaluemustbePositive = value;
            }
        }



        /// <summary>
        /// Builds a multi-line message from the duplicated names. For ["A", "B", "A"], the HashSet
        /// reduces the list to A and B, and the result is the heading followed by "• A" and "• B"
        /// lines. A null list throws on the Count check, because nothing tests for null first.
        /// </summary>
        public static string GiveUserFeedBackOnWhatIsDuplicated(List<string> AnyDuplicate)
        {
            if (AnyDuplicate.Count > 0)
            {
                // The HashSet uses the default string comparison, which is case-sensitive, so "a"
                // and "A" are both listed. HashSet enumeration order is unspecified, so the
                // bullets need not follow the order of the input.
                List<string> distinctPersons = new List<string>(new HashSet<string>(AnyDuplicate));
                var sb = new StringBuilder();
                // The embedded \n plus AppendLine's own line ending splits the heading over two
                // lines. Every AppendLine, including the last bullet's, ends with
                // Environment.NewLine, so the result ends in a line break.
                sb.AppendLine("Your changes were unsuccessful due to the presence of duplicate(s) item in the pasted block.\n Please remove the following duplicate(s) and try again.");
                foreach (var str in distinctPersons)
                {
                    sb.AppendLine("• " + str);
                }
                return sb.ToString();
            }
            else
            {
                // The empty string is the result when no duplicates were found, telling this case
                // apart from any non-empty message.
                return string.Empty;
            }


        }
    }
}
