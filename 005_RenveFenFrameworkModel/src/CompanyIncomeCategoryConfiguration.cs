/*
 * Entity Framework fluent mapping that binds CompanyIncomeCategory to the
 * tbl_CompanyIncomeCategory table in a chosen schema, with "dbo" as the default. The constructor
 * sets the identity key, the SQL type, nullability and length of every column, and three required
 * foreign keys, to Company and twice to User. Cascade delete is turned off on all three.
 */
using System.Data.Entity.ModelConfiguration;

using RenveFen.Tracer.Serilog.Attributes;


namespace RenveFen.Framework.Model
{
    public class CompanyIncomeCategoryConfiguration : EntityTypeConfiguration<CompanyIncomeCategory>
    {
        /// <summary>
        /// The parameterless constructor passes "dbo" to the schema overload, so both constructors
        /// build the same mapping.
        /// </summary>
        public CompanyIncomeCategoryConfiguration() : this("dbo")
        {
        }

        /// <summary>
        /// The schema argument decides only which schema tbl_CompanyIncomeCategory is looked up in;
        /// column and key settings do not depend on it.
        /// </summary>
        [TraceScope(Scope.Private,LogLibrary.Tracer)]
		public CompanyIncomeCategoryConfiguration(string schema)
        {
			// Table and schema
            ToTable("tbl_CompanyIncomeCategory", schema);
			
			// Primary Key
			HasKey(x => x.CompanyIncomeCategoryID);

            // Properties
            Property(x => x.CompanyIncomeCategoryID).HasColumnName("CompanyIncomeCategoryID").HasColumnType("int").IsRequired()
			.HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.CompanyID).HasColumnName("CompanyID").HasColumnType("int").IsRequired();
            // IsRequired makes these nvarchar columns non-null in the database, even though the
            // entity's attributes accept empty strings; the lengths of 50 and 300 match the
            // MaxLength attributes.
            Property(x => x.CategoryCode).HasColumnName("CategoryCode").HasColumnType("nvarchar").IsRequired().HasMaxLength(50);
            Property(x => x.CategoryDescription).HasColumnName("CategoryDescription").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            Property(x => x.Sequence).HasColumnName("Sequence").HasColumnType("int").IsRequired();
            // The enum is stored as a plain int column, so changing the enum's numeric values
            // would change what stored rows mean.
            Property(x => x.MineTypeID).HasColumnName("MineTypeID").HasColumnType("int").IsRequired();
            Property(x => x.MineNumber).HasColumnName("MineNumber").HasColumnType("int").IsRequired();
            Property(x => x.IsNewMine).HasColumnName("IsNewMine").HasColumnType("bit").IsRequired();
            Property(x => x.IsIsolated).HasColumnName("IsIsolated").HasColumnType("bit").IsRequired();
            // IsRefined is the only optional column here, matching its bool? type, so the database
            // can hold null.
            Property(x => x.IsRefined).HasColumnName("IsRefined").HasColumnType("bit").IsOptional();
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();
			
			// Relationships
            this.HasRequired(a => a.Company)
                .WithMany(b => b.CompanyIncomeCategory)
                .HasForeignKey(c => c.CompanyID)
                .WillCascadeOnDelete(false);
			
            // Both audit relations point at User, so each has its own inverse collection; sharing
            // one would merge the two relationships.
            this.HasRequired(a => a.CreatedByUser)
                .WithMany(b => b.CompanyIncomeCategory_CreatedByUserID)
                .HasForeignKey(c => c.CreatedByUserID)
                .WillCascadeOnDelete(false);
			
            // With cascade delete off, deleting a user that is still referenced as modifier fails
            // in the database instead of removing categories.
            this.HasRequired(a => a.ModifiedByUser)
                .WithMany(b => b.CompanyIncomeCategory_ModifiedByUserID)
                .HasForeignKey(c => c.ModifiedByUserID)
                .WillCascadeOnDelete(false);
			
        }
    }
}
