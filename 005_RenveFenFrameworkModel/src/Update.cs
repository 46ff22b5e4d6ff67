/*
 * Stores an update package as a versioned record whose binary file is held in UpdateFile, with a
 * file name, a description and timestamps. It implements ICacheable so a cache can size each
 * entry, and GetCacheByteSize reports the payload length for that. The constructor leaves the text
 * fields and the file null, stamps local times and marks the record active, so the file must be
 * assigned before validation passes or the size is read. ToString and GetCacheByteSize both run
 * through the static Log's enter and leave tracing.
 */
using System;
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
using RenveFen.Framework.Cache;

namespace RenveFen.Framework.Model
{
    public class Update : ICacheable
    {
        private static LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(Update));

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Update ID")]
        public int UpdateID { get; set; }

        /// <summary>
        /// Free text up to 50 characters; Required rejects the constructor's null even with
        /// AllowEmptyStrings.
        /// </summary>
        [MaxLength(50)]
        [StringLength(50)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Version")]
        public string Version { get; set; }

        [MaxLength(200)]
        [StringLength(200)]
        [Display(Name = "Description")]
        public string Description { get; set; }

        /// <summary>
        /// Both limits are 2048; keep them equal so the column size and validation agree.
        /// </summary>
        [MaxLength(2048)]
        [StringLength(2048)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "File name")]
        public string FileName { get; set; }

        /// <summary>
        /// Required fails on the null the constructor assigns, so a file must be set before the
        /// entity validates.
        /// </summary>
        [Required]
        [Display(Name = "Update file")]
        public byte[] UpdateFile { get; set; }

        [Required]
        [Display(Name = "Date created")]
        public DateTime DateCreated { get; set; }

        [Required]
        [Display(Name = "Date modified")]
        public DateTime DateModified { get; set; }

        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; }

        public Update()
        {
            Version = default(string);
            Description = default(string);
            FileName = default(string);
            UpdateFile = default(byte[]);
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            Active = true;
        }

        public override string ToString()
        {
            long startTimestamp = TraceEnter("ToString()");

            string result;
            try
            {
                // Example: Version "1.2" and FileName "setup.zip" give "1.2: setup.zip"; null
                // fields print as empty text.
                result = String.Format
                (
                    CultureInfo.InvariantCulture,
                    "{0}: {1}",
                    Version,
                    FileName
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

        public long GetCacheByteSize()
        {
            long startTimestamp = TraceEnter("GetCacheByteSize()");

            long result;
            try
            {
                // Counts only the file bytes; the text fields are not included. Example: a
                // 2048-byte file gives 2048. A null UpdateFile throws NullReferenceException here,
                // which is traced and then rethrown.
                result = UpdateFile.Length;
            }
            catch (Exception ex)
            {
                TraceLeave("GetCacheByteSize()", startTimestamp, "$exception", ex);
                throw;
            }

            TraceLeave("GetCacheByteSize()", startTimestamp, null, result);
            return result;
        }

        private static long TraceEnter(string methodName)
        {
            // Returns 0 without reading the clock when tracing is off for the method.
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
            // The leave check runs independently with the result or exception attached.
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
