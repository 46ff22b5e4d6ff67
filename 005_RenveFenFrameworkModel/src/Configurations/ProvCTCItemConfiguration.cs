/*
 * Maps the ProvCTCItem entity to tbl_ProvCTCItem in a given schema, with "dbo" as the default,
 * through Entity Framework's fluent API. The base constructor runs before this body and maps
 * Active as a required bit defaulting to 1. This constructor then sets the key, the columns, six
 * foreign-key relationships and three indexes.
 */
using System.Data.Entity.Infrastructure.Annotations;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    /// <summary>
    /// Defines the configurations for ProvCTCItem entity
    /// </summary>
    public class ProvCTCItemConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<ProvCTCItem>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProvCTCItemConfiguration"/> class.
        /// </summary>
        public ProvCTCItemConfiguration() : this("dbo")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ProvCTCItemConfiguration"/> class.
        /// </summary>
        /// <param name="schema">Database schema for ProvCTCItem</param>
        public ProvCTCItemConfiguration(string schema)
        {
            // Only the schema varies between instances; the table name is fixed.
            ToTable("tbl_ProvCTCItem", schema);
            // The key is a database-generated bigint identity, so an inserted row gets its value
            // from the database on save.
            HasKey(x => x.ProvCTCItemID);

            // Property configurations
            Property(x => x.ProvCTCItemID).HasColumnName("ProvCTCItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            // These three required ints pair with the HasRequired relationships below, so every
            // row must reference a header, an estimation type and a calculation group.
            Property(x => x.ProvHeaderID).HasColumnName("ProvHeaderID").HasColumnType("int").IsRequired();
            Property(x => x.ProvEstimationTypeID).HasColumnName("ProvEstimationTypeID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsRequired();
            // These nullable keys pair with the HasOptional relationships below, so the item, the
            // company and the income category may be absent.
            Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsOptional();
            Property(x => x.CompanyID).HasColumnName("CompanyID").HasColumnType("int").IsOptional();
            Property(x => x.CompanyIncomeCategoryID).HasColumnName("CompanyIncomeCategoryID").HasColumnType("int").IsOptional();
            // decimal(28,9) keeps 9 places after the point and up to 19 before it, so a value such
            // as 1.1234567891 is stored as 1.123456789.
            Property(x => x.CalculationValue).HasColumnName("CalculationValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.FCCalculationValue).HasColumnName("FCCalculationValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.ProvCalculationValue).HasColumnName("ProvCalculationValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.ProvFCCalculationValue).HasColumnName("ProvFCCalculationValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.SummaryLevelCalculationInSumID).HasColumnName("SummaryLevelCalculationInSumID").HasColumnType("bigint").IsOptional();
            Property(x => x.CalculationColumnID).HasColumnName("CalculationColumnID").HasColumnType("int").IsRequired();
            // The sequence is a decimal rather than an int, so fractional values such as 1.5 can
            // be stored between 1 and 2.
            Property(x => x.CalculationItemSequence).HasColumnName("CalculationItemSequence").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.CICCount).HasColumnName("CICCount").HasColumnType("int").IsOptional();
            Property(x => x.Ratio).HasColumnName("Ratio").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);

            // Relationship configurations
            HasOptional(a => a.CalculationItem).WithMany(b => b.ProvCTCItem).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);
            // Cascade delete is off on all six relationships, so deleting a referenced row never
            // removes its items; that delete fails while items still point at it.
            HasOptional(a => a.Company).WithMany(b => b.ProvCTCItem).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false);
            HasOptional(a => a.CompanyIncomeCategory).WithMany(b => b.ProvCTCItem).HasForeignKey(c => c.CompanyIncomeCategoryID).WillCascadeOnDelete(false);
            HasRequired(a => a.CalculationGroup).WithMany(b => b.ProvCTCItem).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);
            HasRequired(a => a.ProvEstimationType).WithMany(b => b.ProvCTCItem).HasForeignKey(c => c.ProvEstimationTypeID).WillCascadeOnDelete(false);
            HasRequired(a => a.ProvHeader).WithMany(b => b.ProvCTCItem).HasForeignKey(c => c.ProvHeaderID).WillCascadeOnDelete(false);

            // Index configurations

            HasIndex(x => new { x.ProvHeaderID, x.ProvEstimationTypeID, x.CalculationGroupID, x.CalculationItemID })
                .HasName("IX_tbl_ProvCTCItem_ProvHeaderID_ProvEstimationTypeID_CalculationGroupID_CalculationItemID");

            // This index leads with the same two columns as the one above but puts CompanyID
            // before the group and item, which serves lookups that filter by company.
            HasIndex(x => new { x.ProvHeaderID, x.ProvEstimationTypeID, x.CompanyID, x.CalculationGroupID, x.CalculationItemID })
                .HasName("IX_tbl_ProvCTCItem_ProvHeaderID_ProvEstimationTypeID_CompanyID_CalculationGroupID_CalculationItemID");

            // At most one row may exist per six-column combination; SQL Server treats NULLs as
            // equal here, so two rows that differ only by both having a null CompanyID would
            // conflict.
            HasIndex(x => new { x.ProvHeaderID, x.ProvEstimationTypeID, x.CalculationGroupID, x.CalculationItemID, x.CompanyID, x.CompanyIncomeCategoryID })
                .HasName("IX_tbl_ProvCTCItem_Unique").IsUnique();
        }
    }
}
