/*
 * Maps ProvEstimationType onto table tbl_ProvEstimationType, defaulting the schema to "dbo": an
 * int identity key, short code and description strings, three bit flags and audit columns, with
 * required links to the creating and modifying users. Its children's links are configured on the
 * child side, as the ProvCTCItem and ProvCTCLineMode mappings show.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;


namespace RenveFen.Framework.Model
{
    public class ProvEstimationTypeConfiguration : EntityTypeConfiguration<ProvEstimationType>
    {
		public ProvEstimationTypeConfiguration() : this("dbo")
        {
        }

        public ProvEstimationTypeConfiguration(string schema)
        {
		    ToTable("tbl_ProvEstimationType", schema);
            HasKey(x => x.ProvEstimationTypeID);
            Property(x => x.ProvEstimationTypeID).HasColumnName(@"ProvEstimationTypeID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // nvarchar NOT NULL columns whose lengths of 5 and 100 match the entity's MaxLength
            // attributes.
            Property(x => x.Code).HasColumnName(@"Code").HasColumnType("nvarchar").IsRequired().HasMaxLength(5);
            Property(x => x.Description).HasColumnName(@"Description").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            // The three flags are NOT NULL bits, and the entity's constructor starts each at
            // false.
            Property(x => x.UseAccrual).HasColumnName(@"UseAccrual").HasColumnType("bit").IsRequired();
            Property(x => x.UseEstimate).HasColumnName(@"UseEstimate").HasColumnType("bit").IsRequired();
            Property(x => x.UseProjection).HasColumnName(@"UseProjection").HasColumnType("bit").IsRequired();
            Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();

            // Foreign keys
            this.HasRequired(a => a.CreatedByUser).WithMany(b => b.ProvEstimationType_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // FK_tbl_ProvEstimationType_tbl_User
            // As with the creator link, cascade delete is off, so a user still named on an
            // estimation type cannot be deleted.
            this.HasRequired(a => a.ModifiedByUser).WithMany(b => b.ProvEstimationType_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // FK_tbl_ProvEstimationType_tbl_User1
        }
    }
}
