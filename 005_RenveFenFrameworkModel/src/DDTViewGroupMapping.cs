/*
 * Defines the DDTViewGroupMapping entity and its Entity Framework 6 mapping to
 * tbl_DDTViewGroupMapping; each row links one DDTView to one Group. Both links are required and
 * neither cascades, so deleting a DDTView or a Group does not delete the mapping rows that point
 * at it.
 */
namespace RenveFen.Framework.Model
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class DDTViewGroupMapping
    {
        /// <summary>
        /// These attributes repeat the key set in DDTViewGroupMappingConfiguration. Column(Order=1)
        /// only matters for composite keys, and this key is a single column.
        /// </summary>
        [Key]
        [Column(Order=1)]
        [Required]
        [Display(Name = "Ddtv iew group mapping ID")]
        public int DDTViewGroupMappingId { get; set; } // DDTViewGroupMappingId (Primary key)

        [Required]
        [Display(Name = "Ddtv iew ID")]
        public int DDTViewId { get; set; } // DDTViewId

        [Required]
        [Display(Name = "Group ID")]
        public int GroupId { get; set; } // GroupId


        // Foreign keys

        /// <summary>
        /// Parent DDTView pointed by [tbl_DDTViewGroupMapping].([DDTViewId]) (FK_DDTViewGroupMapping_DDTView)
        /// </summary>
        public DDTView DDTView { get; set; } // FK_DDTViewGroupMapping_DDTView

        /// <summary>
        /// Parent Group pointed by [tbl_DDTViewGroupMapping].([GroupId]) (FK_DDTViewGroupMapping_Group)
        /// </summary>
        public Group Group { get; set; } // FK_DDTViewGroupMapping_Group

        /// <summary>
        /// Sets nothing, so DDTView and Group stay null until they are assigned or loaded.
        /// </summary>
        public DDTViewGroupMapping()
        {
        }
    }
    // DDTViewGroupMapping

    public class DDTViewGroupMappingConfiguration : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<DDTViewGroupMapping>
    {
        public DDTViewGroupMappingConfiguration()
            : this("dbo")
        {
        }

        public DDTViewGroupMappingConfiguration(string schema)
        {
            ToTable("tbl_DDTViewGroupMapping", schema);
            HasKey(x => x.DDTViewGroupMappingId);
            // The database generates the key on insert, so a new row keeps DDTViewGroupMappingId
            // at zero until SaveChanges reads the generated value back.
            Property(x => x.DDTViewGroupMappingId).HasColumnName("DDTViewGroupMappingId").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.DDTViewId).HasColumnName("DDTViewId").HasColumnType("int").IsRequired();
            Property(x => x.GroupId).HasColumnName("GroupId").HasColumnType("int").IsRequired();

            // Foreign keys
            HasRequired(a => a.DDTView).WithMany(b => b.DDTViewGroupMapping).HasForeignKey(c => c.DDTViewId).WillCascadeOnDelete(false); // FK_DDTViewGroupMapping_DDTView
            HasRequired(a => a.Group).WithMany(b => b.DDTViewGroupMapping).HasForeignKey(c => c.GroupId).WillCascadeOnDelete(false); // FK_DDTViewGroupMapping_Group
        }
    }
    // DDTViewGroupMapping
}
