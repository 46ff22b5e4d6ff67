/*
 * Describes one classifier row: an integer code and a name, audit fields for who created and last
 * changed it and when, a system flag and an active flag, all checked through data annotations.
 * Navigation collections reach the tree nodes and merged report links that point at it, and two
 * lookups reach the creating and modifying users. The constructor fills in defaults, so a new
 * instance is active, not a system classifier, stamped with the current local time and holding
 * empty collections. ToString renders the code and name inside trace enter and leave calls on a
 * shared logger, which record the result, or the exception before it is rethrown.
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
    public class Classifier 
    {
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Classifier ID")]
        public int ClassifierID { get; set; } // ClassifierID (Primary key)

        [Required]
        [Display(Name = "Code")]
        public int Code { get; set; } // Code

        /// <summary>
        /// A null name fails validation but an empty string passes, and both length attributes cap
        /// the name at 500 characters.
        /// </summary>
        [MaxLength(500)]
        [StringLength(500)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Classifier name")]
        public string ClassifierName { get; set; } // ClassifierName (length: 500)

        [Required]
        [Display(Name = "Is system classifier")]
        public bool IsSystemClassifier { get; set; } // IsSystemClassifier

        /// <summary>
        /// The constructor does not set either user ID, so both stay 0 until they are assigned.
        /// </summary>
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
        public ICollection<MergedReportClassifier> MergedReportClassifier { get; set; }

        // Lookup
        public User CreatedByUser { get; set; }

        public User ModifiedByUser { get; set; }

        public Classifier()
        {
            IsSystemClassifier = (bool)false;
            // Each timestamp reads DateTime.Now separately, in local time, so the two values can
            // differ slightly.
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            Active = (bool)true;
            ClassifierTree = new List<ClassifierTree>();
            MergedReportClassifier = new List<MergedReportClassifier>();
        }
        #region ToString override

        private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(Classifier));

        public override string ToString()
        {
            var traceConfig = new[] { Tuple.Create("traceLevel", "1") };
            // This stays 0 when entry tracing is off, and TraceLeave then gets 0 as the start if
            // the exit check passes.
            long startTimestamp = 0;
            if (log.ShouldTrace("ToString()", traceConfig, null, null))
            {
                log.TraceEnter("ToString()", traceConfig, null, null);
                startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }

            string result;
            try
            {
                // Code 12 with the name Fuel gives "12: Fuel", and a null name gives "12: ".
                result = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}: {1}", Code, ClassifierName);
            }
            catch (Exception ex)
            {
                var errorNames = new[] { "$exception" };
                var errorValues = new object[] { ex };
                if (log.ShouldTrace("ToString()", traceConfig, errorNames, errorValues))
                {
                    log.TraceLeave("ToString()", traceConfig, startTimestamp, System.Diagnostics.Stopwatch.GetTimestamp(), errorNames, errorValues);
                }
                // Rethrows the original exception with its stack trace once the failure has been
                // traced.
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
