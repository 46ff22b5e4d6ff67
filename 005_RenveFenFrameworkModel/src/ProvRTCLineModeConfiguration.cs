/*
 * Tells Entity Framework 6 how ProvRTCLineMode maps onto the tbl_ProvRTCLineMode table, in "dbo"
 * unless another schema is given. It sets column names, SQL types and requiredness, makes the
 * bigint key an identity and stores LineMode as a single fixed-length Unicode character. It
 * declares one optional link to a calculation item and five required links, to the group, the two
 * users, the estimation type and the header. None of these links cascade on delete.
 */
namespace RenveFen.Framework.Model
{
    using System.Data.Entity.ModelConfiguration;
    using System.ComponentModel.DataAnnotations.Schema;

    // ProvRTCLineMode
    public class ProvRTCLineModeConfiguration : EntityTypeConfiguration<ProvRTCLineMode>
    {
        /// <summary>
        /// Delegates to the schema overload with "dbo", so one constructor holds the whole mapping.
        /// </summary>
        public ProvRTCLineModeConfiguration()
            : this("dbo")
        {
        }

        public ProvRTCLineModeConfiguration(string schema)
        {
            ToTable("tbl_ProvRTCLineMode", schema);
            HasKey(x => x.ProvRTCLineModeID);

            // The key is bigint and database-generated; Entity Framework fills it back into the
            // object after the insert.
            Property(x => x.ProvRTCLineModeID).HasColumnName("ProvRTCLineModeID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.ProvHeaderID).HasColumnName("ProvHeaderID").HasColumnType("int").IsRequired();
            Property(x => x.ProvEstimationTypeID).HasColumnName("ProvEstimationTypeID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsRequired();
            // Nullable bigint, matching the optional CalculationItem link declared below.
            Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsOptional();
            // nchar(1) with fixed length means exactly one character per row; Entity Framework
            // validation rejects a longer string on SaveChanges, and a required null is rejected
            // too.
            Property(x => x.LineMode).HasColumnName("LineMode").HasColumnType("nchar").IsRequired().IsFixedLength().HasMaxLength(1);
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();

            // HasOptional allows CalculationItemID to be null, so a line mode can belong to a
            // group without naming a single item.
            this.HasOptional(a => a.CalculationItem).WithMany(b => b.ProvRTCLineMode).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);
            this.HasRequired(a => a.CalculationGroup).WithMany(b => b.ProvRTCLineMode).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);
            // Separate inverse collections on User keep the creator and modifier relationships
            // apart.
            this.HasRequired(a => a.CreatedByUser).WithMany(b => b.ProvRTCLineMode_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            this.HasRequired(a => a.ModifiedByUser).WithMany(b => b.ProvRTCLineMode_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
            this.HasRequired(a => a.ProvEstimationType).WithMany(b => b.ProvRTCLineMode).HasForeignKey(c => c.ProvEstimationTypeID).WillCascadeOnDelete(false);
            // With cascade off, deleting a header, estimation type, group or user that line modes
            // still reference is blocked rather than deleting those rows.
            this.HasRequired(a => a.ProvHeader).WithMany(b => b.ProvRTCLineMode).HasForeignKey(c => c.ProvHeaderID).WillCascadeOnDelete(false);
        }
    }

}
