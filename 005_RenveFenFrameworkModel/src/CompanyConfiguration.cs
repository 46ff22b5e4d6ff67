/*
 * Maps the Company entity onto the tbl_Company table for Entity Framework 6's code-first model. It
 * names the table and key, then sets each property's column name, SQL type, nullability, and
 * length or precision, and wires six foreign-key relationships. The parameterless constructor
 * chains to the schema constructor with "dbo", so a caller passes a schema only when the table
 * lives elsewhere. The mapping takes effect once an instance is added to a DbModelBuilder's
 * configurations, and fluent settings like these win over data annotations on the entity.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Data.SqlClient;
using RenveFen.Framework.Model.StoredProcedures;

namespace RenveFen.Framework.Model
{
    public class CompanyConfiguration : EntityTypeConfiguration<Company>
    {
        public CompanyConfiguration() : this("dbo") { }

        public CompanyConfiguration(String schema)
        {
            this.ToTable("tbl_Company", schema);
            // CompanyID alone is the key, so every Company row is identified by that single int.
            this.HasKey(x => x.CompanyID);

            // Identity means the database assigns CompanyID on insert: the value the entity holds
            // beforehand is not sent, and EF writes the generated value back after SaveChanges.
            this.Property(x => x.CompanyID).HasColumnName(@"CompanyID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // Required nvarchar(300) holds Unicode text; a null CompanyName is not allowed in the
            // column.
            this.Property(x => x.CompanyName).HasColumnName(@"CompanyName").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            this.Property(x => x.IsForConsolidation).HasColumnName(@"IsForConsolidation").HasColumnType("bit").IsRequired();
            this.Property(x => x.IsForeign).HasColumnName(@"IsForeign").HasColumnType("bit").IsRequired();
            this.Property(x => x.IsDivision).HasColumnName(@"IsDivision").HasColumnType("bit").IsRequired();
            this.Property(x => x.AcquisitionDate).HasColumnName(@"AcquisitionDate").HasColumnType("datetime").IsOptional();
            this.Property(x => x.DisposalDate).HasColumnName(@"DisposalDate").HasColumnType("datetime").IsOptional();
            // Precision 28 with scale 9 leaves 19 digits before the decimal point and 9 after it,
            // so a value such as 0.1234567891 cannot keep its tenth decimal place.
            this.Property(x => x.InclusionPercentage).HasColumnName(@"InclusionPercentage").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            // This is the one varchar column here: IsUnicode(false) stores the text as
            // non-Unicode, so characters outside the column's code page are not kept the way
            // nvarchar CompanyName would keep them.
            this.Property(x => x.CompanyReference).HasColumnName(@"CompanyReference").HasColumnType("varchar").IsOptional().IsUnicode(false).HasMaxLength(250);
            this.Property(x => x.UseCBC).HasColumnName(@"UseCBC").HasColumnType("bit").IsRequired();
            // The nullable int IDs are paired with the optional relationships below; null means no
            // related row.
            this.Property(x => x.TaxJurisdictionID).HasColumnName(@"TaxJurisdictionID").HasColumnType("int").IsOptional();
            this.Property(x => x.IncorporatedInID).HasColumnName(@"IncorporatedInID").HasColumnType("int").IsOptional();
            this.Property(x => x.ClassifierTemplateID).HasColumnName(@"ClassifierTemplateID").HasColumnType("int").IsOptional();
            this.Property(x => x.UseRoyalty).HasColumnName(@"UseRoyalty").HasColumnType("bit").IsRequired();
            this.Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
            this.Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
            this.Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
            this.Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
            this.Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();
            this.Property(x => x.ReviewerCalculationEditable).HasColumnName(@"ReviewerCalculationEditable").HasColumnType("bit").IsRequired();
            this.Property(x => x.ApproverCalculationEditable).HasColumnName(@"ApproverCalculationEditable").HasColumnType("bit").IsRequired();
            this.Property(x => x.IncludeReviewStage).HasColumnName(@"IncludeReviewStage").HasColumnType("bit").IsRequired();
            this.Property(x => x.CompanyRegistrationNumber).HasColumnName(@"CompanyRegistrationNumber").HasColumnType("nvarchar").IsOptional().HasMaxLength(50);
            this.Property(x => x.DataProviderId).HasColumnName(@"DataProviderId").HasColumnType("int").IsOptional();

            // These are optional links. With cascade off, deleting a data provider, classifier
            // template or jurisdiction row is never carried over by EF into deleting the companies
            // that point at it.
            this.HasOptional(a => a.carbonx_DataProvider).WithMany(b => b.Company).HasForeignKey(c => c.DataProviderId).WillCascadeOnDelete(false);
            this.HasOptional(a => a.ClassifierTemplate).WithMany(b => b.Company).HasForeignKey(c => c.ClassifierTemplateID).WillCascadeOnDelete(false);
            // Separate inverse collections keep the IncorporatedIn and TaxJurisdiction links apart
            // on the related entity's side, so each foreign key maps to its own navigation pair.
            this.HasOptional(a => a.IncorporatedIn).WithMany(b => b.Company_IncorporatedInID).HasForeignKey(c => c.IncorporatedInID).WillCascadeOnDelete(false);
            this.HasOptional(a => a.TaxJurisdiction).WithMany(b => b.Company_TaxJurisdictionID).HasForeignKey(c => c.TaxJurisdictionID).WillCascadeOnDelete(false);
            // These are required links: CreatedByUserID and ModifiedByUserID must name existing
            // users. With cascade off, removing a user does not remove the companies that
            // reference it.
            this.HasRequired(a => a.CreatedByUser).WithMany(b => b.Company_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            this.HasRequired(a => a.ModifiedByUser).WithMany(b => b.Company_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
        }
    }
}
