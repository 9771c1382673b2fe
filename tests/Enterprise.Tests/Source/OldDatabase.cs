using System;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;

namespace Enterprise.Tests.Source
{
    /// <summary>
    /// A small old database made from stubs/SqlServerCe/schema.sql in a temporary file.
    /// </summary>
    public sealed class OldDatabase : IDisposable
    {
        public OldDatabase()
        {
            // Despite the .sdf extension, the file is a SQLite database created here.
            Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid() + ".sdf");
            SqliteConnection.CreateFile(Path);
            // The whole schema file runs as one batch on the new file.
            Execute(File.ReadAllText(FindSchema()));
        }

        public string Path { get; }

        public void Execute(string sql, params SqliteParameter[] parameters)
        {
            // Each call opens and closes its own connection, so nothing keeps the file open when
            // Dispose deletes it.
            using (var connection = new SqliteConnection("Data Source=" + Path))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = sql;
                command.Parameters.AddRange(parameters);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Inserts one row; the anonymous object's property names are the column names.
        /// </summary>
        public void Insert(string table, object row)
        {
            var columns = row.GetType().GetProperties();
            // Column names are bracketed and values are bound as parameters. A null property
            // becomes DBNull.Value so the column is written as SQL NULL. The table name goes in as
            // given.
            Execute($"INSERT INTO {table} ({string.Join(", ", columns.Select(c => "[" + c.Name + "]"))}) " +
                $"VALUES ({string.Join(", ", columns.Select(c => "@" + c.Name))})",
                columns.Select(c => new SqliteParameter("@" + c.Name, c.GetValue(row) ?? DBNull.Value)).ToArray());
        }

        public void Dispose()
        {
            File.Delete(Path);
        }

        private static string FindSchema()
        {
            // This walks up from the output directory to the root, so the stubs folder is found at
            // any build depth.
            for (var directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); directory != null; directory = directory.Parent)
            {
                string schema = System.IO.Path.Combine(directory.FullName, "stubs", "SqlServerCe", "schema.sql");
                if (File.Exists(schema))
                    return schema;
            }
            throw new FileNotFoundException("stubs/SqlServerCe/schema.sql not found above " + AppDomain.CurrentDomain.BaseDirectory);
        }
    }
}
