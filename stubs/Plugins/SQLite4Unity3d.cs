// Stand-in for the SQLite4Unity3d plug-in: the connection calls DataService makes, handed on to
// Microsoft.Data.Sqlite. Table = class name, columns = public properties, values as parameters.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Data.Sqlite;

namespace SQLite4Unity3d
{
    [Flags]
    public enum SQLiteOpenFlags { ReadOnly = 1, ReadWrite = 2, Create = 4 }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PrimaryKeyAttribute : Attribute { }

    public class SQLiteConnection
    {
        readonly string connectionString;

        /// <summary>
        /// storeDateTimeAsTicks is ignored here, and every call opens and closes its own
        /// connection. The SQLite4Unity3d connection keeps one connection open and uses this flag
        /// to store DateTime values as ticks or as text.
        /// </summary>
        public SQLiteConnection(string databasePath, SQLiteOpenFlags openFlags, bool storeDateTimeAsTicks)
        {
            connectionString = new SqliteConnectionStringBuilder
            {
                DataSource = databasePath,
                Mode = openFlags.HasFlag(SQLiteOpenFlags.Create) ? SqliteOpenMode.ReadWriteCreate : openFlags.HasFlag(SQLiteOpenFlags.ReadWrite) ? SqliteOpenMode.ReadWrite : SqliteOpenMode.ReadOnly,
                Pooling = false
            }.ToString();
        }

        static PropertyInfo[] Columns(Type type) => type.GetProperties(BindingFlags.Public | BindingFlags.Instance);

        static PropertyInfo Key(Type type) => Columns(type).FirstOrDefault(p => p.IsDefined(typeof(PrimaryKeyAttribute)))
            ?? throw new InvalidOperationException(type.Name + " has no primary key");

        int Execute(string sql, params (string name, object value)[] values)
        {
            using var connection = new SqliteConnection(connectionString);
            connection.Open();
            using SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            foreach (var (name, value) in values) command.Parameters.AddWithValue(name, value ?? DBNull.Value);
            return command.ExecuteNonQuery();
        }

        /// <summary>Every row of the table named after T, read when called.</summary>
        public IEnumerable<T> Table<T>() where T : new()
        {
            var rows = new List<T>();
            PropertyInfo[] columns = Columns(typeof(T));
            using var connection = new SqliteConnection(connectionString);
            connection.Open();
            using SqliteCommand command = connection.CreateCommand();
            command.CommandText = "SELECT " + string.Join(", ", columns.Select(c => "\"" + c.Name + "\"")) + " FROM \"" + typeof(T).Name + "\"";
            using SqliteDataReader reader = command.ExecuteReader();
            while (reader.Read())
            {
                var row = new T();
                for (int i = 0; i < columns.Length; i++)
                {
                    if (!reader.IsDBNull(i)) columns[i].SetValue(row, Convert.ChangeType(reader.GetValue(i), columns[i].PropertyType));
                }
                rows.Add(row);
            }
            return rows;
        }

        public int Insert(object obj)
        {
            PropertyInfo[] columns = Columns(obj.GetType());
            return Execute("INSERT INTO \"" + obj.GetType().Name + "\" (" + string.Join(", ", columns.Select(c => "\"" + c.Name + "\"")) + ") VALUES ("
                + string.Join(", ", columns.Select((c, i) => "$p" + i)) + ")", columns.Select((c, i) => ("$p" + i, c.GetValue(obj))).ToArray());
        }

        /// <summary>
        /// Each row is inserted separately, with no transaction, so a failure part-way leaves the
        /// earlier rows in the table. SQLite4Unity3d's InsertAll runs all the rows in one
        /// transaction by default.
        /// </summary>
        public int InsertAll(System.Collections.IEnumerable objects) => objects.Cast<object>().Sum(Insert);

        /// <summary>Rewrites the row whose primary key matches.</summary>
        public int Update(object obj)
        {
            PropertyInfo key = Key(obj.GetType());
            PropertyInfo[] columns = Columns(obj.GetType()).Where(c => c != key).ToArray();
            return Execute("UPDATE \"" + obj.GetType().Name + "\" SET " + string.Join(", ", columns.Select((c, i) => "\"" + c.Name + "\" = $p" + i))
                + " WHERE \"" + key.Name + "\" = $key", columns.Select((c, i) => ("$p" + i, c.GetValue(obj))).Append(("$key", key.GetValue(obj))).ToArray());
        }

        public int Delete(object obj)
        {
            PropertyInfo key = Key(obj.GetType());
            return Execute("DELETE FROM \"" + obj.GetType().Name + "\" WHERE \"" + key.Name + "\" = $key", ("$key", key.GetValue(obj)));
        }

        public int DeleteAll<T>() => Execute("DELETE FROM \"" + typeof(T).Name + "\"");
    }
}
