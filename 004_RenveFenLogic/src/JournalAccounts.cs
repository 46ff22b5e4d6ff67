/*
 * Translates legacy journal account names and journal types on JournalGrouping objects into their
 * newer names. A fixed account-name table is used for forward and reverse lookups and for
 * remapping both sides of a grouping. An ordered list of type rules rewrites a grouping's journal
 * type from its current type and accounts. MapUpdatedJournalNames is a separate hard-coded rewrite
 * of whole groupings that does not use either table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Framework.Model;
using RenveFen.Framework.Model.Entities;
using RenveFen.Utilities.Extensions;
using Tracer = RenveFen.Tracer.Serilog.Adapters.ITraceAdapter;
using TracerManager = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter;

namespace RenveFen.Logic
{
    public static class JournalAccounts
    {
        static RenveFen.Tracer.Serilog.Adapters.ITraceAdapter _tracer = TracerManager.GetLogger(typeof(JournalAccounts));

        /// <summary>
        /// This dictionary will remap old journal names to new ones
        /// key = old name, value = new name
        /// </summary>
        private static Dictionary<string, string> _journalAccountRemappings
        {
            get
            {
                // A new dictionary is built on every access, so changes made to a returned
                // instance are not kept.
                var accountRemappings = new Dictionary<string, string>
            {
                {"Deferred tax income statement", "Deferred tax - profit or (loss)"},
                {"Deferred tax balance sheet", "Deferred tax - asset or (liability)"},
                {"Current tax expense", "Current tax - profit or (loss)"},
                {"Current tax liability", "Current tax - asset or (liability)"}
            };
                return accountRemappings;
            }

        }

        /// <summary>
        /// This is a list of rules to remap journal types
        /// </summary>
        private static List<Func<JournalGrouping, string>> _journalTypeRemappings
        {
            get
            {
                // Each rule returns either a new type or null when it does not apply. For a
                // standing journal with DR "Equity" and CR "Deferred tax income statement", the
                // first two rules both match; they are applied in order, so the later "profit or
                // loss" result replaces "equity".
                var typeRemappings = new List<Func<JournalGrouping, string>>
            {
                x => x.JournalType == "Deferred tax - standing journal" && (x.DRJournal == "Equity" || x.CRJournal == "Equity") ? "Deferred tax - standing journal - equity" : null,
                x => x.JournalType == "Deferred tax - standing journal" && (x.DRJournal == "Deferred tax income statement" || x.CRJournal == "Deferred tax income statement") ? "Deferred tax - standing journal - profit or loss" : null,
                x => x.JournalType == "Deferred tax - standing journal" && (x.CRJournal == "OCI - Other") ? "Deferred tax - standing journal - OCI" : null,
                x => x.JournalType == "Current tax expense" ? "Current tax - profit or (loss)" : null

            };
                return typeRemappings;
            }

        }

        /// <summary>
        /// Convienience function to remap an old journal name to the new name
        /// </summary>
        /// <param name="currentName"></param>
        /// <returns></returns>
        public static string RemapJournalAccountName(string currentName)
        {
            // TryGetValue uses the default string comparer, so matching is exact and
            // case-sensitive; names not in the table are returned unchanged, and a null name
            // throws ArgumentNullException.
            string newName;
            // remap account name
            if (_journalAccountRemappings.TryGetValue(currentName, out newName))
            {
                return newName;
            }
            else
            {
                return currentName;
            }
        }

        /// <summary>
        /// Convienience function to remap an new journal name back to the old name
        /// </summary>
        /// <param name="newName"></param>
        /// <returns></returns>
        public static string ReverseMapJournalAccountName(string newName)
        {
            // Each value in the table is unique, so at most one entry can match. With no match,
            // the default KeyValuePair has a null Key and the input is returned. For example,
            // "Current tax - asset or (liability)" maps back to "Current tax liability".
            var kvp = _journalAccountRemappings.SingleOrDefault(x => x.Value == newName);

            return kvp.Key ?? newName;
        }

        /// <summary>
        /// The type rules run before the accounts are renamed because they test the old names, such
        /// as "Deferred tax income statement". If the accounts were renamed first, the profit or
        /// loss rule could no longer match.
        /// </summary>
        public static void RemapJournalAccountsAndTypes(JournalGrouping journalGrouping)
        {
            // remap type
            _journalTypeRemappings.ForEach(x =>
            {
                var jt = x(journalGrouping);
                if (jt != null) journalGrouping.JournalType = jt;
            });

            // The credit and debit accounts are looked up separately in the same table that
            // RemapJournalAccountName uses.
            _journalAccountRemappings.DoIfContainsKey(journalGrouping.CRJournal, s => journalGrouping.CRJournal = s);
            _journalAccountRemappings.DoIfContainsKey(journalGrouping.DRJournal, s => journalGrouping.DRJournal = s);

        }

        /// <summary>
        /// Only the dictionary keys are changed, in place; the item lists are not touched.
        /// </summary>
        public static void RemapJournalAccountsAndTypes(Dictionary<JournalGrouping, List<TaxJournalItem>> journalGroupings)
        {
            foreach (var group in journalGroupings)
            {
                RemapJournalAccountsAndTypes(group.Key);
            }
        }

        public static void MapUpdatedJournalNames(Dictionary<JournalGrouping, List<TaxJournalItem>> journalGroupings)
        {
            foreach (var group in journalGroupings)
            {
                // Setting DR to "Deferred tax - profit or (loss)" here means the switch below
                // matches no case for this grouping, so this rewrite is never overridden.
                if (group.Key.CRJournal == "Deferred tax income statement")
                {
                    group.Key.CRJournal = "Deferred tax - asset or (liability)";
                    group.Key.DRJournal = "Deferred tax - profit or (loss)";
                    group.Key.JournalType = "Deferred tax - standing journal - profit or loss";
                }
                // Groupings whose debit account is not listed, and whose credit account did not
                // match above, are left as they are.
                switch (group.Key.DRJournal)
                {
                    case "Current tax expense":
                        // When the debit account is "Current tax expense", the replacement profit
                        // or loss name goes on the credit side and the asset or liability name
                        // goes on the debit side.
                        group.Key.CRJournal = "Current tax - profit or (loss)";
                        group.Key.DRJournal = "Current tax - asset or (liability)";
                        group.Key.JournalType = "Current tax - profit or (loss)";
                        break;
                    case "Equity":
                        group.Key.CRJournal = "Deferred tax - asset or (liability)";
                        group.Key.DRJournal = "Deferred tax - equity";
                        group.Key.JournalType = "Deferred tax - standing journal - equity";
                        break;
                    case "OCI - Other":
                        group.Key.CRJournal = "Deferred tax - asset or (liability)";
                        group.Key.DRJournal = "Deferred tax - OCI - Other";
                        group.Key.JournalType = "Deferred tax - standing journal - OCI";
                        break;
                }
            }
        }
    }
}
