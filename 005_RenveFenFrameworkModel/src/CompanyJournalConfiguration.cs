/*
 * Entity Framework fluent mapping that binds CompanyJournal to the tbl_CompanyJournal table in a
 * given schema, with "dbo" as the default. It sets a bigint identity key, types, lengths and
 * non-null columns, and required foreign keys to Company and, twice, to User, all with cascade
 * delete off.
 */
using System.Data.Entity.ModelConfiguration;

using RenveFen.Tracer.Serilog.Attributes;

namespace RenveFen.Framework.Model
{
    public class CompanyJournalConfiguration : EntityTypeConfiguration<CompanyJournal>
    {
        /// <summary>
        /// Chains to the schema overload with "dbo".
        /// </summary>
        public CompanyJournalConfiguration() : this("dbo")
        {
        }

        /// <summary>
        /// Only the table's schema depends on the argument.
        /// </summary>
        [TraceScope(Scope.Private,LogLibrary.Tracer)]
		public CompanyJournalConfiguration(string schema)
        {
			// Table and schema
            ToTable("tbl_CompanyJournal", schema);
			
			// Primary Key
			HasKey(x => x.CompanyJournalID);

            // Properties
            Property(x => x.CompanyJournalID).HasColumnName("CompanyJournalID").HasColumnType("bigint").IsRequired()
			.HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.CompanyID).HasColumnName("CompanyID").HasColumnType("int").IsRequired();
            // Code and Description are non-null nvarchar columns of length 50 and 300, matching
            // the entity's attributes.
            Property(x => x.Code).HasColumnName("Code").HasColumnType("nvarchar").IsRequired().HasMaxLength(50);
            Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            // Both display texts are non-null nvarchar(100) columns; an empty string is stored
            // rather than null.
            Property(x => x.DRDisplayText).HasColumnName("DRDisplayText").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.CRDisplayText).HasColumnName("CRDisplayText").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();
			
			// Relationships
            this.HasRequired(a => a.Company)
                .WithMany(b => b.CompanyJournal)
                .HasForeignKey(c => c.CompanyID)
                .WillCascadeOnDelete(false);
			
            // The two User relations use separate inverse collections on User, so creator and
            // modifier stay distinct relationships.
            this.HasRequired(a => a.CreatedByUser)
                .WithMany(b => b.CompanyJournal_CreatedByUserID)
                .HasForeignKey(c => c.CreatedByUserID)
                .WillCascadeOnDelete(false);
			
            this.HasRequired(a => a.ModifiedByUser)
                .WithMany(b => b.CompanyJournal_ModifiedByUserID)
                .HasForeignKey(c => c.ModifiedByUserID)
                .WillCascadeOnDelete(false);
			
        }
    }
}
