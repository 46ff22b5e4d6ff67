namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Diagnostics; using RenveFen.Tracer.Serilog.Adapters;

    /// <summary>
    /// Group within a template, tied to it by TemplateID. It carries display and editing flags and
    /// owns its items.
    /// </summary>
    public class TemplateGroup : ModifiedFieldsWithActiveBaseObject
    {
        private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(TemplateGroup));

        /// <summary>
        /// Default constructor
        /// </summary>
        public TemplateGroup()
        {
            // Explicit defaults document the starting state. AllowChildren, AllowEdit,
            // AllowSpecialIncome and NegativeNumbers are left at the bool default of false.
            Sequence = 0;
            Hidden = false;
            AllowDTCMap = false;
            LinkedItems = false;
            EnforceSign = false;
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
            // Empty item list so items can be attached before the group is saved.
            this.TemplateItem = new List<TemplateItem>();
        }

        /// <summary>
        /// Gets or sets the template group ID
        /// </summary>
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Template group ID")]
        public int TemplateGroupID { get; set; }

        /// <summary>
        /// Gets or sets the template ID
        /// </summary>
        [Required]
        [Display(Name = "Template ID")]
        public int TemplateID { get; set; }

        /// <summary>
        /// Gets or sets the sequence
        /// </summary>
        [Required]
        [Display(Name = "Sequence")]
        public int Sequence { get; set; }

        /// <summary>
        /// Gets or sets the group code
        /// </summary>
        [MaxLength(300)]
        [StringLength(300)]
        [Display(Name = "Group code")]
        public string GroupCode { get; set; }

        /// <summary>
        /// Gets or sets the hidden flag
        /// </summary>
        [Required]
        [Display(Name = "Hidden")]
        public bool Hidden { get; set; }

        /// <summary>
        /// Gets or sets the display text
        /// </summary>
        [MaxLength(300)]
        [StringLength(300)]
        [Required (AllowEmptyStrings = true)]
        [Display(Name = "Display text")]
        public string DisplayText { get; set; }

        /// <summary>
        /// Gets or sets the allow children
        /// </summary>
        [Required]
        [Display(Name = "Allow children")]
        public bool AllowChildren { get; set; }

        /// <summary>
        /// Gets or sets the allow edit
        /// </summary>
        [Required]
        [Display(Name = "Allow edit")]
        public bool AllowEdit { get; set; }

        /// <summary>
        /// Gets or sets the allow special income
        /// </summary>
        [Required]
        [Display(Name = "Allow special income")]
        public bool AllowSpecialIncome { get; set; }

        /// <summary>
        /// Gets or sets the allow dtcm ap
        /// </summary>
        [Required]
        [Display(Name = "Allow dtcm ap")]
        public bool AllowDTCMap { get; set; }

        /// <summary>
        /// Gets or sets the linked items
        /// </summary>
        [Required]
        [Display(Name = "Linked items")]
        public bool LinkedItems { get; set; }

        /// <summary>
        /// Gets or sets the negative numbers
        /// </summary>
        [Required]
        [Display(Name = "Negative numbers")]
        public bool NegativeNumbers { get; set; }

        /// <summary>
        /// Gets or sets the enforce sign
        /// </summary>
        [Required]
        [Display(Name = "Enforce sign")]
        public bool EnforceSign { get; set; }

        /// <summary>
        /// Gets or sets the template item
        /// </summary>
        public ICollection<TemplateItem> TemplateItem { get; set; }
        /// <summary>
        /// Gets or sets the template
        /// </summary>
        public Template Template { get; set; }

        /// <summary>
        /// Same trace pattern as the other entities. Formatting itself does not fail on null
        /// GroupCode or DisplayText.
        /// </summary>
        public override string ToString()
        {
            var traceProperties = new[] { Tuple.Create("traceLevel", "1") };
            long stopwatch = 0;
            if (logger.ShouldTrace("ToString()", traceProperties, null, null))
            {
                logger.TraceEnter("ToString()", traceProperties, null, null);
                stopwatch = Stopwatch.GetTimestamp();
            }
            string result;
            try
            {
                // Example: GroupCode "A1", DisplayText "Sales", Hidden false gives A1: "Sales",
                // Hidden: False.
                result= string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}: \"{1}\", Hidden: {2}",
 GroupCode, DisplayText, Hidden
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
                // Rethrow keeps the original exception after the leave trace is written.
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (logger.ShouldTrace("ToString()", traceProperties, resultNames, resultValues))
            {
                logger.TraceLeave("ToString()", traceProperties, stopwatch, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
        }
    }
}
