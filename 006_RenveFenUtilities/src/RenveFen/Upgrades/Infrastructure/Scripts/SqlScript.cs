/*
 * Wraps one SQL upgrade script's name and contents, deriving a script number and a ScriptType from
 * the name when constructed. The constructor calls the number parser and then the type parser, and
 * either one throws ArgumentException when the name does not fit its pattern, so no instance
 * exists with an unparsed number or type. TryParseScriptNumberFromName is also public, so callers
 * can test a name without constructing anything.
 */
using System;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Upgrades.Infrastructure.Scripts
{
    using Serilog;

    public class SqlScript
    {
        private readonly string _name;
        private readonly string _contents;
        private readonly int _scriptNumber;
        private readonly ScriptType _scriptType;

        static readonly LoggerAdapter _classLogger = LogManagerAdapter.GetLogger(typeof(SqlScript));

        public SqlScript(string name, string contents)
        {
            _name = name;
            _contents = contents;
            _scriptNumber = ParseScriptNumberFromName(name);
            _scriptType = ParseScriptTypeFromName(name);
        }

        private static int ParseScriptNumberFromName(string scriptName)
        {
            if(TryParseScriptNumberFromName(scriptName, out var scriptNumber) == false)
                throw new ArgumentException("scriptName");

            return scriptNumber;
        }

        private static ScriptType ParseScriptTypeFromName(string scriptName)
        {
            // A name with a backslash is a Change script whatever letter it starts with, and this
            // check runs before the prefix checks.
            if(scriptName.Contains("\\"))
                return ScriptType.Change;

            if(scriptName.StartsWith("C"))
                return ScriptType.Create;

            if(scriptName.StartsWith("G"))
                return ScriptType.General;

            if(scriptName.StartsWith("U"))
                return ScriptType.Change;

            if(scriptName.StartsWith("F"))
                return ScriptType.Fixes;
            
            throw new ArgumentException("scriptName");
        }

        public static bool TryParseScriptNumberFromName(string scriptName, out int scriptNumber)
        {
            var originalScriptName = scriptName;

            Log.Verbose("Trying to parse script number from {scriptName}", scriptName);

            // Stays -1 whenever the method returns false.
            scriptNumber = -1;

            // If we have a folder, strip it off first, since it's irrelevant here
            // and will just mess up our parsing
            if (scriptName.Contains("\\"))
            {
                // Drops everything up to and including the first backslash, so "Upd\\0042.sql"
                // leaves "0042.sql", which parses as 42 once ".sql" is removed. If that fails, the
                // prefix checks below run on the stripped text instead.
                scriptName = scriptName.Substring(scriptName.IndexOf("\\", StringComparison.Ordinal) + 1);
                
                Log.Verbose("Script name contains slashes, removed preceding text, now parsing {scriptName}", scriptName);

                if(int.TryParse(scriptName.Replace(".sql", string.Empty), out var newScriptNumber))
                {
                    Log.Verbose("Parsed number {newScriptNumber} from {originalScriptName}", newScriptNumber, originalScriptName);
                    scriptNumber = newScriptNumber;
                    return true;
                }
            }
                


            // If it's a create or general script, trim everything off
            // so we're left with just the two character number
            // in the middle
            if(scriptName.StartsWith("C") || scriptName.StartsWith("G"))
            {
                // Takes the characters at index 2 and 3, so "CR12_Tables.sql" gives "12". A name
                // shorter than four characters makes Substring throw instead of returning false.
                scriptName = scriptName.Substring(2, 2);
                
                Log.Verbose("Script is create or general, removing prefix, now parsing {scriptName}", scriptName);                
                
                if(int.TryParse(scriptName, out var newScriptNumber))
                {
                    Log.Verbose("Parsed number {newScriptNumber} from {originalScriptName}", newScriptNumber, originalScriptName);
                    scriptNumber = newScriptNumber;
                    return true;
                }
            }
            
            // Update & Fix scripts are easier, since they're
            // guaranteed to be the four digits
            // prior to the last 4 digits,
            // which are the datestamp
            if(scriptName.StartsWith("U") || scriptName.StartsWith("F"))
            {
                // Takes four characters starting eight from the end, so "U00420101" gives "0042",
                // which parses as 42.
                scriptName = scriptName.Substring(scriptName.Length - 8, 4);

                Log.Verbose("Script is update or fix, removing date stamp, now parsing {scriptName}", scriptName);
                
                if(int.TryParse(scriptName, out var newScriptNumber))
                {
                    Log.Verbose("Parsed number {newScriptNumber} from {originalScriptName}", newScriptNumber, originalScriptName);
                    scriptNumber = newScriptNumber;
                    return true;
                }
            }
            
            // Reached when no branch matched or a matched branch's text was not an integer.
            Log.Warning("Could not parse script number from {scriptName}", originalScriptName);
            return false;
        }

        /// <summary>
        /// Read-only, so the values stay as the constructor set them.
        /// </summary>
        public string Name => _name;
        public string Contents => _contents;
        public int ScriptNumber => _scriptNumber;
        public ScriptType ScriptType => _scriptType;
    }
}
