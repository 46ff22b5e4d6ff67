/*
 * Holds one stored update package: its version label, description, file name and file bytes, plus
 * creation and modification times and an active flag. Its size for the cache is the length of the
 * file content alone.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model.Entities
{
    public class Update : Cache.ICacheable
    {
        /// <summary>
        /// Both timestamps come from separate local-time DateTime.Now reads, so they can differ by
        /// a tick, and a new package starts active.
        /// </summary>
        public Update()
        {
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
        }
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Update ID")]
        public int UpdateID { get; set; }
        [MaxLength(50), StringLength(50), Required(AllowEmptyStrings = true)]
        [Display(Name = "Version")]
        public string Version { get; set; }
        [MaxLength(200), StringLength(200)]
        [Display(Name = "Description")]
        public string Description { get; set; }
        [MaxLength(2048), StringLength(2048), Required(AllowEmptyStrings = true)]
        [Display(Name = "File name")]
        public string FileName { get; set; }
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

        public long GetCacheByteSize()
        {
            // Only the payload bytes are counted, not the strings; if UpdateFile is null this
            // throws NullReferenceException.
            return UpdateFile.Length;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}: {1}", Version, FileName);
        }
    }

}
