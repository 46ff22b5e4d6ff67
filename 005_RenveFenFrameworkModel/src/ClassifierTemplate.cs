/*
 * Describes a named classifier template with audit fields and an active flag, checked through data
 * annotations. It links to the tree nodes built under it and to companies, and looks up the users
 * who created and last changed it. The constructor marks a new template active, stamps both dates
 * with the current local time and starts with empty collections, leaving the user IDs at 0.
 * ToString returns the template name through the same traced enter, leave and rethrow pattern that
 * Classifier uses.
 */
using System;
using System.Collections.Generic;
using RenveFen.Utilities.TypeForwarded;
using RenveFen.Tracer.Serilog.Adapters;
using System.Web;
using System.Data.Entity.Core.Objects.DataClasses;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace RenveFen.Framework.Model
{
    public class ClassifierTemplate 
    {
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Classifier template ID")]
        public int ClassifierTemplateID { get; set; } // ClassifierTemplateID (Primary key)

        /// <summary>
        /// A null name fails validation while an empty string passes, and the name is capped at 200
        /// characters.
        /// </summary>
        [MaxLength(200)]
        [StringLength(200)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Template name")]
        public string TemplateName { get; set; } // TemplateName (length: 200)

        [Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; } // CreatedByUserID

        [Required]
        [Display(Name = "Date created")]
        public DateTime DateCreated { get; set; } // DateCreated

        [Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; } // ModifiedByUserID

        [Required]
        [Display(Name = "Date modified")]
        public DateTime DateModified { get; set; } // DateModified

        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; } // Active

        // One to many
        public ICollection<ClassifierTree> ClassifierTree { get; set; }
        public ICollection<Company> Company { get; set; }

        // Lookup
        public User CreatedByUser { get; set; }

        public User ModifiedByUser { get; set; }

        public ClassifierTemplate()
        {
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            Active = (bool)true;
            // Empty lists let callers add related nodes and companies without null checks.
            ClassifierTree = new List<ClassifierTree>();
            Company = new List<Company>();
        }
        #region ToString override

        /// <summary>
        /// One logger instance serves every template through this static field.
        /// </summary>
        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(ClassifierTemplate));

        public override string ToString()
        {
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            long startTimestamp = 0;
            // Entry tracing and timing happen only when the logger allows them; otherwise
            // startTimestamp stays 0.
            if (log.ShouldTrace("ToString()", traceConfig, null, null))
            {
                log.TraceEnter("ToString()", traceConfig, null, null);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            string result;
            try
            {
                // A TemplateName of Standard yields "Standard", and a null name yields an empty
                // string rather than null.
                result = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}", TemplateName);
            }
            catch (Exception ex)
            {
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { ex };
                if (log.ShouldTrace("ToString()", traceConfig, errorNames, errorValues))
                {
                    log.TraceLeave("ToString()", traceConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), errorNames, errorValues);
                }
                // Rethrows after tracing, so callers see the original exception and its stack
                // trace.
                throw;
            }

            var returnNames = new string[] { null };
            var returnValues = new object[] { result };
            if (log.ShouldTrace("ToString()", traceConfig, returnNames, returnValues))
            {
                log.TraceLeave("ToString()", traceConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), returnNames, returnValues);
            }
            return result;
        }

        #endregion
    }
}
