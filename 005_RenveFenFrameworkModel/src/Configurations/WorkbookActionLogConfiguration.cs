/*
 * Maps WorkbookActionLog to tbl_WorkbookActionLog, a log table keyed on ID and WorkbookID
 * together, with no relationships or indexes. Only the two key columns are required.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

using Audit.EntityFramework;

using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    using System.Data.Entity.ModelConfiguration;

    // WorkbookActionLog
    public class WorkbookActionLogConfiguration : EntityTypeConfiguration<WorkbookActionLog>
    {
        public WorkbookActionLogConfiguration()
            : this("dbo")
        {
        }
 
        public WorkbookActionLogConfiguration(string schema)
        {
            ToTable("tbl_WorkbookActionLog", schema);
            // The key is composite, so looking a row up by key takes both values, ID first and
            // then WorkbookID, in the order given here.
            HasKey(x => new { x.ID, x.WorkbookID });

            Property(x => x.ID).HasColumnName(@"ID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // ID is generated by the database but WorkbookID is not, so the caller sets WorkbookID
            // before saving and the database fills in ID.
            Property(x => x.WorkbookID).HasColumnName(@"WorkbookID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            // The date, user and data block columns are all nullable, so a log row may record none
            // of them.
            Property(x => x.DateSaved).HasColumnName(@"DateSaved").HasColumnType("datetime").IsOptional();
            Property(x => x.SavedByUser).HasColumnName(@"SavedByUser").HasColumnType("int").IsOptional();
            Property(x => x.DataBlock).HasColumnName(@"DataBlock").HasColumnType("nvarchar(max)").IsOptional();
        }
    }
}
