/*
 * Entity for one item of a calculation header and group. It holds opening and closing CA, TB and
 * rate values, their FC counterparts, Original copies of each, plus movement and TD/DT amounts. It
 * links to its CalcHeader, its CalculationGroup, an optional CalculationItem and an optional
 * linked DTCItem, and it owns history rows and mapping collections. ToString prints the opening,
 * closing, FC and Original amounts on two lines, using the same enter and leave logger calls as
 * DTCHistory.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Diagnostics;
    using RenveFen.Utilities.Extensions;
    using RenveFen.Tracer.Serilog.Adapters;

    public class DTCItem : ModifiedFieldsWithActiveBaseObject
    {
        public DTCItem()
        {
            // The constructor sets IsNonMonetary, Active and the movement, calculated OB and TD/DT
            // amounts explicitly. The other decimals, CarryOverMode and IsCloned keep the type
            // defaults of 0 and false.
            this.IsNonMonetary = false;
            this.DateCreated = DateTime.Now;
            this.DateModified = DateTime.Now;
            this.Active = true;
            this.MovementTD = 0;
            this.MovementCTC = 0;
            this.CalculatedOB = 0;
            this.ClosingTD = 0;
            this.ClosingDT = 0;
            this.OpeningTD = 0;
            this.OpeningDT = 0;
            // All five collections start empty rather than null, so history rows and mappings can
            // be added to a new item before it is saved.
            this.DDTMapping_DTCItemID = new List<DDTMapping>();
            this.DDTMapping_PreviousDTCItemID = new List<DDTMapping>();
            this.DTCHistory = new List<DTCHistory>();
            this.DTCItem1 = new List<DTCItem>();
            this.DTCMapping = new List<DTCMapping>();
        }

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Dtci tem ID")]
        public long DTCItemID { get; set; }

        [Required]
        [Display(Name = "Calc header ID")]
        public int CalcHeaderID { get; set; }

        [Required]
        [Display(Name = "Calculation group ID")]
        public int CalculationGroupID { get; set; }

        /// <summary>
        /// Nullable, unlike CalcHeaderID and CalculationGroupID, so an item need not refer to a
        /// CalculationItem.
        /// </summary>
        [Display(Name = "Calculation item ID")]
        public long? CalculationItemID { get; set; }

        /// <summary>
        /// This is the key of another DTCItem. Together with DTCItem_LinkedDTCItemID and the
        /// DTCItem1 collection, it makes the class refer to its own type.
        /// </summary>
        [Display(Name = "Linked dtci tem ID")]
        public long? LinkedDTCItemID { get; set; }

        [Required]
        [Display(Name = "Closing ca")]
        public Decimal ClosingCA { get; set; }

        [Required]
        [Display(Name = "Closing tb")]
        public Decimal ClosingTB { get; set; }

        [Required]
        [Display(Name = "Closing rate")]
        public Decimal ClosingRate { get; set; }

        [Required]
        [Display(Name = "Opening ca")]
        public Decimal OpeningCA { get; set; }

        [Required]
        [Display(Name = "Opening tb")]
        public Decimal OpeningTB { get; set; }

        [Required]
        [Display(Name = "Opening rate")]
        public Decimal OpeningRate { get; set; }

        /// <summary>
        /// The Original fields are separately stored values. Nothing in this class copies the
        /// current amounts into them, so they change only when they are set from outside.
        /// </summary>
        [Required]
        [Display(Name = "Original closing ca")]
        public Decimal OriginalClosingCA { get; set; }

        [Required]
        [Display(Name = "Original closing tb")]
        public Decimal OriginalClosingTB { get; set; }

        [Required]
        [Display(Name = "Original closing rate")]
        public Decimal OriginalClosingRate { get; set; }

        [Required]
        [Display(Name = "Original opening ca")]
        public Decimal OriginalOpeningCA { get; set; }

        [Required]
        [Display(Name = "Original opening tb")]
        public Decimal OriginalOpeningTB { get; set; }

        [Required]
        [Display(Name = "Original opening rate")]
        public Decimal OriginalOpeningRate { get; set; }

        /// <summary>
        /// Optional, with no Required attribute, so it may be null. ToString prints NULL when it is
        /// null or empty.
        /// </summary>
        [MaxLength(300)]
        [StringLength(300)]
        [Display(Name = "Default journal")]
        public String DefaultJournal { get; set; }

        [Required]
        [Display(Name = "Is non monetary")]
        public Boolean IsNonMonetary { get; set; }

        /// <summary>
        /// Switched on when the item is rolled back (its closing CA/TB carried over to the opening values).
        /// </summary>
        [Required]
        [Display(Name = "Carry over mode")]
        public Boolean CarryOverMode { get; set; }

        /// <summary>
        /// The constructor does not set this, so it is false until assigned.
        /// </summary>
        [Required]
        [Display(Name = "Is cloned")]
        public Boolean IsCloned { get; set; }

        /// <summary>
        /// The FC amounts have CA and TB parts only, with no rate of their own.
        /// </summary>
        [Required]
        [Display(Name = "Fcc losing ca")]
        public Decimal FCClosingCA { get; set; }

        [Required]
        [Display(Name = "Fcc losing tb")]
        public Decimal FCClosingTB { get; set; }

        [Required]
        [Display(Name = "Fco pening ca")]
        public Decimal FCOpeningCA { get; set; }

        [Required]
        [Display(Name = "Fco pening tb")]
        public Decimal FCOpeningTB { get; set; }

        [Required]
        [Display(Name = "Original fcc losing ca")]
        public Decimal OriginalFCClosingCA { get; set; }

        [Required]
        [Display(Name = "Original fcc losing tb")]
        public Decimal OriginalFCClosingTB { get; set; }

        [Required]
        [Display(Name = "Original fco pening ca")]
        public Decimal OriginalFCOpeningCA { get; set; }

        [Required]
        [Display(Name = "Original fco pening tb")]
        public Decimal OriginalFCOpeningTB { get; set; }

        [Required]
        [Display(Name = "Movement td")]
        public Decimal MovementTD { get; set; }

        [Required]
        [Display(Name = "Movement ctc")]
        public Decimal MovementCTC { get; set; }

        [Required]
        [Display(Name = "Calculated ob")]
        public Decimal CalculatedOB { get; set; }

        [Required]
        [Display(Name = "Closing td")]
        public Decimal ClosingTD { get; set; }

        [Required]
        [Display(Name = "Closing dt")]
        public Decimal ClosingDT { get; set; }

        [Required]
        [Display(Name = "Opening td")]
        public Decimal OpeningTD { get; set; }

        [Required]
        [Display(Name = "Opening dt")]
        public Decimal OpeningDT { get; set; }

        /// <summary>
        /// Two collections of DDTMapping, named after DTCItemID and PreviousDTCItemID.
        /// </summary>
        public ICollection<DDTMapping> DDTMapping_DTCItemID { get; set; }

        public ICollection<DDTMapping> DDTMapping_PreviousDTCItemID { get; set; }

        public ICollection<DTCHistory> DTCHistory { get; set; }

        public ICollection<DTCItem> DTCItem1 { get; set; }

        public ICollection<DTCMapping> DTCMapping { get; set; }

        public CalcHeader CalcHeader { get; set; }

        public CalculationGroup CalculationGroup { get; set; }

        public CalculationItem CalculationItem { get; set; }

        public DTCItem DTCItem_LinkedDTCItemID { get; set; }

        /// <summary>
        /// Static logger for DTCItem, which ToString uses to trace entry and exit.
        /// </summary>
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(DTCItem));
        public override string ToString()
        {
            const string methodInfo = "ToString()";
            Tuple<string, string>[] traceOptions = { Tuple.Create("traceLevel", "1") };
            long startTicks = 0;
            // The entry trace and the start timestamp happen only when ShouldTrace allows;
            // otherwise startTicks stays 0.
            if (log.ShouldTrace(methodInfo, traceOptions, (string[])null, (object[])null))
            {
                log.TraceEnter(methodInfo, traceOptions, (string[])null, (object[])null);
                startTicks = Stopwatch.GetTimestamp();
            }

            string returnValue;
            try
            {
                // Example: OpeningCA 1200, OpeningTB 1000 and OpeningRate 30 give "(O: 1200.00 |
                // 1000.00 | 30.00%)". The decimals go straight to the invariant format, so they
                // show two places with a dot. The \n puts the Original values on a second line.
                // The 0.00 format on the journal, which is a string, has no effect, so the journal
                // prints as plain text.
                returnValue = string.Format(System.Globalization.CultureInfo.InvariantCulture, "(O: {0:0.00} | {1:0.00} | {2:0.00}%) (C: {3:0.00} | {4:0.00} | {5:0.00}%) (FCO: {6:0.00} | {7:0.00}) (FCC: {8:0.00} | {9:0.00}) (J: {10:0.00})\n(OO: {11:0.00} | {12:0.00} | {13:0.00}%) (OC: {14:0.00} | {15:0.00} | {16:0.00}%) (OFCO: {17:0.00} | {18:0.00}) (OFCC: {19:0.00} | {20:0.00})", OpeningCA, OpeningTB, OpeningRate, ClosingCA, ClosingTB, ClosingRate, FCOpeningCA, FCOpeningTB, FCClosingCA, FCClosingTB, String.IsNullOrEmpty(DefaultJournal) ? "NULL" : DefaultJournal, OriginalOpeningCA, OriginalOpeningTB, OriginalOpeningRate, OriginalClosingCA, OriginalClosingTB, OriginalClosingRate, OriginalFCOpeningCA, OriginalFCOpeningTB, OriginalFCClosingCA, OriginalFCClosingTB);
            }
            catch (Exception t)
            {
                // An exception from formatting is traced under the name $exception and then
                // rethrown unchanged.
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { t };
                if (log.ShouldTrace(methodInfo, traceOptions, exceptionNames, exceptionValues))
                {
                    log.TraceLeave(methodInfo, traceOptions, startTicks, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            // The return value is traced with a null name before it is returned.
            string[] returnNames = { null };
            object[] returnValues = { returnValue };
            if (log.ShouldTrace(methodInfo, traceOptions, returnNames, returnValues))
            {
                log.TraceLeave(methodInfo, traceOptions, startTicks, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }
            return returnValue;
        }
    }
}
