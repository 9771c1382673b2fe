using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Enterprise.Tests.Source;
using Mono.Data.Sqlite;
using Newtonsoft.Json.Linq;

namespace Enterprise.Tests.Migrator
{
    /// <summary>
    /// One run of the migrate command on an old database, with what it wrote and printed.
    /// </summary>
    public sealed class MigratorRun : IDisposable
    {
        /// <summary>
        /// Console.Out is process-wide, so captures running in parallel tests would swap each
        /// other's writer without this lock.
        /// </summary>
        private static readonly object ConsoleLock = new object();

        public MigratorRun(Action<OldDatabase> fill, string[] args = null)
        {
            Old = new OldDatabase();
            fill(Old);
            TargetPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            // Blocking on Result inside Capture keeps every line the run prints in the captured
            // text, because Console.Out is restored only after the run ends. With no args given,
            // Old is migrated into a new target file.
            Output = Capture(() => ExitCode = global::Module.Run(args ?? new[] { "migrate", "--source", Old.Path, "--target", TargetPath }, CancellationToken.None).Result);
        }

        public OldDatabase Old { get; }
        public string TargetPath { get; }
        public int ExitCode { get; private set; }
        public string Output { get; }

        /// <summary>
        /// The settings are read from their own file beside the target database, not from the
        /// database.
        /// </summary>
        public JObject Settings => JObject.Parse(File.ReadAllText(TargetPath + global::Module.SettingsFileSuffix));

        /// <summary>
        /// The stored documents of a table of the new database, empty when it has none.
        /// </summary>
        public List<JObject> Documents(string table)
        {
            var documents = new List<JObject>();
            foreach (var row in Rows($"SELECT Json FROM [{table}] ORDER BY Id"))
                documents.Add(JObject.Parse((string)row[0]));
            return documents;
        }

        public List<object[]> Rows(string sql)
        {
            var rows = new List<object[]>();
            using (var connection = new SqliteConnection("Data Source=" + TargetPath))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                // This asks whether any existing table is named in brackets in the query. A query
                // on a table the migration never created then gives no rows instead of an SQLite
                // error.
                command.CommandText = $"SELECT name FROM sqlite_master WHERE type = 'table' AND @sql LIKE '%[' || name || ']%'";
                command.Parameters.AddWithValue("@sql", sql);
                if (command.ExecuteScalar() == null)
                    return rows;

                command.CommandText = sql;
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                }
            }
            return rows;
        }

        public static string Capture(Action action)
        {
            lock (ConsoleLock)
            {
                var original = Console.Out;
                var output = new StringWriter();
                Console.SetOut(output);
                try
                {
                    action();
                }
                finally
                {
                    Console.SetOut(original);
                }
                // Read after Console.Out is restored, so the text is complete even when the action
                // threw.
                return output.ToString();
            }
        }

        public void Dispose()
        {
            Old.Dispose();
            // Both files are removed. File.Delete does not throw when a file is absent, so a run
            // that wrote nothing still disposes.
            File.Delete(TargetPath);
            File.Delete(TargetPath + global::Module.SettingsFileSuffix);
        }
    }
}
