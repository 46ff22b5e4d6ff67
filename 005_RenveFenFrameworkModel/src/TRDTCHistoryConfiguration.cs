/*
 * Maps TRDTCHistory to table tbl_TRDTCHistory. It sets the table and identity key, then each
 * column's SQL type, nullability, length or precision, and lastly three required foreign keys: one
 * to TRDTCItem and two to User. The string lengths repeat the attribute limits on the entity
 * class, so changing a length means changing both places to keep validation and schema in step.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    public class TRDTCHistoryConfiguration : EntityTypeConfiguration<TRDTCHistory>
    {
        /// <summary>
        /// Without an argument, the table is placed in the dbo schema.
        /// </summary>
        public TRDTCHistoryConfiguration() : this("dbo") { }
        public TRDTCHistoryConfiguration(string schema)
        {
            ToTable("tbl_TRDTCHistory", schema);
            HasKey(x => new { x.TRDTCHistoryID });

            Property(x => x.TRDTCHistoryID)
                .HasColumnName("TRDTCHistoryID")
                .HasColumnType("bigint")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.TRDTCItemID)
                .HasColumnName("TRDTCItemID")
                .HasColumnType("bigint")
                .IsRequired();
            Property(x => x.Sequence)
                .HasColumnName("Sequence")
                .HasColumnType("int")
                .IsRequired();
            // nvarchar with HasMaxLength(20) becomes nvarchar(20), matching the MaxLength and
            // StringLength of 20 on the entity; a 21-character Operation fails validation before
            // it reaches the database.
            Property(x => x.Operation)
                .HasColumnName("Operation")
                .HasColumnType("nvarchar")
                .IsRequired()
                .HasMaxLength(20);
            Property(x => x.Journal)
                .HasColumnName("Journal")
                .HasColumnType("nvarchar")
                .IsRequired()
                .HasMaxLength(100);
            // All four From/To values are nullable decimal(28,9): 28 digits in all, 9 of them
            // after the point.
            Property(x => x.FromTD)
                .HasColumnName("FromTD")
                .HasColumnType("decimal")
                .IsOptional()
                .HasPrecision(28, 9);
            Property(x => x.ToTD)
                .HasColumnName("ToTD")
                .HasColumnType("decimal")
                .IsOptional()
                .HasPrecision(28, 9);
            Property(x => x.FromRate)
                .HasColumnName("FromRate")
                .HasColumnType("decimal")
                .IsOptional()
                .HasPrecision(28, 9);
            Property(x => x.ToRate)
                .HasColumnName("ToRate")
                .HasColumnType("decimal")
                .IsOptional()
                .HasPrecision(28, 9);
            Property(x => x.CreatedByUserID)
                .HasColumnName("CreatedByUserID")
                .HasColumnType("int")
                .IsRequired();
            Property(x => x.DateCreated)
                .HasColumnName("DateCreated")
                .HasColumnType("datetime")
                .IsRequired();
            Property(x => x.ModifiedByUserID)
                .HasColumnName("ModifiedByUserID")
                .HasColumnType("int")
                .IsRequired();
            Property(x => x.DateModified)
                .HasColumnName("DateModified")
                .HasColumnType("datetime")
                .IsRequired();
            Property(x => x.Active)
                .HasColumnName("Active")
                .HasColumnType("bit")
                .IsRequired();
            // Both User relationships keep cascade off; the separate collections on User tell
            // Entity Framework which foreign key belongs to which navigation.
            HasRequired(a => a.CreatedByUser)
                .WithMany(b => b.TRDTCHistory_CreatedByUserID)
                .HasForeignKey(c => new { c.CreatedByUserID })
                .WillCascadeOnDelete(false);
            HasRequired(a => a.ModifiedByUser)
                .WithMany(b => b.TRDTCHistory_ModifiedByUserID)
                .HasForeignKey(c => new { c.ModifiedByUserID })
                .WillCascadeOnDelete(false);
            // Required with cascade off: every history row needs an existing TRDTCItemID, and a
            // TRDTCItem cannot be deleted while history rows still point at it.
            HasRequired(a => a.TRDTCItem)
                .WithMany(b => b.TRDTCHistory)
                .HasForeignKey(c => new { c.TRDTCItemID })
                .WillCascadeOnDelete(false);
        }
    }
}
