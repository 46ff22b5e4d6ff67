/*
 * Maps JournalTemplate to tbl_JournalTemplate on top of
 * ModifiedFieldsWithActiveBaseObjectConfiguration, with the identity key JournalTemplateID and
 * four required nvarchar columns. The default constructor forwards the "dbo" schema.
 */
namespace RenveFen.Framework.Model.Configurations
{
	using System.ComponentModel.DataAnnotations.Schema;
	using RenveFen.Framework.Model.Entities;

	/// <summary></summary>
	public class JournalTemplateConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<JournalTemplate>
	{
		/// <summary></summary>
		public JournalTemplateConfiguration()
			: this("dbo")
		{
		}

		/// <summary></summary>
		public JournalTemplateConfiguration(string schema)
		{
			ToTable("tbl_JournalTemplate", schema);
			HasKey(x => x.JournalTemplateID);

			Property(x => x.JournalTemplateID).HasColumnName(@"JournalTemplateID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
			// These nvarchar columns keep Unicode text, unlike the varchar columns of the
			// integration tables. Code holds at most 50 characters, and the unique index below
			// makes a second template with an existing code fail on insert.
			Property(x => x.Code).HasColumnName(@"Code").HasColumnType("nvarchar").IsRequired().HasMaxLength(50);
			Property(x => x.Description).HasColumnName(@"Description").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
			Property(x => x.DRDisplayText).HasColumnName(@"DRDisplayText").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
			Property(x => x.CRDisplayText).HasColumnName(@"CRDisplayText").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);

			// Index constraints
			HasIndex(x => x.Code).HasName("IX_tbl_JournalTemplate").IsUnique();
		}
	}
}
