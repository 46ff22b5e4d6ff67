/*
 * Maps CompanyCurrency onto tbl_CompanyCurrency in the given schema, defaulting to dbo, with an
 * identity key, explicit column types and four required foreign keys. Those keys point to Company,
 * Currency and the creating and modifying users. Because fluent settings override annotations, the
 * column details here take precedence over the attributes on CompanyCurrency. Each relationship
 * names the inverse collection on the parent entity, so a company's or currency's rows are reached
 * through those collections.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.Entity.ModelConfiguration;
using System.Data.Entity;
using RenveFen.Framework.Model.StoredProcedures;

namespace RenveFen.Framework.Model
{
    public class CompanyCurrencyConfiguration : EntityTypeConfiguration<CompanyCurrency>
    {
        public CompanyCurrencyConfiguration() : this("dbo") { }

        public CompanyCurrencyConfiguration(String schema)
        {
            this.ToTable("tbl_CompanyCurrency", schema);
            this.HasKey(x => x.CompanyCurrencyID);

            // The database generates the key on insert, and EF copies it back into the entity
            // after SaveChanges.
            this.Property(x => x.CompanyCurrencyID).HasColumnName(@"CompanyCurrencyID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            this.Property(x => x.CompanyID).HasColumnName(@"CompanyID").HasColumnType("int").IsRequired();
            // Sequence is a plain required int; nothing here makes it unique per company.
            this.Property(x => x.Sequence).HasColumnName(@"Sequence").HasColumnType("int").IsRequired();
            this.Property(x => x.ChangeLC).HasColumnName(@"ChangeLC").HasColumnType("bit").IsRequired();
            this.Property(x => x.ChangeFC).HasColumnName(@"ChangeFC").HasColumnType("bit").IsRequired();
            this.Property(x => x.ChangeHI).HasColumnName(@"ChangeHI").HasColumnType("bit").IsRequired();
            this.Property(x => x.CurrencyID).HasColumnName(@"CurrencyID").HasColumnType("int").IsRequired();
            this.Property(x => x.StartDate).HasColumnName(@"StartDate").HasColumnType("datetime").IsOptional();
            this.Property(x => x.EndDate).HasColumnName(@"EndDate").HasColumnType("datetime").IsOptional();
            // decimal(28,9) holds up to 19 integer digits and 9 decimals, the same precision as
            // Company.InclusionPercentage, and the column may be null.
            this.Property(x => x.SpotRate).HasColumnName(@"SpotRate").HasColumnType("decimal").IsOptional().HasPrecision(28, 9);
            this.Property(x => x.Implemented).HasColumnName(@"Implemented").HasColumnType("bit").IsRequired();
            this.Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
            this.Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
            this.Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
            this.Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
            this.Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();

            // All four links are required with cascade off: every row needs an existing company,
            // currency and two users, and deleting any of them does not delete these rows.
            this.HasRequired(a => a.Company).WithMany(b => b.CompanyCurrency).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false);
            // The two user links name different inverse collections, so created-by and modified-by
            // rows stay apart on User.
            this.HasRequired(a => a.CreatedByUser).WithMany(b => b.CompanyCurrency_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            this.HasRequired(a => a.Currency).WithMany(b => b.CompanyCurrency).HasForeignKey(c => c.CurrencyID).WillCascadeOnDelete(false);
            this.HasRequired(a => a.ModifiedByUser).WithMany(b => b.CompanyCurrency_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
        }
    }
}
