/*
 * Extension and static helpers look up mapping, classifier and country records in in-memory lists;
 * the single-item lookups return a new empty object instead of null when nothing matches. Tags
 * join a type and a qualifier with a colon, and DecodeTag splits them back apart. A breadth-first
 * walk collects the classifier IDs below a tree node.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenveFen.Data
{
    public static class SelectHelper
    {
        public static WorksheetMapping SelectDetail(this IEnumerable<WorksheetMapping> items, string type, string valueQualifier, long itemID)
        {
            var searchTag = CreateTag(type, valueQualifier);
            // Both the rebuilt tag and itemID must match; for example, type "A" with qualifier "B"
            // searches for ItemType "A:B".
            return items.Where(c => c.ItemType == searchTag && c.ItemID == itemID).FirstOrDefault() ?? new WorksheetMapping();
        }

        public static string CreateTag(string type, string valueQualifier)
        {
            return type + ":" + valueQualifier;
        }

        public static Tuple<string, string> DecodeTag(string tag)
        {
            // Only the first two pieces are used; a tag without a colon makes tags[1] throw
            // IndexOutOfRangeException.
            var tags = tag.Split(':');
            string valueQualifier = tags[1];
            return Tuple.Create(tags[0], valueQualifier);
        }

        public static Classifier FilterItem(this List<Classifier> items, int classifierID)
        {
            return items.Where(item => item.ID == classifierID).FirstOrDefault() ?? new Classifier();
        }

        public static Classifier FilterByName(this List<Classifier> items, string name)
        {
            return items.Where(item => item.Name == name).FirstOrDefault() ?? new Classifier();
        }

        public static List<ClassifierTree> FilterByParent(this List<ClassifierTree> items, Guid? parentClassifierTreeID)
        {
            return items.Where(item => item.ParentClassifierTreeID == parentClassifierTreeID).ToList();
        }

        public static List<int> FilterDescendantClassifiers(this IEnumerable<ClassifierTree> items, Guid classifierTreeID)
        {
            List<int> descendants = new List<int>();
            List<ClassifierTree> itemList = new List<ClassifierTree>(items);
            // The start node seeds the worklist, but its own ClassifierID is never added, so only
            // descendants are returned.
            List<Guid> itemsToVisit = new List<Guid> { classifierTreeID };
            while (itemsToVisit.Count > 0)
            {
                // Taking from the front gives first-in, first-out order, so levels are visited
                // breadth-first.
                var item = itemsToVisit.ToList().First();
                itemsToVisit.Remove(item);

                List<ClassifierTree> children = itemList.Where(i => (i.ParentClassifierTreeID != null && i.ParentClassifierTreeID == item))?.ToList() ?? new List<ClassifierTree>();
                descendants.AddRange(children.Select(ct => ct.ClassifierID));
                itemsToVisit.AddRange(children.Select(i => i.ID));
                // Removing matched children from the working copy means each node is collected at
                // most once, and the loop ends.
                children.ForEach(ct => itemList.Remove(ct));
            }

            return descendants;
        }

        public static List<CountryCode> FilterByCountryOr3LetterCode(this List<CountryCode> items, string value)
        {
            // A null value throws here; lowercasing with the invariant culture makes the match
            // case-insensitive.
            value = value.ToLowerInvariant();
            return items.Where(item => item.Country.ToLowerInvariant().Contains(value) || item.ThreeLetterCode.ToLowerInvariant().Contains(value)).ToList();
        }
    }
}
