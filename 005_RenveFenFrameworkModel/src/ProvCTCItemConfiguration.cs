/*
 * Maps the ProvCTCItem entity onto table tbl_ProvCTCItem through Entity Framework's fluent API,
 * fixing each column's SQL type, nullability and decimal precision, and wiring eight foreign keys
 * to parent entities. The parameterless constructor supplies schema "dbo" and defers to the schema
 * constructor, which does all the mapping, so edits here change the database shape EF expects.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;


namespace RenveFen.Framework.Model
{
    public class ProvCTCItemConfiguration : EntityTypeConfiguration<ProvCTCItem>
    {
		public ProvCTCItemConfiguration() : this("dbo")
        {
        }

        public ProvCTCItemConfiguration(string schema)
        {
		    ToTable("tbl_ProvCTCItem", schema);
            HasKey(x => x.ProvCTCItemID);
            // The database assigns this bigint identity on insert and EF reads it back after
            // saving, so a key set on a new item is not written.
            Property(x => x.ProvCTCItemID).HasColumnName(@"ProvCTCItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.ProvHeaderID).HasColumnName(@"ProvHeaderID").HasColumnType("int").IsRequired();
            Property(x => x.ProvEstimationTypeID).HasColumnName(@"ProvEstimationTypeID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationGroupID).HasColumnName(@"CalculationGroupID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationItemID).HasColumnName(@"CalculationItemID").HasColumnType("bigint").IsOptional();
            Property(x => x.CompanyID).HasColumnName(@"CompanyID").HasColumnType("int").IsOptional();
            Property(x => x.CompanyIncomeCategoryID).HasColumnName(@"CompanyIncomeCategoryID").HasColumnType("int").IsOptional();
            // decimal(28,9) keeps 9 digits after the point and 19 before, so the largest value is
            // 9999999999999999999.999999999 and a tenth decimal place is not kept; the next three
            // amounts share this precision.
            Property(x => x.CalculationValue).HasColumnName(@"CalculationValue").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.FCCalculationValue).HasColumnName(@"FCCalculationValue").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.ProvCalculationValue).HasColumnName(@"ProvCalculationValue").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.ProvFCCalculationValue).HasColumnName(@"ProvFCCalculationValue").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
            // SQL Server datetime cannot hold DateTime.MinValue and keeps time only to about 3 ms,
            // so an unset date fails on save.
            Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired();

            // Foreign keys
            this.HasOptional(a => a.CalculationItem).WithMany(b => b.ProvCTCItem).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false); // FK_tbl_ProvCTCItem_tbl_CalculationItem
            // Cascade delete is off for every parent, so deleting one that still has items fails
            // in the database; for the optional links EF instead nulls the key on items it is
            // tracking.
            this.HasOptional(a => a.Company).WithMany(b => b.ProvCTCItem).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false); // FK_tbl_ProvCTCItem_tbl_Company
            this.HasOptional(a => a.CompanyIncomeCategory).WithMany(b => b.ProvCTCItem).HasForeignKey(c => c.CompanyIncomeCategoryID).WillCascadeOnDelete(false); // FK_tbl_ProvCTCItem_tbl_CompanyIncomeCategory
            this.HasRequired(a => a.CalculationGroup).WithMany(b => b.ProvCTCItem).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false); // FK_tbl_ProvCTCItem_tbl_CalculationGroup
            // Both user keys point at User, so each pairs with its own User collection to stay a
            // separate association.
            this.HasRequired(a => a.CreatedByUser).WithMany(b => b.ProvCTCItem_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // FK_tbl_ProvCTCItem_tbl_User
            this.HasRequired(a => a.ModifiedByUser).WithMany(b => b.ProvCTCItem_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // FK_tbl_ProvCTCItem_tbl_User1
            this.HasRequired(a => a.ProvEstimationType).WithMany(b => b.ProvCTCItem).HasForeignKey(c => c.ProvEstimationTypeID).WillCascadeOnDelete(false); // FK_tbl_ProvCTCItem_tbl_ProvEstimationType
            this.HasRequired(a => a.ProvHeader).WithMany(b => b.ProvCTCItem).HasForeignKey(c => c.ProvHeaderID).WillCascadeOnDelete(false); // FK_tbl_ProvCTCItem_tbl_ProvHeader
        }
    }
}
