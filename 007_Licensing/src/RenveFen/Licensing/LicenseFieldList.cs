/*
 * Keeps a license's fields as a list searchable by exact, case-sensitive name, and supplies the
 * standard field names. AddDefaultFields either installs a fresh default list or appends only the
 * defaults whose names are missing, so existing fields and their values are kept.
 */
using System.Collections.Generic;
using System.Linq;

namespace RenveFen.Licensing
{
    public class LicenseFieldList : List<LicenseField>
    {
        public const string LicenseIdFieldName = "LicID";
        public const string ExpiryDateFieldName = "ExpDate";
        public const string LicensedUsersFieldName = "Lic#";
        public const string CompanyNameFieldName = "Company";
        public const string NotesFieldName = "Notes";

        /// <summary>
        /// SingleOrDefault returns null when no field has the name and throws
        /// InvalidOperationException when two or more share it, so names must stay unique.
        /// </summary>
        public LicenseField this[string name]
        {
            get
            {
                var licenseField = this.SingleOrDefault
                                            (
                                                x => x.Name == name
                                            );

                return licenseField;
            }
        }
        /// <summary>
        /// Any stops at the first match, so unlike the indexer it does not throw on duplicate
        /// names.
        /// </summary>
        public bool ContainsFieldWithName(string name)
        {
            var contains = this.Any(x => x.Name == name);

            return contains;
        }

        /// <summary>
        /// NotesFieldName is not among the defaults. Example: a key whose Fields hold only
        /// "Company" gets "LicID", "Lic#" and "ExpDate" appended, and its own "Company" entry
        /// stays. Each call builds new field objects, so two keys never share them.
        /// </summary>
        public static void AddDefaultFields(LicenseKey licenseKey)
        {
            var defaultFieldList = new LicenseFieldList
                                       {
                                           new LicenseField(typeof (string), LicenseIdFieldName),
                                           new LicenseField(typeof (uint), LicensedUsersFieldName),
                                           new LicenseField(typeof(System.DateTime), ExpiryDateFieldName),
                                           new LicenseField(typeof(string), CompanyNameFieldName),
                                       };

            if (licenseKey.Fields == null)
            {
                licenseKey.Fields = defaultFieldList;
            }
            else
            {
                foreach (var defaultField in defaultFieldList)
                {
                    if (!licenseKey.Fields.ContainsFieldWithName(defaultField.Name))
                    {
                        licenseKey.Fields.Add(defaultField);
                    }
                }
            }
        }
    }
}
