/*
 * Maps ProvTaxYear to tbl_ProvTaxYear, tying each tax year to one Company. The mapping declares a
 * date range, a payment count and a current-year flag, with database defaults for the last two. A
 * unique index prevents duplicate ranges for a company. The construction pattern matches the other
 * configurations: dbo as the default schema, then InitializeRemainingCoreFields.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;


namespace RenveFen.Framework.Model.Configurations
{
    public class ProvTaxYearConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<ProvTaxYear>
    {
        public ProvTaxYearConfiguration() : this("dbo")
        {
        }

        public ProvTaxYearConfiguration(string schema)
        {
            ToTable("tbl_ProvTaxYear", schema);
            HasKey(x => x.ProvTaxYearID);

            Property(x => x.ProvTaxYearID)
                .HasColumnName("ProvTaxYearID")
                .HasColumnType("int")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CompanyID)
                .HasColumnName("CompanyID")
                .HasColumnType("int")
                .IsRequired();
            Property(x => x.Description)
                .HasColumnName("Description")
                .HasColumnType("nvarchar")
                .IsRequired()
                .HasMaxLength(300);
            Property(x => x.StartDate)
                .HasColumnName("StartDate")
                .HasColumnType("datetime")
                .IsRequired();
            Property(x => x.EndDate)
                .HasColumnName("EndDate")
                .HasColumnType("datetime")
                .IsRequired();
            // Inserts that omit these columns get NumberOfPayments 0 and UseCurrentYear 1 (true).
            Property(x => x.NumberOfPayments)
                .HasColumnName("NumberOfPayments")
                .HasColumnType("int")
                .IsRequired()
                .HasDefaultSqlValue("0");
            Property(x => x.UseCurrentYear)
                .HasColumnName("UseCurrentYear")
                .HasColumnType("bit")
                .IsRequired()
                .HasDefaultSqlValue("1");

            // Cascade delete is off, so deleting a company does not remove its tax years.
            HasRequired(a => a.Company).WithMany(b => b.ProvTaxYear).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false);
            // Only an exact repeat of company, start and end is rejected. Overlapping ranges with
            // different dates pass this index.
            HasIndex(x => new
                        {
                            x.CompanyID,
                            x.StartDate,
                            x.EndDate
                        })
                    .HasName("IX_tbl_ProvTaxYear")
                    .IsUnique();
            InitializeRemainingCoreFields();
        }
    }
}
