/*
 * Holds a journal template: a short code, a description, DR and CR display texts, and audit user
 * IDs and timestamps with references to the creating and modifying users. The constructor stamps
 * both timestamps with local time and marks the record active. ToString builds a one-line summary
 * of the three texts with the invariant culture. It is wrapped in the same enter and leave trace
 * calls on a static per-type logger, which also reports any exception and rethrows it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics;
using System.Globalization;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    public class JournalTemplate
    {

        #region Constructors

        public JournalTemplate()
        {
            // These are two separate reads of DateTime.Now, so DateCreated and DateModified may
            // differ slightly. The user IDs are left at 0 for the caller to set.
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            Active = true;
        }

        #endregion


        #region Public Methods

        public override string ToString()
        {
            long startTimestamp = 0;
            // When this check declines, startTimestamp stays 0 and is still handed to the leave
            // calls.
            if (logger.ShouldTrace("ToString()", new[] { Tuple.Create("traceLevel", "1") }, null, null))
            {
                logger.TraceEnter("ToString()", new[] { Tuple.Create("traceLevel", "1") }, null, null);
                startTimestamp = Stopwatch.GetTimestamp();
            }

            string result;
            try
            {
                // Each value is wrapped in double quotes. Example: Description "Accrual",
                // DRDisplayText "Cost" and CRDisplayText "Bank" give "Accrual", DR: "Cost", CR:
                // "Bank", with the quotes included. A null text formats as a pair of empty quotes.
                result = string.Format(CultureInfo.InvariantCulture, "\"{0}\", DR: \"{1}\", CR: \"{2}\"", Description, this.DRDisplayText, this.CRDisplayText);
            }
            catch (Exception exception)
            {
                // Reports the exception under "$exception" before the bare throw rethrows it with
                // its stack trace intact.
                string[] failureNames = { "$exception" };
                object[] failureValues = { exception };
                Tuple<string, string>[] failureConfig = { Tuple.Create("traceLevel", "1") };
                if (logger.ShouldTrace("ToString()", failureConfig, failureNames, failureValues))
                {
                    logger.TraceLeave("ToString()", failureConfig, startTimestamp, Stopwatch.GetTimestamp(), failureNames, failureValues);
                }
                throw;
            }

            // A null name tags the value as the method's result.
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
        [Display(Name = "Journal template ID")]
        public int JournalTemplateID { get; set; }

        /// <summary>
        /// Code is capped at 50 characters. Like the three 300-character text fields below, it may
        /// be empty under validation but not null.
        /// </summary>
        [MaxLength(50)]
        [StringLength(50)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Code")]
        public string Code { get; set; }

        [MaxLength(300)]
        [StringLength(300)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Description")]
        public string Description { get; set; }

        [MaxLength(300)]
        [StringLength(300)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Drd isplay text")]
        public string DRDisplayText { get; set; }

        [MaxLength(300)]
        [StringLength(300)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Crd isplay text")]
        public string CRDisplayText { get; set; }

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

        #endregion


        #region Navigation Properties

        public User CreatedByUser { get; set; }
        public User ModifiedByUser { get; set; }

        #endregion
        /// <summary>
        /// Static, so one logger serves every JournalTemplate instance.
        /// </summary>
        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(JournalTemplate));
    }
}
