/*
 * Extension methods that copy field values between entity objects and the matching Data objects,
 * in either direction, plus two that read a row of a DevExpress spreadsheet sheet into a Data cell
 * or grouping. Each CopyFrom assigns the target's fields and returns the instance it was called
 * on, so a call can be chained onto a new object, as the integration-column copy does for its
 * source column. Integration column and definition settings are held as a JSON string on the
 * entity side: they are serialized when copied to the entity and, for columns, deserialized when
 * copied back.
 */
using System;
using System.Data.Entity;
using RenveFen.Framework;
using RenveFen.Framework.Cache;
using RenveFen.Framework.Model.Entities;
using Newtonsoft.Json;
using RenveFen.Framework.Model;
using MergedReport = RenveFen.Framework.Model.Entities.MergedReport;
using UserSetting = RenveFen.Framework.Model.Entities.UserSetting;
using UserUserGroup = RenveFen.Framework.Model.Entities.UserUserGroup;
using Workbook = RenveFen.Framework.Model.Entities.Workbook;
using WorksheetAttachment = RenveFen.Framework.Model.Entities.WorksheetAttachment;
using WorksheetMapping = RenveFen.Framework.Model.Entities.WorksheetMapping;

namespace RenveFen.Logic
{
  public static partial class InitHelper
  {
    #region CopyFrom methods

    /// <summary>
    /// Entity keys carry the type name (CompanyGroupID, UserSettingID and so on), while every Data
    /// object shown here keeps its key in ID.
    /// </summary>
    public static Data.CompanyGroups CopyFrom(this Data.CompanyGroups self, CompanyGroup item)
    {
      self.ID = item.CompanyGroupID;
      self.CompanyID = item.CompanyID;
      self.GroupID = item.GroupID;

      return self;
    }

    public static Data.UserSetting CopyFrom(this Data.UserSetting self, UserSetting item)
    {
      self.ID = item.UserSettingID;
      self.UserID = item.UserID;
      self.CalculationDisplayMode = item.CalculationDisplayMode;
      self.DefaultUserGroupID = item.DefaultUserGroupID;

      return self;
    }

    public static Data.UserUserGroup CopyFrom(this Data.UserUserGroup self, UserUserGroup item)
    {
      self.ID = item.UserUserGroupID;
      self.UserID = item.UserID;
      self.UserGroupID = item.UserGroupID;

      return self;
    }

    public static Data.Workbook CopyFrom(this Data.Workbook self, Workbook item)
    {
      self.ID = item.WorkbookID;
      self.CalculationType = item.CalculationType;
      self.CalculationID = item.CalculationID;
      self.SetOriginalFile(item.OriginalFile);

      return self;
    }

    public static Data.WorksheetAttachment CopyFrom(this Data.WorksheetAttachment self, WorksheetAttachment item)
    {
      self.ID = item.WorksheetAttachmentID;
      self.CalculationType = item.CalculationType;
      self.CalculationID = item.CalculationID;
      self.DefinedName = item.DefinedName;
      self.Sequence = item.Sequence;
      self.FileName = item.FileName;

      return self;
    }

    public static Data.WorksheetMapping CopyFrom(this Data.WorksheetMapping self, WorksheetMapping item)
    {
      self.ID = item.WorksheetMappingID;
      self.CalculationType = item.CalculationType;
      self.CalculationID = item.CalculationID;
      self.ItemType = item.ItemType;
      self.ItemID = item.ItemID;
      self.WorksheetRow = item.WorksheetRow;
      self.SignChange = item.SignChange;
      self.Percentage = item.Percentage;

      return self;
    }

    /// <summary>
    /// A row of the hidden mapping sheet as GetMappingInfo reads it: the row index is the id, column A's
    /// link (without its "=") the sheet location and column B the location name.
    /// </summary>
    public static Data.WorksheetCell CopyFrom(this Data.WorksheetCell self, DevExpress.Spreadsheet.CellRange row)
    {
      (int id, bool isInvalid, double value, string locationName, string sheetLocation) = RenveFen.Utilities.WorkbookUtils.GetMappingInfo(row);
      // GetMappingInfo also returns a value, which is not kept on the cell.
      self.ID = id;
      self.SheetLocation = sheetLocation;
      self.LocationName = locationName;
      self.IsInvalid = isInvalid;

      return self;
    }

    /// <summary>
    /// A row of the hidden grouping sheet as WorkbookUtils.AddGrouping writes it: the name in column A and
    /// links to the opening and closing cells in columns B and C (read without their "="); the row index is the id.
    /// </summary>
    public static Data.WorksheetGrouping CopyFrom(this Data.WorksheetGrouping self, DevExpress.Spreadsheet.CellRange row)
    {
      // TopRowIndex is zero-based, so a grouping on the sheet's sixth row gets ID 5.
      self.ID = row.TopRowIndex;
      self.GroupingName = row[0, 0].DisplayText;
      // A cell with no formula gives an empty string instead of failing on null, and TrimStart
      // drops the leading "=", so "=Sheet1!B4" is stored as "Sheet1!B4".
      self.OBCell = (row[0, 1].Formula ?? string.Empty).TrimStart('=');
      self.CBCell = (row[0, 2].Formula ?? string.Empty).TrimStart('=');

      return self;
    }

    public static Data.WorksheetReport CopyFrom(this Data.WorksheetReport self, MergedReport item)
    {
      // The shared merged-report fields are copied first, then the worksheet-specific row.
      CopyMergedReportData(self, item);

      // A null WorksheetRow is stored as -1.
      self.WorksheetRow = item.WorksheetRow ?? -1;

      return self;
    }

    /// <summary>
    /// The owning definition's id comes from the caller, not from item.
    /// </summary>
    public static IntegrationColumn CopyFrom(this IntegrationColumn self, Data.DataIntegration.IntegrationColumn item, int integrationDefinitionID)
    {
      self.ID = item.ID;
      self.UniqueID = item.UniqueID;
      self.Name = item.Name;
      // The column type is stored by its enum name, which the reverse copy parses back.
      self.Type = item.Type.ToString();
      // A column with no source column gets a null SourceColumnID.
      self.SourceColumnID = item.SourceColumn?.ID;
      self.IntegrationDefinitionID = integrationDefinitionID;
      // Json.NET writes null Settings as the text "null".
      self.Settings = JsonConvert.SerializeObject(item.Settings);
      self.Active = item.Active;
      self.TagValues = item.TagValues;
      self.Sequence = item.Sequence;
      self.IsPartOfUniqueKey = item.IsPartOfUniqueKey;

      return self;
    }

    public static Data.DataIntegration.IntegrationColumn CopyFrom(this Data.DataIntegration.IntegrationColumn self, IntegrationColumn item)
    {
      self.ID = item.ID;
      self.UniqueID = item.UniqueID;
      self.Name = item.Name;
      // Parsing ignores case, so "text" and "Text" map to the same member; a name that matches no
      // member throws.
      self.Type = (Data.DataIntegration.IntegrationColumnType)Enum.Parse(typeof(Data.DataIntegration.IntegrationColumnType), item.Type, true);
      // The source column is built through this same method, so its own source column, and so on
      // down the chain, is copied too.
      self.SourceColumn = item.IntegrationColumn_SourceColumnID == null ? null : new Data.DataIntegration.IntegrationColumn().CopyFrom(item.IntegrationColumn_SourceColumnID);
      self.TagValues = item.TagValues;
      self.Active = item.Active;
      // Settings stored as "null" deserialize to null, which is replaced with a fresh settings
      // object so callers always get one.
      self.Settings = JsonConvert.DeserializeObject<Data.DataIntegration.IntegrationColumnSettings>(item.Settings) ?? new Data.DataIntegration.IntegrationColumnSettings();
      self.Sequence = item.Sequence;
      self.IsPartOfUniqueKey = item.IsPartOfUniqueKey;

      return self;
    }

    public static IntegrationDefinition CopyFrom(this IntegrationDefinition self, Data.DataIntegration.IntegrationDefinition item)
    {
      self.ID = item.ID;
      self.EffectiveDate = item.EffectiveDate;
      self.WorkBookID = item.WorkBookID;
      self.SheetName = item.SheetName;
      self.Active = item.Active;
      self.IsReconSheet = item.IsReconSheet;
      // Definition settings are turned into JSON here; no reverse copy for definitions appears in
      // this file.
      self.Settings = JsonConvert.SerializeObject(item.Settings);
      return self;
    }

    public static JournalPushingDefinition CopyFrom(this JournalPushingDefinition self, Data.DataIntegration.JournalPushingDefinition item)
    {
      self.ID = item.ID;
      self.TaxPeriodID = item.TaxPeriodID;
      self.Active = item.Active;
      self.LastEditDate = item.LastEditDate;
      self.LastEditBy = item.LastEditBy;
      // Journal pushing settings are copied unchanged in both directions, with no JSON step.
      self.Settings = item.Settings;
      self.TemplateType = item.TemplateType;
      return self;
    }

    public static Data.DataIntegration.JournalPushingDefinition CopyFrom(this Data.DataIntegration.JournalPushingDefinition self, JournalPushingDefinition item)
    {
      self.ID = item.ID;
      self.TaxPeriodID = item.TaxPeriodID;
      // The tax period is copied into the object self already holds, so self.TaxPeriod must exist
      // whenever item carries one; with no tax period on item, self's stays as it was.
      if (item.TaxPeriod != null)
      {
        self.TaxPeriod.CopyFrom(item.TaxPeriod);
      }
      self.Active = item.Active;
      self.LastEditDate = item.LastEditDate;
      self.LastEditBy = item.LastEditBy;
      self.Settings = item.Settings;
      self.TemplateType = item.TemplateType;

      return self;
    }

    #endregion
  }
}
