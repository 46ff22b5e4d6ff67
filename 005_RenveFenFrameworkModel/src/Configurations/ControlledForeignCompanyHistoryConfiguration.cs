/*
 * Maps ControlledForeignCompanyHistory rows, each tied to one controlled foreign company and
 * holding an action code, action date, ownership percentage and qualification flag. The
 * parameterless constructor supplies "dbo" as the schema.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    public class ControlledForeignCompanyHistoryConfiguration : ModifiedFieldsBaseObjectConfiguration<ControlledForeignCompanyHistory>
    {
        public ControlledForeignCompanyHistoryConfiguration()
            : this("dbo")
        {
        }

        public ControlledForeignCompanyHistoryConfiguration(string schema)
        {
            ToTable("ControlledForeignCompanyHistory", schema);
            HasKey(x => x.Id);

            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.ControlledForeignCompanyId).HasColumnName("ControlledForeignCompanyId").HasColumnType("int").IsRequired();
            Property(x => x.ActionDate).HasColumnName("ActionDate").HasColumnType("datetime2").IsRequired();
            // Action is stored as a plain int column; if the property is an enum, Entity Framework
            // writes its numeric value.
            Property(x => x.Action).HasColumnName("Action").HasColumnType("int").IsRequired();
            // decimal(28,13) keeps 13 digits after the point and 15 before it, so 25.5 is stored
            // as 25.5000000000000. The column defaults to 0.
            Property(x => x.OwnershipPercentage).HasColumnName("OwnershipPercentage").HasColumnType("decimal").IsRequired().HasPrecision(28,13).HasDefaultSqlValue("0");
            // The qualification flag is a NOT NULL bit with a "0" default.
            Property(x => x.CfcQualification).HasColumnName("CfcQualification").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");

            // Foreign keys
            HasRequired(a => a.ControlledForeignCompany).WithMany(b => b.ControlledForeignCompanyHistory).HasForeignKey(c => c.ControlledForeignCompanyId).WillCascadeOnDelete(false);
        }
    }
}
