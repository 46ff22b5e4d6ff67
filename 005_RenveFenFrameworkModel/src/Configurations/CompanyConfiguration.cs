/*
 * Maps the Company entity to tbl_Company on top of the generic base configuration, whose
 * constructor runs before this one's body. It sets the key, leaves two properties unstored,
 * declares column types, nullability and defaults, and links a company to a data provider, a
 * classifier template and two further records through optional foreign keys. None of these
 * relationships cascade on delete. A unique index on CompanyName allows only one row per name.
 */
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Data;
using Company = RenveFen.Framework.Model.Entities.Company;

namespace RenveFen.Framework.Model.Configurations
{
    public class CompanyConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<Company>
    {
        public CompanyConfiguration() : this("dbo")
        {
        }

        public CompanyConfiguration(string schema)
        {
            ToTable("tbl_Company", schema);
            HasKey(x => x.CompanyID);

            // Ignored properties get no column, so their values are never saved and are not filled
            // in when a Company is loaded.
            Ignore(x => x.IsDivisionLastCheck);
            Ignore(x => x.GroupOverviewDisplayText);

            Property(x => x.CompanyID).HasColumnName("CompanyID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CompanyName).HasColumnName("CompanyName").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            // The bit flags here are required and get their default through HasDefaultSqlValue,
            // passed as the string "0".
            Property(x => x.IsForConsolidation).HasColumnName("IsForConsolidation").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            Property(x => x.IsForeign).HasColumnName("IsForeign").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            Property(x => x.IsDivision).HasColumnName("IsDivision").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            Property(x => x.AcquisitionDate).HasColumnName("AcquisitionDate").HasColumnType("datetime").IsOptional();
            Property(x => x.DisposalDate).HasColumnName("DisposalDate").HasColumnType("datetime").IsOptional();
            // Unlike the other date columns this one is datetime2, which can hold
            // DateTime.MinValue; a required DateTime left at that value saves here but would be
            // out of range for a datetime column.
            Property(x => x.DateInWhichItStartedYieldingTaxableCapital).HasColumnName("DateInWhichItStartedYieldingTaxableCapital").HasColumnType("datetime2").IsRequired();
            Property(x => x.BusinessIsClosedOn).HasColumnName("BusinessIsClosedOn").HasColumnType("datetime").IsOptional();
            // decimal(28,9) keeps nine decimals and up to 19 integer digits; this default is
            // passed as the decimal 100m rather than a string.
            Property(x => x.InclusionPercentage).HasColumnName("InclusionPercentage").HasColumnType("decimal").IsRequired().HasPrecision(28, 9).HasDefaultSqlValue(100m);
            Property(x => x.CompanyReference).HasColumnName("CompanyReference").HasColumnType("varchar").IsOptional().IsUnicode(false).HasMaxLength(250).HasDefaultSqlValue("0");
            Property(x => x.UseCBC).HasColumnName("UseCBC").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            Property(x => x.TaxJurisdictionID).HasColumnName("TaxJurisdictionID").HasColumnType("int").IsOptional();
            Property(x => x.IncorporatedInID).HasColumnName("IncorporatedInID").HasColumnType("int").IsOptional();
            Property(x => x.ClassifierTemplateID).HasColumnName("ClassifierTemplateID").HasColumnType("int").IsOptional();
            Property(x => x.UseRoyalty).HasColumnName("UseRoyalty").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            // These two flags default to "1", while every other bit column in this mapping
            // defaults to "0".
            Property(x => x.ReviewerCalculationEditable).HasColumnName("ReviewerCalculationEditable").HasColumnType("bit").IsRequired().HasDefaultSqlValue("1");
            Property(x => x.ApproverCalculationEditable).HasColumnName("ApproverCalculationEditable").HasColumnType("bit").IsRequired().HasDefaultSqlValue("1");
            Property(x => x.IncludeReviewStage).HasColumnName("IncludeReviewStage").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            Property(x => x.CompanyRegistrationNumber).HasColumnName("CompanyRegistrationNumber").HasColumnType("nvarchar").IsOptional().HasMaxLength(50);
            Property(x => x.DataProviderId).HasColumnName("DataProviderId").HasColumnType("int").IsOptional();
            Property(x => x.AssessableLossBroughtForwardInputMethod).HasColumnName("AssessableLossBroughtForwardInputMethod").HasColumnType("int").IsRequired();
            Property(x => x.RoyaltyCapexRingFencingMethod).HasColumnName("RoyaltyCapexRingFencingMethod").HasColumnType("int").IsRequired();
            // DataProviderId may be null, and the provider's Company collection lists the
            // companies that point at it; with cascade off, deleting a provider never deletes
            // companies through the database.
            HasOptional(a => a.carbonx_DataProvider).WithMany(b => b.Company).HasForeignKey(c => c.DataProviderId).WillCascadeOnDelete(false);
            HasOptional(a => a.ClassifierTemplate).WithMany(b => b.Company).HasForeignKey(c => c.ClassifierTemplateID).WillCascadeOnDelete(false);

            // WithMany() with no argument means the referenced entity has no collection back to
            // companies; only the Company side can navigate.
            HasOptional(a => a.IncorporatedIn)
                .WithMany()
                .HasForeignKey(c => c.IncorporatedInID)
                .WillCascadeOnDelete(false);

            HasOptional(a => a.TaxJurisdiction)
                .WithMany()
                .HasForeignKey(c => c.TaxJurisdictionID)
                .WillCascadeOnDelete(false);

            // Saving a second company with a name that already exists fails with a database error
            // at SaveChanges.
            HasIndex(x => x.CompanyName).HasName("IX_tbl_Company").IsUnique();
        }
    }
}
