// Stand-in support: the SQLite database file that both stand-in clients (CLS_BackEndMinetra and
// CLS_BackEndBione) use as their address, made from seed.sql.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Microsoft.Data.Sqlite;

namespace Stubs
{
    public static class StandInDb
    {
        /// <summary>
        /// Makes a fresh database at path from seed.sql; its ConfiguracionDE row names the same
        /// file as the BIONE address.
        /// </summary>
        public static void Create(string path)
        {
            File.Delete(path);
            string seed;
            using (var reader = new StreamReader(typeof(StandInDb).Assembly.GetManifestResourceStream("seed.sql")))
                seed = reader.ReadToEnd();
            Run(path, seed, new[] { Param("@db", path) }, r => r.RecordsAffected, SqliteOpenMode.ReadWriteCreate);
        }

        public static Hashtable Param(string name, object value) => new Hashtable { { "name", name }, { "value", value } };

        /// <summary>
        /// Runs sql, binding each parameter's "name" to its "value"; returns the rows as column
        /// name to value (NULL as null), or null when there are none.
        /// </summary>
        public static List<Hashtable> Query(string path, string sql, IEnumerable<Hashtable> parameters)
        {
            return Run(path, sql, parameters, reader =>
            {
                var rows = new List<Hashtable>();
                while (reader.Read())
                {
                    var row = new Hashtable();
                    for (int i = 0; i < reader.FieldCount; i++)
                        row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    rows.Add(row);
                }
                return rows.Count == 0 ? null : rows;
            });
        }

        public static T Run<T>(string path, string sql, IEnumerable<Hashtable> parameters, Func<IDataReader, T> read, SqliteOpenMode mode = SqliteOpenMode.ReadWrite)
        {
            var connectionString = new SqliteConnectionStringBuilder { DataSource = path, Mode = mode, Pooling = false };
            using (var connection = new SqliteConnection(connectionString.ToString()))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                command.CommandText = sql;
                foreach (var p in parameters ?? new Hashtable[0])
                    command.Parameters.AddWithValue((string)p["name"], p["value"] ?? DBNull.Value);
                using (var reader = command.ExecuteReader())
                    return read(reader);
            }
        }
    }
}
