/*
 * Plain data shape for one migration history entry: the migration id, context key, product
 * version, and the time it was applied.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;

namespace RenveFen.Framework.Model.Infrastructure
{
    public class RenveFenHistoryRow
    {
        public string MigrationId { get; set; }
        public string ContextKey { get; set; }
        public string ProductVersion { get; set; }
        public DateTime DateApplied { get; set; }
    }
}
