/*
 * Defines a group record: its name, flags, a reporting currency ID, a starting rate, a sort mode,
 * audit user IDs and timestamps, plus collections and single references to related records. The
 * constructor fills in defaults and empty collections, so a new instance can take added items with
 * no further setup. ToString returns the name, tagged when IsCBCGroup is set. It wraps that work
 * in trace calls on a shared static logger, which report entry, then either the returned text or
 * the exception before it is rethrown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;
using System.Globalization;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    public class Group
    {

        #region Constructors

        /// <summary>
        /// Both timestamps read local DateTime.Now separately, so they can differ by a few ticks.
        /// CreatedByUserID and ModifiedByUserID stay at 0 until the caller sets them.
        /// </summary>
        public Group()
        {
            ShowForeignTax = false;
            ReportingCurrencyID = 1;
            StartingRate = 28M;
            ExcludeFromAllCompaniesList = false;
            SortMode = 1;
            IsTaxPayer = false;
            IsCBCGroup = false;
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            Active = true;
            // The four collections start as empty lists rather than null, so items can be added to
            // a new group directly.
            this.CompanyGroup = new List<CompanyGroup>();
            this.DDTViewGroupMapping = new List<DDTViewGroupMapping>();
            this.DISBSViewGroupMapping = new List<DISBSViewGroupMapping>();
            this.GroupCompanyOrder = new List<GroupCompanyOrder>();
        }

        #endregion


        #region Public Methods

        public override string ToString()
        {
            // Stays 0 unless the entry check passes. The leave calls below pass it either way, so
            // a leave trace without a matching enter receives 0 as its start.
            long startTimestamp = 0;
            if (logger.ShouldTrace("ToString()", new[] { Tuple.Create("traceLevel", "1") }, null, null))
            {
                logger.TraceEnter("ToString()", new[] { Tuple.Create("traceLevel", "1") }, null, null);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            string result;
            try
            {
                // Example: GroupName "Alpha" gives "Alpha" when IsCBCGroup is false and "Alpha
                // (CBC)" when it is true. A null name is returned as null in the first branch but
                // formats to " (CBC)" in the second.
                if (!this.IsCBCGroup)
                {
                    result = this.GroupName;
                }
                else
                {
                    // CurrentCulture is passed here, but with only a string argument the culture
                    // cannot change the output.
                    result = string.Format(CultureInfo.CurrentCulture, "{0} (CBC)", this.GroupName);
                }
            }
            catch (Exception exception)
            {
                // The exception is reported under the name "$exception" so the leave trace can
                // tell a failure from a return. The bare throw keeps the original stack trace.
                string[] failureNames = { "$exception" };
                object[] failureValues = { exception };
                Tuple<string, string>[] failureConfig = { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("ToString()", failureConfig, failureNames, failureValues))
                {
                    logger.TraceLeave("ToString()", failureConfig, startTimestamp, Stopwatch.GetTimestamp(), failureNames, failureValues);
                }
                throw;
            }

            // A null name marks this entry as the return value rather than a named parameter.
            string[] returnNames = { null };
            object[] returnValues = { result };
            Tuple<string, string>[] returnConfig = { Tuple.Create("traceLevel", "1") };
            if (logger.ShouldTrace("ToString()", returnConfig, returnNames, returnValues))
            {
                logger.TraceLeave("ToString()", returnConfig, startTimestamp, Stopwatch.GetTimestamp(), returnNames, returnValues);
            }
            return result;
        }

        #endregion


        #region Properties

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Group ID")]
        public int GroupID { get; set; }

        /// <summary>
        /// AllowEmptyStrings = true lets an empty name pass validation, while null still fails.
        /// MaxLength and StringLength both cap the name at 300 characters.
        /// </summary>
        [MaxLength(300)]
        [StringLength(300)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Group name")]
        public string GroupName { get; set; }

        /// <summary>
        /// Required on a non-nullable bool or int can never fail validation, since the value cannot
        /// be null; false and 0 are accepted.
        /// </summary>
        [Required]
        [Display(Name = "Show foreign tax")]
        public bool ShowForeignTax { get; set; }

        [Required]
        [Display(Name = "Reporting currency ID")]
        public int ReportingCurrencyID { get; set; }

        [Required]
        [Display(Name = "Starting rate")]
        public decimal StartingRate { get; set; }

        [Required]
        [Display(Name = "Exclude from all companies list")]
        public bool ExcludeFromAllCompaniesList { get; set; }

        [Required]
        [Display(Name = "Sort mode")]
        public byte SortMode { get; set; }

        [Required]
        [Display(Name = "Is tax payer")]
        public bool IsTaxPayer { get; set; }

        [Required]
        [Display(Name = "Is cbcg roup")]
        public bool IsCBCGroup { get; set; }

        [Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; }

        [Required]
        [Display(Name = "Date created")]
        public System.DateTime DateCreated { get; set; }

        [Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; }

        [Required]
        [Display(Name = "Date modified")]
        public System.DateTime DateModified { get; set; }

        [Required]
        [Display(Name = "Active")]
        public bool Active{ get; set; }

        /// <summary>
        /// This is the only nullable ID here and the only one without Required, so a group may have
        /// no value for it.
        /// </summary>
        [Display(Name = "Designated entity company ID")]
        public int? DesignatedEntityCompanyID { get; set; }

        #endregion


        #region Navigation Properties

        public ICollection<CompanyGroup> CompanyGroup { get; set; }
        public ICollection<DDTViewGroupMapping> DDTViewGroupMapping { get; set; }
        public ICollection<DISBSViewGroupMapping> DISBSViewGroupMapping { get; set; }
        public ICollection<GroupCompanyOrder> GroupCompanyOrder { get; set; }
        public Company Company { get; set; }
        public Currency Currency { get; set; }
        public User CreatedByUser { get; set; }
        public User ModifiedByUser { get; set; }

        #endregion
        /// <summary>
        /// One logger per type, shared by every instance and created before the class is first
        /// used.
        /// </summary>
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(Group));
    }
}
