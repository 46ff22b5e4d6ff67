/*
 * Describes a named template that owns a collection of TemplateGroup rows, with a hidden flag and
 * audit fields. The constructor stamps local creation and modification times, marks the template
 * active and gives it an empty group list. ToString prints the name and the hidden flag, wrapped
 * in the same enter and leave tracing used by the other model classes, with the static Log
 * deciding whether each step is written.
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
    public class Template
    {
        private static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(Template));

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Template ID")]
        public int TemplateID { get; set; }

        /// <summary>
        /// Both limits are 50. The constructor leaves the name null, which Required rejects even
        /// with AllowEmptyStrings, so a name must be set before validation passes; an empty string
        /// is enough.
        /// </summary>
        [MaxLength(50)]
        [StringLength(50)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Template name")]
        public string TemplateName { get; set; }

        [Required]
        [Display(Name = "Hidden")]
        public bool Hidden { get; set; }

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
        /// Starts as an empty list in the constructor, so groups can be added without a null check.
        /// </summary>
        public ICollection<TemplateGroup> TemplateGroup { get; set; }
        public User CreatedByUser { get; set; }
        public User ModifiedByUser { get; set; }

        public Template()
        {
            TemplateName = default(string);
            Hidden = default(bool);
            // Local time from two separate calls, so the created and modified stamps can differ
            // slightly.
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            Active = true;
            TemplateGroup = new List<TemplateGroup>();
        }

        public override string ToString()
        {
            long startTimestamp = TraceEnter("ToString()");

            string result;
            try
            {
                // Example: name "Main" with Hidden false gives "Main, Hidden: False"; a null name
                // prints as nothing before the comma.
                result = String.Format
                (
                    CultureInfo.InvariantCulture,
                    "{0}, Hidden: {1}",
                    TemplateName,
                    Hidden
                );
            }
            catch (Exception ex)
            {
                // Records the exception under $exception, then rethrows it unchanged.
                TraceLeave("ToString()", startTimestamp, "$exception", ex);
                throw;
            }

            TraceLeave("ToString()", startTimestamp, null, result);
            return result;
        }

        private static long TraceEnter(string methodName)
        {
            // A return of 0 means tracing was off and no clock reading was taken.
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
            // The leave record is decided again with the result attached, independently of what
            // TraceEnter returned.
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
