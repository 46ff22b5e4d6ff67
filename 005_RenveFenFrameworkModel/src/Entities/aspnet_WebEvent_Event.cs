/*
 * Logged event record holding times, type, sequence and occurrence numbers, codes, message,
 * application and machine details, request URL, exception type and free-text details. No key is
 * generated, so EventId must be supplied by the caller.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    public class aspnet_WebEvent_Event
    {
        /// <summary>
        /// Empty text passes Required, so validation alone does not stop an empty key.
        /// </summary>
        [MaxLength(32)]
        [StringLength(32)]
        [Required(AllowEmptyStrings=true)]
        [Column( Order =1)]
        [Key]
        public string EventId { get; set; }
        
        /// <summary>
        /// EventTimeUtc and EventTime are stored separately; nothing here converts between them.
        /// </summary>
        [Required]
        public DateTime EventTimeUtc { get; set; }
        
        [Required]
        public DateTime EventTime { get; set; }
        
        [MaxLength(256)]
        [StringLength(256)]
        [Required(AllowEmptyStrings=true)]
        public string EventType { get; set; }
        
        /// <summary>
        /// Decimal rather than int, so values beyond the int range fit. EventOccurrence below is
        /// the same.
        /// </summary>
        [Required]
        public decimal EventSequence { get; set; }
        
        [Required]
        public decimal EventOccurrence { get; set; }
        
        [Required]
        public int EventCode { get; set; }
        
        [Required]
        public int EventDetailCode { get; set; }
        
        [MaxLength(1024)]
        [StringLength(1024)]
        public string Message { get; set; }
        
        [MaxLength(256)]
        [StringLength(256)]
        public string ApplicationPath { get; set; }
        
        [MaxLength(256)]
        [StringLength(256)]
        public string ApplicationVirtualPath { get; set; }
        
        [MaxLength(256)]
        [StringLength(256)]
        [Required(AllowEmptyStrings=true)]
        public string MachineName { get; set; }
        
        [MaxLength(1024)]
        [StringLength(1024)]
        public string RequestUrl { get; set; }
        
        [MaxLength(256)]
        [StringLength(256)]
        public string ExceptionType { get; set; }
        
        /// <summary>
        /// No size is given, so the largest allowed length applies.
        /// </summary>
        [MaxLength]
        public string Details { get; set; }
    }
}
