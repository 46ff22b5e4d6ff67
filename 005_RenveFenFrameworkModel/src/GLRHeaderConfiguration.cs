/*
 * Maps the GLRHeader entity onto the tbl_GLRHeader table for Entity Framework 6's code-first
 * model. One constructor picks the schema, and the other sets the table, key, each column's SQL
 * type, nullability and decimal precision, plus the four required parent links. Its settings apply
 * once an instance is added to a model builder's configurations. The item, journal and mapping
 * configurations below point their GLRHeaderID foreign keys back at this table.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

// WARNING: This file is auto generated and might be overwritten in the future, any changes you perform to it will be lost!

namespace RenveFen.Framework.Model
{
    public class GLRHeaderConfiguration : EntityTypeConfiguration<GLRHeader>
    {
        /// <summary>
        /// Defaults the schema to dbo, so new GLRHeaderConfiguration() maps to dbo.tbl_GLRHeader.
        /// </summary>
        public GLRHeaderConfiguration()
            : this("dbo")
        {
        }

        /// <summary>
        /// The schema argument only replaces dbo in the table name; all mapping happens here, so
        /// both constructors yield the same columns and relationships.
        /// </summary>
        public GLRHeaderConfiguration(string schema)
        {
            // The two difference totals further down use decimal(28, 9): 19 digits before the
            // point and 9 after, so 123.4567890123 has more fractional digits than the column
            // keeps.
            ToTable("tbl_GLRHeader", schema);
            // GLRHeaderID is an identity column: the database assigns it on insert and Entity
            // Framework reads it back after saving, so a value set beforehand is not sent.
            HasKey(x => x.GLRHeaderID);

            // Properties
            // Column [GLRHeaderID] : int
            Property(x => x.GLRHeaderID)
                .HasColumnName(@"GLRHeaderID")
                .HasColumnType("int")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            // Column [CompanyID] : int
            Property(x => x.CompanyID)
                .HasColumnName(@"CompanyID")
                .HasColumnType("int")
                .IsRequired();

            // Column [TaxPeriodID] : int
            Property(x => x.TaxPeriodID)
                .HasColumnName(@"TaxPeriodID")
                .HasColumnType("int")
                .IsRequired();

            // Column [CreatedByUserID] : int
            Property(x => x.CreatedByUserID)
                .HasColumnName(@"CreatedByUserID")
                .HasColumnType("int")
                .IsRequired();

            // Column [DateCreated] : datetime
            Property(x => x.DateCreated)
                .HasColumnName(@"DateCreated")
                .HasColumnType("datetime")
                .IsRequired();

            // Column [ModifiedByUserID] : int
            Property(x => x.ModifiedByUserID)
                .HasColumnName(@"ModifiedByUserID")
                .HasColumnType("int")
                .IsRequired();

            // Column [DateModified] : datetime
            Property(x => x.DateModified)
                .HasColumnName(@"DateModified")
                .HasColumnType("datetime")
                .IsRequired();

            // Column [Active] : bit
            Property(x => x.Active)
                .HasColumnName(@"Active")
                .HasColumnType("bit")
                .IsRequired();

            // Column [SplitDeferredTaxMappings] : bit
            Property(x => x.SplitDeferredTaxMappings)
                .HasColumnName(@"SplitDeferredTaxMappings")
                .HasColumnType("bit")
                .IsRequired();

            // Column [DifferenceTotal] : decimal
            Property(x => x.DifferenceTotal)
                .HasColumnName(@"DifferenceTotal")
                .HasColumnType("decimal")
                .IsOptional()
                .HasPrecision(28, 9);

            // Column [FCDifferenceTotal] : decimal
            Property(x => x.FCDifferenceTotal)
                .HasColumnName(@"FCDifferenceTotal")
                .HasColumnType("decimal")
                .IsOptional()
                .HasPrecision(28, 9);

            // Foreign keys
            HasRequired(a => a.Company).WithMany(b => b.GLRHeader).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false); // FK_tbl_GLRHeader_tbl_Company
            // Creator and modifier both point at User, so each names its own inverse collection to
            // keep the two foreign keys apart; with cascade off, a user who still appears on a
            // header cannot be deleted until those headers are changed or removed.
            HasRequired(a => a.CreatedByUser).WithMany(b => b.GLRHeader_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // FK_tbl_GLRHeader_tbl_User
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.GLRHeader_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // FK_tbl_GLRHeader_tbl_User1
            // As with the company link, deleting a tax period is not cascaded to its headers, and
            // because the link is required every header must carry a TaxPeriodID that names an
            // existing tax period.
            HasRequired(a => a.TaxPeriod).WithMany(b => b.GLRHeader).HasForeignKey(c => c.TaxPeriodID).WillCascadeOnDelete(false); // FK_tbl_GLRHeader_tbl_TaxPeriod
        }
    }
}
