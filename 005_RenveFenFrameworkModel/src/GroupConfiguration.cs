/*
 * Maps the Group entity onto tbl_Group with Entity Framework 6 fluent configuration, giving each
 * property a column name, SQL type and required flag. It also sets the identity key and
 * relationships to Company, Currency and User. Every column is required except
 * DesignatedEntityCompanyID, which is the only optional link.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    public class GroupConfiguration : EntityTypeConfiguration<Group>
    {
        public GroupConfiguration()
            : this("dbo")
        {
        }

        public GroupConfiguration(string schema)
        {
            ToTable("tbl_Group", schema);
            HasKey(x => x.GroupID);

            Property(x => x.GroupID).HasColumnName("GroupID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // nvarchar(300) holds up to 300 UTF-16 code units of Unicode text.
            Property(x => x.GroupName).HasColumnName("GroupName").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            Property(x => x.ShowForeignTax).HasColumnName("ShowForeignTax").HasColumnType("bit").IsRequired();
            Property(x => x.ReportingCurrencyID).HasColumnName("ReportingCurrencyID").HasColumnType("int").IsRequired();
            // Precision 28 with scale 9 leaves 19 digits before the decimal point and 9 after it,
            // so 1234.5 is stored as 1234.500000000.
            Property(x => x.StartingRate).HasColumnName("StartingRate").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.ExcludeFromAllCompaniesList).HasColumnName("ExcludeFromAllCompaniesList").HasColumnType("bit").IsRequired();
            // tinyint holds 0 to 255, so every SortMode value written must fit that range.
            Property(x => x.SortMode).HasColumnName("SortMode").HasColumnType("tinyint").IsRequired();
            Property(x => x.IsTaxPayer).HasColumnName("IsTaxPayer").HasColumnType("bit").IsRequired();
            Property(x => x.IsCBCGroup).HasColumnName("IsCBCGroup").HasColumnType("bit").IsRequired();
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();
            Property(x => x.DesignatedEntityCompanyID).HasColumnName("DesignatedEntityCompanyID").HasColumnType("int").IsOptional();

            // Foreign keys
            HasOptional(a => a.Company).WithMany(b => b.Group).HasForeignKey(c => c.DesignatedEntityCompanyID).WillCascadeOnDelete(false);
            // The designated company link above is optional, so a group whose
            // DesignatedEntityCompanyID is null has no Company. The reporting currency and both
            // audit users are required. Because cascade delete is off, a Company, Currency or User
            // that a group refers to cannot be deleted while that reference stands.
            HasRequired(a => a.CreatedByUser).WithMany(b => b.Group_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.Currency).WithMany(b => b.Group).HasForeignKey(c => c.ReportingCurrencyID).WillCascadeOnDelete(false);
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.Group_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
        }
    }
}
