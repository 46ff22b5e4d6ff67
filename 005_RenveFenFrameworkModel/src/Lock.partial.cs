/*
 * Maps the Lock entity onto tbl_Lock. Each row pairs a calculation type and an item ID with an
 * instance GUID, a lock time and screen references. The key is a GUID generated by the database.
 * Like the other audited tables, it has required creator and modifier users with no cascade on
 * delete.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model    
{
    public class LockConfiguration : EntityTypeConfiguration<Lock>
    {
        public LockConfiguration()
            : this("dbo")
        {
        }
    
        public LockConfiguration(string schema)
        {
            // Uses the schema passed in, which is "dbo" through the parameterless constructor.
            ToTable("tbl_Lock", schema);
            HasKey(x => x.LockID);
            // For a uniqueidentifier, Identity means the database supplies the GUID, and EF reads
            // it back after the insert instead of sending one.
            Property(x => x.LockID).HasColumnName("LockID").HasColumnType("uniqueidentifier").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CalculationType).HasColumnName("CalculationType").HasColumnType("nvarchar").IsRequired().HasMaxLength(50);
            // ItemID is bigint, so the entity property is a 64-bit long.
            Property(x => x.ItemID).HasColumnName("ItemID").HasColumnType("bigint").IsRequired();
            Property(x => x.InstanceID).HasColumnName("InstanceID").HasColumnType("uniqueidentifier").IsRequired();
            Property(x => x.LockTime).HasColumnName("LockTime").HasColumnType("datetime").IsRequired();
            // ScreenReferences allows up to 3000 nvarchar characters.
            Property(x => x.ScreenReferences).HasColumnName("ScreenReferences").HasColumnType("nvarchar").IsRequired().HasMaxLength(3000);
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();

            // Foreign keys
            HasRequired(a => a.CreatedByUser).WithMany(b => b.Lock_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // FK_Lock_CreatedByUser
            // Cascade is off, so a user that is still named here as creator or modifier cannot be
            // deleted until these rows change.
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.Lock_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // FK_Lock_ModifiedByUser
        }
    }
}
