/*
 * Stores values per app and key in data.db under persistentDataPath. Every call opens its own
 * connection, creates the kv table if needed, runs one statement with $app, $key and $value bound,
 * and closes. Values are kept as text and converted back to the asked type on read.
 */
using Microsoft.Data.Sqlite;
using System;
using UnityEngine;

namespace SQLiteExtension
{
    /// <summary>
    /// Key-value settings per app, kept in a database file under persistentDataPath.
    /// </summary>
    public class SQLite
    {
        private static SQLite m_instance = null;

        public static SQLite Instance
        {
            get { return m_instance ?? (m_instance = new SQLite()); }
        }

        private object Execute(string sql, string app, string key, object value = null)
        {
            using (var connection = new SqliteConnection("Data Source=" + Application.persistentDataPath + "/data.db"))
            {
                connection.Open();
                var command = connection.CreateCommand();
                // Prepending CREATE TABLE lets the first call on a new database file work without
                // a separate setup step.
                command.CommandText = "CREATE TABLE IF NOT EXISTS kv (app TEXT, key TEXT, value TEXT, PRIMARY KEY (app, key));" + sql;
                command.Parameters.AddWithValue("$app", app);
                command.Parameters.AddWithValue("$key", key);
                // A null value is stored as "", so reading that key later gives "" converted, not
                // defaultValue.
                command.Parameters.AddWithValue("$value", value == null ? "" : value.ToString());
                // For the INSERT there is no row, so this gives null. For the SELECT it gives the
                // value column of the matching row, or null when none matches.
                return command.ExecuteScalar();
            }
        }

        public void SetValue(string app, string key, object value)
        {
            Execute("INSERT OR REPLACE INTO kv VALUES ($app, $key, $value)", app, key, value);
        }

        /// <summary>An unset key gives defaultValue.</summary>
        public T GetValue<T>(string app, string key, T defaultValue)
        {
            string value = Execute("SELECT value FROM kv WHERE app = $app AND key = $key", app, key) as string;
            // Convert.ChangeType turns "3" into 3 for int, and text that does not parse as T
            // throws.
            return value == null ? defaultValue : (T)Convert.ChangeType(value, typeof(T));
        }
    }
}
