/*
 * Page settings for one path and user pair, with its own Guid key generated for each instance.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    public class aspnet_PersonalizationPerUser
    {
        [Required]
        [Column( Order =1)]
        [Key]
        public Guid Id { get; set; } = Guid.NewGuid();
        
        /// <summary>
        /// Both links are nullable, so a row may exist with neither a path nor a user set.
        /// </summary>
        public Nullable<Guid> PathId { get; set; }
        
        public Nullable<Guid> UserId { get; set; }
        
        /// <summary>
        /// Required rejects only null; an empty array passes.
        /// </summary>
        [MaxLength(2147483647)]
        [Required]
        public byte[] PageSettings { get; set; }
        
        [Required]
        public DateTime LastUpdatedDate { get; set; }

        public aspnet_Path aspnet_Path { get; set; }

        public aspnet_Users aspnet_User { get; set; }
    }
}
