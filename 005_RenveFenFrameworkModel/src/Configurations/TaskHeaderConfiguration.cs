/*
 * Maps TaskHeader to tbl_TaskHeader. The mapping covers a database-generated GUID key, a short
 * task type code, an optional sender, a required recipient, optional associated header and
 * calculation values, and completion fields. The Infrastructure using supplies the default-value
 * helper applied to IsDone.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    public class TaskHeaderConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<TaskHeader>
    {         
        public TaskHeaderConfiguration()
            : this("dbo")
        {
        }
    
        public TaskHeaderConfiguration(string schema) 
        {
            this.ToTable("tbl_TaskHeader", schema);
            this.HasKey(x => x.TaskHeaderID);

            this.Property(x => x.TaskHeaderID).HasColumnName(@"TaskHeaderID").HasColumnType("uniqueidentifier").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // TaskType has a 10-character limit, so longer codes are rejected on save.
            this.Property(x => x.TaskType).HasColumnName(@"TaskType").HasColumnType("nvarchar").IsRequired().HasMaxLength(10);
            this.Property(x => x.SenderID).HasColumnName(@"SenderID").HasColumnType("int").IsOptional();
            this.Property(x => x.RecipientID).HasColumnName(@"RecipientID").HasColumnType("int").IsRequired();
            // AssociatedHeaderID and AssociatedCalculation are plain columns; EF adds no
            // navigation or foreign key for them here.
            this.Property(x => x.AssociatedHeaderID).HasColumnName(@"AssociatedHeaderID").HasColumnType("int").IsOptional();
            this.Property(x => x.AssociatedCalculation).HasColumnName(@"AssociatedCalculation").HasColumnType("nvarchar").IsOptional().HasMaxLength(200);
            this.Property(x => x.Title).HasColumnName(@"Title").HasColumnType("nvarchar").IsOptional();
            this.Property(x => x.DueDate).HasColumnName(@"DueDate").HasColumnType("datetime").IsOptional();
            // The default is given as the SQL text "0", the false value of a bit column.
            this.Property(x => x.IsDone).HasColumnName(@"IsDone").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            this.Property(x => x.StateTypeID).HasColumnName(@"StateTypeID").HasColumnType("int").IsRequired();
            this.Property(x => x.ReviewingStage).HasColumnName(@"ReviewingStage").HasColumnType("int").IsRequired();
            this.Property(x => x.DateCompleted).HasColumnName(@"DateCompleted").HasColumnType("datetime").IsOptional();
            // Sender and Recipient each name their own inverse collection, so EF keeps the two
            // foreign keys as separate relationships. A null SenderID is allowed, while
            // RecipientID must always be set, and neither relationship cascades on delete.
            this.HasOptional(a => a.Sender).WithMany(b => b.TaskHeader_SenderID).HasForeignKey(c => c.SenderID).WillCascadeOnDelete(false);
            this.HasRequired(a => a.Recipient).WithMany(b => b.TaskHeader_RecipientID).HasForeignKey(c => c.RecipientID).WillCascadeOnDelete(false);
        }
    }
}
