/*
 * Models one line item within a TemplateGroup, with display text, a sequence, an optional link to
 * another TemplateItem and audit fields. Besides the group navigation it has two navigations of
 * its own type: TemplateItem_LinkedTemplateItemID for the single linked item and the collection
 * TemplateItem1. The constructor stamps local times, marks the item active and starts
 * TemplateItem1 empty. ToString prints the sequence and the text under the shared enter and leave
 * tracing.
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
    public class TemplateItem
    {
        private static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(TemplateItem));

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Template item ID")]
        public int TemplateItemID { get; set; }

        /// <summary>
        /// Key of the owning TemplateGroup, paired by naming convention with the TemplateGroup
        /// navigation property.
        /// </summary>
        [Required]
        [Display(Name = "Template group ID")]
        public int TemplateGroupID { get; set; }

        /// <summary>
        /// Null means the item links to no other item.
        /// </summary>
        [Display(Name = "Linked template item ID")]
        public int? LinkedTemplateItemID { get; set; }

        /// <summary>
        /// Not set in the constructor, so it starts null, which Required rejects even with
        /// AllowEmptyStrings; set it, even to an empty string, before validating.
        /// </summary>
        [MaxLength(300)]
        [StringLength(300)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Display text")]
        public string DisplayText { get; set; }

        [Required]
        [Display(Name = "Sequence")]
        public int Sequence { get; set; }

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
        /// Starts empty in the constructor so entries can be added without a null check.
        /// </summary>
        public ICollection<TemplateItem> TemplateItem1 { get; set; }
        public TemplateGroup TemplateGroup { get; set; }
        public TemplateItem TemplateItem_LinkedTemplateItemID { get; set; }
        public User CreatedByUser { get; set; }
        public User ModifiedByUser { get; set; }

        public TemplateItem()
        {
            // Defaults to 0, so items created without a sequence share that value.
            Sequence = default(int);
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            Active = true;
            TemplateItem1 = new List<TemplateItem>();
        }

        public override string ToString()
        {
            long startTimestamp = TraceEnter("ToString()");

            string result;
            try
            {
                // Example: Sequence 3 and text "Salary" give "3: Salary"; the integer is formatted
                // with the invariant culture.
                result = String.Format
                (
                    CultureInfo.InvariantCulture,
                    "{0}: {1}",
                    Sequence,
                    DisplayText
                );
            }
            catch (Exception ex)
            {
                // Records the exception under $exception, then rethrows it with its stack intact.
                TraceLeave("ToString()", startTimestamp, "$exception", ex);
                throw;
            }

            TraceLeave("ToString()", startTimestamp, null, result);
            return result;
        }

        private static long TraceEnter(string methodName)
        {
            // A return of 0 signals that entry tracing was off and no clock reading was taken.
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
            // Decided again with the result attached, so a leave record may be written even when
            // TraceEnter returned 0.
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
