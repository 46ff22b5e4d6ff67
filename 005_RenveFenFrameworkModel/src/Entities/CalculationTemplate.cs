/*
 * Defines a company's calculation template, which owns a collection of calculation groups and may
 * be tied to a controlled foreign company. The constructor makes it unhidden, active and
 * date-stamped, with an empty group list. CalculationGroupsForTemplate reads a filtered copy of
 * that list, and ToString formats the name and hidden flag while reporting the call to the tracing
 * logger.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model.Entities
{
    public class CalculationTemplate : ModifiedFieldsWithActiveBaseObject
    {
        private static readonly LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(CalculationTemplate));

        /// <summary>
        /// Hidden starts false until a caller changes it.
        /// </summary>
        public CalculationTemplate()
        {

            //Initialize empty object variables
            Hidden = false;
            DateCreated = DateTime.Now; DateModified = DateTime.Now;
            Active = true;
            // The empty list keeps CalculationGroupsForTemplate from failing on a new template.
            this.CalculationGroup = new List<CalculationGroup>();
        }

        [Key]
        [Column(Order = 1)]
        [Required(AllowEmptyStrings = false)][Display(Name = "Calculation template ID")]
        public int CalculationTemplateID { get; set; }

        [Required(AllowEmptyStrings = false)][Display(Name = "Company ID")]
        public int CompanyID { get; set; }

        /// <summary>
        /// Null fails validation and an empty string passes; at most 300 characters.
        /// </summary>
        [Display(Name = "Template name")]
        [MaxLength(300)]
        [StringLength(300)]
        [Required(AllowEmptyStrings = true)]
        public string TemplateName { get; set; }

        [Required(AllowEmptyStrings = false)][Display(Name = "Hidden")]
        public bool Hidden { get; set; }

        /// <summary>
        /// Nullable key for ControlledForeignCompany; null means the template is tied to none.
        /// </summary>
        [Display(Name = "Controlled foreign company ID")]
        public int? ControlledForeignCompanyId { get; set; }
        /// <summary>
        /// "L" for a template copied into the company from another company.
        /// </summary>
        [Display(Name = "Template state")]
        public string TemplateState { get; set; }


        public ICollection<CalculationGroup> CalculationGroup { get; set; }

        public Company Company { get; set; }

        public ControlledForeignCompany ControlledForeignCompany { get; set; }

        /// <summary>
        /// Builds a new list on each read, holding only the groups whose ForTemplate is true. A
        /// list already returned does not reflect later changes to CalculationGroup, and the getter
        /// needs CalculationGroup to be non-null.
        /// </summary>
        public IReadOnlyList<CalculationGroup> CalculationGroupsForTemplate
        {
            get
            {
                return CalculationGroup.Where(x => x.ForTemplate).ToList();
            }
        }

        /// <summary>
        /// TemplateName "Base" with Hidden false gives "Base, Hidden: False"; the bool prints as
        /// True or False.
        /// </summary>
        public override string ToString()
        {
            Tuple<string, string>[] traceConfig = { Tuple.Create("traceLevel", "1") };
            long id = 0;

            if (log.ShouldTrace("ToString()", traceConfig, null, null))
            {
                log.TraceEnter("ToString()", traceConfig, null, null);
                id = Stopwatch.GetTimestamp();
            }

            string result;

            try
            {
                result = string.Format(CultureInfo.InvariantCulture, "{0}, Hidden: {1}", TemplateName, Hidden);
            }
            catch (Exception exception)
            {
                string[] exceptionNames = { "$exception" };
                object[] exceptionValues = { exception };

                if (log.ShouldTrace("ToString()", traceConfig, exceptionNames, exceptionValues))
                    log.TraceLeave("ToString()", traceConfig, id, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);

                throw;
            }

            string[] resultNames = { null };
            object[] resultValues = { result };

            if (log.ShouldTrace("ToString()", traceConfig, resultNames, resultValues))
                log.TraceLeave("ToString()", traceConfig, id, Stopwatch.GetTimestamp(), resultNames, resultValues);

            return result;
        }
    }
}
