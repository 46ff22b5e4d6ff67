using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// Runs the database's named calculation scripts (stored procedures such as BaseTaxCalc) for a context.
    /// </summary>
    public class DatabaseScriptHelper
    {
        private readonly Func<Database> _database;

        public DatabaseScriptHelper(Func<Database> database)
        {
            _database = database;
        }

        /// <summary>
        /// Executes the script on every call (nothing is cached or skipped). The keys of <paramref name="parameters"/>
        /// are the script's parameter names with their '@'; the values are sent as SQL parameters.
        /// </summary>
        public void ExecuteScriptAlways(string scriptName, Dictionary<string, object> parameters)
        {
            var sqlParameters = (parameters ?? new Dictionary<string, object>())
                .Select(p => new SqlParameter(p.Key, p.Value ?? DBNull.Value))
                .ToArray();
            var sql = $"dbo.[{scriptName}] " + string.Join(", ", sqlParameters.Select(p => $"{p.ParameterName} = {p.ParameterName}"));
            _database().ExecuteSqlCommand(sql, sqlParameters.Cast<object>().ToArray());
        }
    }
}
