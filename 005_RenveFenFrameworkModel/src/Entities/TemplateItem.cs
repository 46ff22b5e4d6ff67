/*
 * TemplateItem entity: one row inside a TemplateGroup, with display text, optional codes and a
 * sequence. It may point at another TemplateItem through the nullable LinkedTemplateItemID and its
 * navigation TemplateItem_LinkedTemplateItemID, and it also holds its own collection of
 * TemplateItem in TemplateItem1. The constructor sets sequence 0, active, current timestamps and
 * an empty TemplateItem1 list. ToString formats the sequence and display text with the invariant
 * culture inside a trace wrapper. That wrapper logs entry, timing and either the result or the
 * thrown exception before rethrowing it.
 */
namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Diagnostics; using RenveFen.Tracer.Serilog.Adapters;

    public class TemplateItem : ModifiedFieldsWithActiveBaseObject
    {
        private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(TemplateItem));

        /// <summary>
        /// Default constructor
        /// </summary>
        public TemplateItem()
        {
            Sequence = 0;
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
            // An empty collection here means code walking TemplateItem1 never meets null on a
            // newly built item.
            this.TemplateItem1 = new List<TemplateItem>();
        }

        /// <summary>
        /// Gets or sets the template item ID
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Template item ID")]
        public int TemplateItemID { get; set; }

        /// <summary>
        /// Gets or sets the template group ID
        /// </summary>
        [Required]
        [Display(Name = "Template group ID")]
        public int TemplateGroupID { get; set; }

        /// <summary>
        /// Gets or sets the linked template item ID
        /// </summary>
        [Display(Name = "Linked template item ID")]
        public Nullable<int> LinkedTemplateItemID { get; set; }

        /// <summary>
        /// Gets or sets the display text
        /// </summary>
        [MaxLength(300)]
        [StringLength(300)]
        [Required (AllowEmptyStrings = true)]
        [Display(Name = "Display text")]
        public string DisplayText { get; set; }

        /// <summary>
        /// TemplateItemCode and InitExclusionCode carry no Required or length attributes, unlike
        /// DisplayText, so they may be null and have no size limit here.
        /// </summary>
        [Display(Name = "Template item code")]
        public string TemplateItemCode { get; set; }

        [Display(Name = "Init exclusion code")]
        public string InitExclusionCode { get; set; }

        /// <summary>
        /// Gets or sets the sequence
        /// </summary>
        [Required]
        [Display(Name = "Sequence")]
        public int Sequence { get; set; }

        /// <summary>
        /// Gets or sets the template item 1
        /// </summary>
        public ICollection<TemplateItem> TemplateItem1 { get; set; }
        /// <summary>
        /// Gets or sets the template group
        /// </summary>
        public TemplateGroup TemplateGroup { get; set; }
        /// <summary>
        /// Gets or sets the linked template item
        /// </summary>
        public TemplateItem TemplateItem_LinkedTemplateItemID { get; set; }

        public override string ToString()
        {
            var traceProperties = new[] { Tuple.Create("traceLevel", "1") };
            long stopwatch = 0;
            // ShouldTrace decides on each call whether TraceEnter runs and whether a start
            // timestamp is taken.
            if (logger.ShouldTrace("ToString()", traceProperties, null, null))
            {
                logger.TraceEnter("ToString()", traceProperties, null, null);
                stopwatch = Stopwatch.GetTimestamp();
            }
            string result;
            try
            {
                // For example, Sequence 3 and DisplayText "Rent" give "3: Rent"; a null
                // DisplayText gives "3: ".
                result= string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}: {1}",
 Sequence, DisplayText
);
            }
            catch (Exception ex)
            {
                var exceptionNames = new[] { "$exception" };
                var exceptionValues = new object[] { ex };
                // The exception travels under the name "$exception" so the trace can tell it apart
                // from a normal result.
                if (logger.ShouldTrace("ToString()", traceProperties, exceptionNames, exceptionValues))
                {
                    logger.TraceLeave("ToString()", traceProperties, stopwatch, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                // The rethrow keeps the original stack trace, so ToString does not hide formatting
                // failures from the caller.
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            // This check is made separately from the entry check. A leave can therefore be logged
            // without a matching enter, and stopwatch is then still 0.
            if (logger.ShouldTrace("ToString()", traceProperties, resultNames, resultValues))
            {
                logger.TraceLeave("ToString()", traceProperties, stopwatch, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }
    }
}
