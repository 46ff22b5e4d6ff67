/*
 * Represents one group inside a Template, linked by TemplateID. It carries a sequence number, a
 * code, display text, a set of boolean switches, audit fields and a list of TemplateItem rows. The
 * constructor sets explicit defaults for some fields, stamps local creation and modification times
 * and starts with an empty item list. ToString renders the code, the quoted text and the hidden
 * flag, traced on entry and exit through the static Log in the same way as the other model
 * classes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Infrastructure;
using System.Diagnostics;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using RenveFen.Data;
using RenveFen.Data.DataAnnotations;
using RenveFen.Data.Filters;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Framework.Security;
using ListItem = System.Web.UI.WebControls.ListItem;
using static RenveFen.Framework.Common;

namespace RenveFen.Framework.Model
{
    public class TemplateGroup
    {
        private static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(TemplateGroup));

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Template group ID")]
        public int TemplateGroupID { get; set; }

        /// <summary>
        /// By Entity Framework naming convention this key pairs with the Template navigation
        /// property, so both refer to the same parent.
        /// </summary>
        [Required]
        [Display(Name = "Template ID")]
        public int TemplateID { get; set; }

        /// <summary>
        /// Defaults to 0, so groups created without a sequence all share the same value.
        /// </summary>
        [Required]
        [Display(Name = "Sequence")]
        public int Sequence { get; set; }

        /// <summary>
        /// Optional and up to 300 characters; null is allowed and prints as an empty code in
        /// ToString.
        /// </summary>
        [MaxLength(300)]
        [StringLength(300)]
        [Display(Name = "Group code")]
        public string GroupCode { get; set; }

        [Required]
        [Display(Name = "Hidden")]
        public bool Hidden { get; set; }

        /// <summary>
        /// Starts null in the constructor; Required rejects null even with AllowEmptyStrings, so
        /// text must be set, even to an empty string, before validation passes.
        /// </summary>
        [MaxLength(300)]
        [StringLength(300)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Display text")]
        public string DisplayText { get; set; }

        /// <summary>
        /// AllowChildren, AllowEdit, AllowSpecialIncome and NegativeNumbers are not set in the
        /// constructor, but they start false anyway, like the flags it does set.
        /// </summary>
        [Required]
        [Display(Name = "Allow children")]
        public bool AllowChildren { get; set; }

        [Required]
        [Display(Name = "Allow edit")]
        public bool AllowEdit { get; set; }

        [Required]
        [Display(Name = "Allow special income")]
        public bool AllowSpecialIncome { get; set; }

        [Required]
        [Display(Name = "Allow dtcm ap")]
        public bool AllowDTCMap { get; set; }

        [Required]
        [Display(Name = "Linked items")]
        public bool LinkedItems { get; set; }

        [Required]
        [Display(Name = "Negative numbers")]
        public bool NegativeNumbers { get; set; }

        [Required]
        [Display(Name = "Enforce sign")]
        public bool EnforceSign { get; set; }

        [Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; }

        [Required]
        [Display(Name = "Date created")]
        public DateTime DateCreated { get; set; }

        [Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; }

        [Required]
        [Display(Name = "Date modified")]
        public DateTime DateModified { get; set; }

        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; }


        /// <summary>
        /// Starts as an empty list in the constructor, so items can be added without a null check.
        /// </summary>
        public ICollection<TemplateItem> TemplateItem { get; set; }
        public Template Template { get; set; }
        public User CreatedByUser { get; set; }
        public User ModifiedByUser { get; set; }

        /// <summary>
        /// The default assignments match what the runtime already gives; the only non-default
        /// starting values are the timestamps, Active and the empty item list.
        /// </summary>
        public TemplateGroup()
        {
            Sequence = default(int);
            GroupCode = default(string);
            Hidden = default(bool);
            DisplayText = default(string);
            AllowDTCMap = default(bool);
            LinkedItems = default(bool);
            EnforceSign = default(bool);
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            Active = true;
            TemplateItem = new List<TemplateItem>();
        }

        public override string ToString()
        {
            long startTimestamp = TraceEnter("ToString()");

            string result;
            try
            {
                // Example: code "A1", text "Income" and Hidden true give A1: "Income", Hidden:
                // True.
                result = String.Format
                (
                    CultureInfo.InvariantCulture,
                    "{0}: \"{1}\", Hidden: {2}",
                    GroupCode,
                    DisplayText,
                    Hidden
                );
            }
            catch (Exception ex)
            {
                // Records the exception under $exception, then rethrows it.
                TraceLeave("ToString()", startTimestamp, "$exception", ex);
                throw;
            }

            TraceLeave("ToString()", startTimestamp, null, result);
            return result;
        }

        private static long TraceEnter(string methodName)
        {
            // Returns 0 without a timestamp when tracing is off for this method.
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            if (!Log.ShouldTrace(methodName, traceConfig, null, null))
            {
                return 0;
            }

            Log.TraceEnter(methodName, traceConfig, null, null);
            return Stopwatch.GetTimestamp();
        }

        private static void TraceLeave(string methodName, long startTimestamp, string name, object value)
        {
            // The leave check runs on its own with the result attached, whatever TraceEnter
            // returned.
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            string[] names = { name };
            object[] values = { value };
            if (Log.ShouldTrace(methodName, traceConfig, names, values))
            {
                Log.TraceLeave(methodName, traceConfig, startTimestamp, Stopwatch.GetTimestamp(), names, values);
            }
        }
    }
}
