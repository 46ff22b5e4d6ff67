/*
 * Template entity: a named template with a Hidden flag that owns a collection of TemplateGroup
 * rows. The constructor gives a new instance its defaults: visible, active, timestamped now, and
 * an empty group list. ToString renders the name and Hidden flag with the invariant culture and
 * wraps that in the same trace pattern: a guarded TraceEnter, a TraceLeave carrying the exception
 * before it is rethrown, or a TraceLeave carrying the result.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Diagnostics; using RenveFen.Tracer.Serilog.Adapters;
    public class Template : ModifiedFieldsWithActiveBaseObject
    {
        private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(Template));

        /// <summary>
        /// Default constructor
        /// </summary>
        public Template()
        {
            Hidden = false;
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
            // Starting with an empty list lets callers add groups at once, without a null check.
            this.TemplateGroup = new List<TemplateGroup>();
        }

        /// <summary>
        /// Gets or sets the template ID
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Template ID")]
        public int TemplateID { get; set; }

        /// <summary>
        /// Gets or sets the template name
        /// </summary>
        [MaxLength(50)]
        [StringLength(50)]
        [Required (AllowEmptyStrings = true)]
        [Display(Name = "Template name")]
        public string TemplateName { get; set; }

        /// <summary>
        /// Gets or sets the hidden flag
        /// </summary>
        [Required]
        [Display(Name = "Hidden")]
        public bool Hidden { get; set; }

        /// <summary>
        /// Gets or sets the template group
        /// </summary>
        public ICollection<TemplateGroup> TemplateGroup { get; set; }

        public override string ToString()
        {
            var traceProperties = new[] { Tuple.Create("traceLevel", "1") };
            long stopwatch = 0;
            // When tracing is off here, stopwatch stays 0, and any later TraceLeave receives 0 as
            // its start.
            if (logger.ShouldTrace("ToString()", traceProperties, null, null))
            {
                logger.TraceEnter("ToString()", traceProperties, null, null);
                stopwatch = Stopwatch.GetTimestamp();
            }
            string result;
            try
            {
                // For example, TemplateName "Base" with Hidden false gives "Base, Hidden: False";
                // a null TemplateName formats as an empty string.
                result= string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}, Hidden: {1}",
 TemplateName, Hidden
);
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                if (logger.ShouldTrace("ToString()", traceProperties, exceptionNames, exceptionValues))
                {
                    logger.TraceLeave("ToString()", traceProperties, stopwatch, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                // A bare throw keeps the original stack trace, so the caller sees the formatting
                // failure unchanged after it has been traced.
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            // The leave check is made separately from the entry check, so a leave can be traced
            // without an enter; stopwatch is then still 0.
            if (logger.ShouldTrace("ToString()", traceProperties, resultNames, resultValues))
            {
                logger.TraceLeave("ToString()", traceProperties, stopwatch, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }
    }
}
