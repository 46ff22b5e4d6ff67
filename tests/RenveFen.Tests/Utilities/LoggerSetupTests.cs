/*
 * Sends one log event through the client's file sink setup and reads it back from the day's file
 * in a fresh temporary folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RenveFen.Utilities;
using Serilog;
using Xunit;

namespace RenveFen.Tests.Utilities
{
    /// <summary>
    /// Shares the GlobalState collection because it replaces the static Serilog logger.
    /// </summary>
    [Collection("GlobalState")]
    public class LoggerSetupTests
    {
        // Start-up and job 11 (view local log): the client's file sink writes a daily log under the given path.
        [Fact]
        public void ClientLoggerWritesToTheDailyLogFile()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try
            {
                SerilogUtilities.SetupLogger(new SerilogSinkConfiguration(SerilogSink.File,
                    additionalProperties: new Dictionary<string, object> { { "Path", Path.Combine(dir, "log-.txt") } }));
                Log.Information("Signed in as {User}", "anna");
                // Flushing closes the file so its text can be read.
                Log.CloseAndFlush();

                // The expected file name has today's local date, as yyyyMMdd, after the dash.
                var file = Path.Combine(dir, $"log-{DateTime.Now:yyyyMMdd}.txt");
                Assert.Contains("Signed in as \"anna\"", File.ReadAllText(file));
            }
            finally
            {
                if (Directory.Exists(dir)) Directory.Delete(dir, true);
            }
        }
    }
}
