/*
 * Maps ProvCTCLineMode onto table tbl_ProvCTCLineMode, with "dbo" as the default schema: a bigint
 * identity key, three required int keys, an optional calculation item key, a one-character line
 * mode and the audit columns, plus six foreign keys to parents, each with cascade delete off.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;


namespace RenveFen.Framework.Model
{
    public class ProvCTCLineModeConfiguration : EntityTypeConfiguration<ProvCTCLineMode>
    {
		public ProvCTCLineModeConfiguration() : this("dbo")
        {
        }

        public ProvCTCLineModeConfiguration(string schema)
        {
		    ToTable("tbl_ProvCTCLineMode", schema);
            HasKey(x => x.ProvCTCLineModeID);
            // The database sets this identity on insert, so a new row's key is known only after
            // saving.
            Property(x => x.ProvCTCLineModeID).HasColumnName(@"ProvCTCLineModeID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.ProvHeaderID).HasColumnName(@"ProvHeaderID").HasColumnType("int").IsRequired();
            Property(x => x.ProvEstimationTypeID).HasColumnName(@"ProvEstimationTypeID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationGroupID).HasColumnName(@"CalculationGroupID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationItemID).HasColumnName(@"CalculationItemID").HasColumnType("bigint").IsOptional();
            // Fixed-length nchar(1), NOT NULL: SQL Server pads shorter values, so an empty string,
            // which the entity's Required attribute lets through, is read back as one space, and a
            // longer string breaks the entity's MaxLength(1).
            Property(x => x.LineMode).HasColumnName(@"LineMode").HasColumnType("nchar").IsRequired().IsFixedLength().HasMaxLength(1);
            Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
            // The entity's constructor fills both dates with DateTime.Now, so new rows save
            // without setting them.
            Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();

            // Foreign keys
            this.HasOptional(a => a.CalculationItem).WithMany(b => b.ProvCTCLineMode).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false); // FK_tbl_ProvCTCLineMode_tbl_CalculationItem
            // These int keys cannot be null, so each row must name an existing group, user,
            // estimation type and header.
            this.HasRequired(a => a.CalculationGroup).WithMany(b => b.ProvCTCLineMode).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false); // FK_tbl_ProvCTCLineMode_tbl_CalculationGroup
            this.HasRequired(a => a.CreatedByUser).WithMany(b => b.ProvCTCLineMode_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // FK_tbl_ProvCTCLineMode_tbl_User
            this.HasRequired(a => a.ModifiedByUser).WithMany(b => b.ProvCTCLineMode_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // FK_tbl_ProvCTCLineMode_tbl_User1
            this.HasRequired(a => a.ProvEstimationType).WithMany(b => b.ProvCTCLineMode).HasForeignKey(c => c.ProvEstimationTypeID).WillCascadeOnDelete(false); // FK_tbl_ProvCTCLineMode_tbl_ProvEstimationType
            this.HasRequired(a => a.ProvHeader).WithMany(b => b.ProvCTCLineMode).HasForeignKey(c => c.ProvHeaderID).WillCascadeOnDelete(false); // FK_tbl_ProvCTCLineMode_tbl_ProvHeader
        }
    }
}
