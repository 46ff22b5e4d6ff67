/*
 * Maps ControlledForeignCompanyHistory to a table of the same name in the given schema, "dbo" by
 * default, without the tbl_ prefix that the other tables here carry. Each row ties one event to
 * its parent company through a required foreign key and records the users who created it and last
 * changed it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;


namespace RenveFen.Framework.Model
{
    public class ControlledForeignCompanyHistoryConfiguration : EntityTypeConfiguration<ControlledForeignCompanyHistory>
    {
        public ControlledForeignCompanyHistoryConfiguration() : this("dbo")
        {
        }

        public ControlledForeignCompanyHistoryConfiguration(string schema)
        {
            ToTable("ControlledForeignCompanyHistory", schema);
            HasKey(x => x.Id);

            // The database assigns Id on insert as an identity column.
            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.ControlledForeignCompanyId).HasColumnName("ControlledForeignCompanyId").HasColumnType("int").IsRequired();
            // These date columns are datetime2, unlike the datetime columns of CTCItem and
            // CountryCode, so they keep the wider range and finer precision of DateTime.
            Property(x => x.ActionDate).HasColumnName("ActionDate").HasColumnType("datetime2").IsRequired();
            Property(x => x.Action).HasColumnName("Action").HasColumnType("int").IsRequired();
            // Scale 13 within precision 28 leaves 15 integer digits, so a value of 12.5 is stored
            // as 12.5000000000000.
            Property(x => x.OwnershipPercentage).HasColumnName("OwnershipPercentage").HasColumnType("decimal").IsRequired().HasPrecision(28, 13);
            Property(x => x.CfcQualification).HasColumnName("CfcQualification").HasColumnType("bit").IsRequired();
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime2").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime2").IsRequired();

            // Foreign keys
            HasRequired(a => a.ControlledForeignCompany).WithMany(b => b.ControlledForeignCompanyHistory).HasForeignKey(c => c.ControlledForeignCompanyId).WillCascadeOnDelete(false); // FK_ControlledForeignCompanyHistory_ControlledForeignCompany
            // The two user relations each name their own collection on User, which keeps the
            // creator and modifier links apart; no relation here cascades on delete.
            HasRequired(a => a.CreatedByUser).WithMany(b => b.ControlledForeignCompanyHistory_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // FK_ControlledForeignCompanyHistory_User
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.ControlledForeignCompanyHistory_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // FK_ControlledForeignCompanyHistory_User1
        }
    }
}
