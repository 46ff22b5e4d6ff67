/*
 * Defines the stored record for one file attached to a task message, holding its bytes, name, size
 * and two timestamps, and linked to its TaskMessage through TaskMessageID. The constructor gives
 * each new instance its own key and stamps every date field from the local clock. A caller can
 * then save it once the message, sequence, name and bytes are set.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class TaskMessageAttachment : ModifiedFieldsWithActiveBaseObject
    {
        public TaskMessageAttachment()
        {
            // The key is made on the client, so the attachment can be referred to before it is
            // saved; a row loaded from the database overwrites it.
            TaskMessageAttachmentID = Guid.NewGuid();
            CreationDate = DateTime.Now;
            ModificationDate = DateTime.Now;
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
        }
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Task message attachment ID")]
        public System.Guid TaskMessageAttachmentID { get; set; }
        [Required]
        [Display(Name = "Task message ID")]
        public System.Guid TaskMessageID { get; set; }
        [Required]
        [Display(Name = "Sequence")]
        public int Sequence { get; set; }
        [MaxLength(2048)]
        [StringLength(2048)]
        [Required(AllowEmptyStrings = true)]
        [Display(Name = "Name")]
        public string Name { get; set; }
        [Required]
        [Display(Name = "Size")]
        public long Size { get; set; }
        [Required]
        [Display(Name = "Creation date")]
        public System.DateTime CreationDate { get; set; }
        [Required]
        [Display(Name = "Modification date")]
        public System.DateTime ModificationDate { get; set; }
        [Required]
        [Display(Name = "Attachment")]
        public byte[] Attachment { get; set; }

        public TaskMessage TaskMessage { get; set; }
    }
}
