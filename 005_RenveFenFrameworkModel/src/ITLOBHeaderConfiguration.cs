/*
 * Maps the ITLOBHeader entity to tbl_ITLOBHeader in the given schema, "dbo" by default. Besides
 * the identity key and audit columns it stores an acceptance flag and a nullable last accepted tax
 * year, which is the only optional relationship here. The Company link and both User links are
 * required, and none of them cascade on delete.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

using RenveFen.Data.Model;
using RenveFen.Utilities;
using RenveFen.Data;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// Defines a EntityTypeConfiguration for the Entity model ITLOBHeader.
    /// </summary>
    public class ITLOBHeaderConfiguration : EntityTypeConfiguration<ITLOBHeader>
    {
        /// <summary>
        /// Initializes a new instance of the ITLOBHeaderConfiguration class.
        /// </summary>
        public ITLOBHeaderConfiguration()
            : this("dbo")
        {
        }

        /// <summary>
        /// Initializes a new instance of the ITLOBHeaderConfiguration class with the default schema.
        /// </summary>
        /// <param name="schema">The schema of the database</param>
        public ITLOBHeaderConfiguration(string schema)
        {
        	//Mapping
            ToTable("tbl_ITLOBHeader", schema);
            HasKey(x => x.ITLOBHeaderID);
            Property(x => x.ITLOBHeaderID).HasColumnName("ITLOBHeaderID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CompanyID).HasColumnName("CompanyID").HasColumnType("int").IsRequired();
            Property(x => x.IsAccepted).HasColumnName("IsAccepted").HasColumnType("bit").IsRequired();
            // Nullable, so a header can exist with no last accepted tax year, and the TaxYear
            // navigation is then null. HasForeignKey below is needed because EF's conventions
            // would not pair a navigation named TaxYear with a property named
            // LastAcceptedTaxYearID and would add a column of its own.
            Property(x => x.LastAcceptedTaxYearID).HasColumnName("LastAcceptedTaxYearID").HasColumnType("int").IsOptional();
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();

            // Relationship
            this.HasOptional(a => a.TaxYear)
                .WithMany(b => b.ITLOBHeader)
                .HasForeignKey(c => c.LastAcceptedTaxYearID)
                .WillCascadeOnDelete(false);
            this.HasRequired(a => a.Company)
                .WithMany(b => b.ITLOBHeader)
                .HasForeignKey(c => c.CompanyID)
                .WillCascadeOnDelete(false);
            // The two User relationships each name a distinct inverse collection so EF keeps them
            // apart; turning cascade on for both would give SQL Server two cascade paths from the
            // same table, which it rejects.
            this.HasRequired(a => a.CreatedByUser)
                .WithMany(b => b.ITLOBHeader_CreatedByUserID)
                .HasForeignKey(c => c.CreatedByUserID)
                .WillCascadeOnDelete(false);
            this.HasRequired(a => a.ModifiedByUser)
                .WithMany(b => b.ITLOBHeader_ModifiedByUserID)
                .HasForeignKey(c => c.ModifiedByUserID)
                .WillCascadeOnDelete(false);
        }
    }
}
