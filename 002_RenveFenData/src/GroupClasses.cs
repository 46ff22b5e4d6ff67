/*
 * Holds a user group record that derives from XmlObject and an UpdateInfo record that does not;
 * both are public-field containers, and UserGroup.ToString returns Name.
 */
using RenveFen.Utilities;

namespace RenveFen.Data
{
    /// <summary>
    /// User Group Class
    /// </summary>
    public class UserGroup : XmlObject
    {
        //Fields
        public int ID;
        public string Name;
        public int AccessLevel;
        public string AdditionalData;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public UserGroup()
            : base("usrGrp")
        {

        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class UpdateInfo
    {
        public int ID;
        public string VersionNumber;
        public string Description;
        public string FileName;
        /// <summary>
        /// Explicitly null until assigned, so callers must check it before reading its length.
        /// </summary>
        public string[] UpdateFile = null;

        public UpdateInfo()
        {

        }
    }
}
