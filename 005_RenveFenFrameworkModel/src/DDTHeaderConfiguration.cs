/*
 * Maps the DDTHeader entity onto the tbl_DDTHeader table for Entity Framework, setting column
 * names, SQL types, required columns, an identity key and four required foreign keys: one to
 * Company, one to TaxPeriod and two to users. None of these relationships cascade on delete, so a
 * company, tax period or user still referenced by a header is not removed with it. The mapping
 * takes effect only once an instance is added to a model builder's configurations.
 */
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    public class DDTHeaderConfiguration : EntityTypeConfiguration<DDTHeader>
    {
        /// <summary>
        /// Defaults the schema to dbo, so callers with no schema preference get the same mapping as
        /// passing dbo themselves.
        /// </summary>
        public DDTHeaderConfiguration() : this("dbo")
        {
        }

        public DDTHeaderConfiguration(string schema)
        {
            ToTable("tbl_DDTHeader", schema);
            HasKey(x => x.DDTHeaderID);

            // Identity means the database assigns the key on insert, so a new header's ID is only
            // known after SaveChanges has run.
            Property(x => x.DDTHeaderID).HasColumnName("DDTHeaderID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.CompanyID).HasColumnName("CompanyID").HasColumnType("int").IsRequired();
            Property(x => x.TaxPeriodID).HasColumnName("TaxPeriodID").HasColumnType("int").IsRequired();
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();

            // Foreign keys
            HasRequired(a => a.Company).WithMany(b => b.DDTHeader).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false); // FK_DDTHeader_Company
            // The creator and modifier relationships both point at the user type, so each needs
            // its own inverse collection; with one shared collection Entity Framework could not
            // tell which foreign key a user's headers came through.
            HasRequired(a => a.CreatedByUser).WithMany(b => b.DDTHeader_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // FK_DDTHeader_User_CreatedByUserID
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.DDTHeader_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // FK_DDTHeader_User_ModifiedByUserID
            HasRequired(a => a.TaxPeriod).WithMany(b => b.DDTHeader).HasForeignKey(c => c.TaxPeriodID).WillCascadeOnDelete(false); // FK_DDTHeader_TaxPeriod
        }
    }

}
