using System;
using System.Linq;


namespace RenveFen.Data.DataIntegration
{
    /// <summary>
    /// This class defines the definintion of an IntegrationColumn that has a Name, Sequence, Type,
    /// AutoGeneratesClassifierPickerColumn, can be mapped to a SourceColumn.
    /// </summary>
    public class IntegrationColumn
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public Guid UniqueID { get; set; }
       
        public IntegrationColumnType Type { get; set; }

        /// <summary>
        /// Returns true if the Type is Classifier and no grouping is applied
        /// </summary>
        public bool AutoGeneratesClassifierPickerColumn
        {
            get {

                // Settings is assumed non-null here; the constructor sets it, but a caller or
                // deserializer that assigns null would make this throw for Classifier columns.
                if (Type == IntegrationColumnType.Classifier && this.Settings.GroupFormula == null)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Is the value recieved form user tagging ClassifierPicker, Tag and UnMapped?
        /// </summary>
        public bool UserEditable
        {
            get {

                if(Type == IntegrationColumnType.ClassifierPicker || Type == IntegrationColumnType.Tag || Type == IntegrationColumnType.UnMapped)
                    return true;

                return false;
            }
            
        }

        /// <summary>
        /// Returns true for any column that is neither user editable nor a classifier.
        /// </summary>
        public bool DataColumn
        {
            get
            {
                // A Classifier column is excluded even though it is not user editable, so
                // DataColumn holds only for types outside the user-editable three and Classifier.
                if (UserEditable || Type == IntegrationColumnType.Classifier)
                    return false;

                return true;
            }
        }


        /// <summary>
        /// This holds the sourcec column that some other column links to
        /// </summary>
        public IntegrationColumn SourceColumn { get; set; }

        /// <summary>
        /// If columns are disabled user cant tag data mapped to those columns
        /// </summary>
        public bool Active { get; set; } = true;


        /// <summary>
        /// The combination of all IsPartOfUniqueKey field set to true defines that row
        /// If two rows have same values for columns having IsPartOfUniqueKey set true
        /// One of tags feadback will then overwrite the other
        /// </summary>
        public bool IsPartOfUniqueKey { get; set; } = false;

        /// <summary>
        /// Move this Column before or after a particular column in the list of columns
        /// </summary>
        public int Sequence { get; set; }

        /// <summary>
        /// is the the IntegrationColumn Type tag we hold the different values for tags
        /// ex tax Law, tax treaty
        /// </summary>
        public string TagValues { get; set; }

        /// <summary>
        /// Definition for columns special settings
        /// </summary>
        public IntegrationColumnSettings Settings { get; set; }

        public IntegrationColumn()
        {
            try
            {
                // Each new column gets a fresh UniqueID, so two columns built separately never
                // share one even when their definitions are copied.
                UniqueID = Guid.NewGuid();
                Settings = new IntegrationColumnSettings();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Provide column information
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            try
            {
                // SourceColumn may be null, so only its name is read through the null-conditional
                // operator and an empty slot is printed for it.
                string columnInfo = string.Format("ID:{0} Name:{1} type:{2} autoGeneratesClassifierPickerColumn:{3} sourceColumn:{4} GUID:{5}",
                                        ID, Name, Type.ToString(), AutoGeneratesClassifierPickerColumn, SourceColumn?.Name, UniqueID);
                return columnInfo;

            }
            catch (Exception ex)
            {

                throw;
            }
        }

        /// <summary>
        /// To save a data set we need a definition against which it will be mapped
        /// So this method is used to copy definitions of columns from one column to another
        /// It will copy Name, type, source coumn reference, acive, sequence, tagvalues, settings and IsPartOfUniqueKey
        /// It will not copy identifire and unique id as they needs to be new anyway 
        /// </summary>
        /// <param name="column">A Column that we want to copy definition to</param>
        public void CopyDefinitionTo(IntegrationColumn column)
        {
            // ID and UniqueID are left untouched, so the target keeps its own identity and only
            // takes on this column's definition.
            try
            {
                column.Name = Name;
                column.Type = Type;
                // SourceColumn is copied as a reference, so the target still links to the same
                // source column object rather than to a copy of it.
                column.SourceColumn = SourceColumn;
                column.Active = Active;
                column.Sequence = Sequence;
                column.TagValues = TagValues;
                // Settings is assigned by reference, not cloned, so both columns share one
                // settings object and a change made through either column shows in the other.
                column.Settings = Settings;
                column.IsPartOfUniqueKey = IsPartOfUniqueKey;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

    }
}
