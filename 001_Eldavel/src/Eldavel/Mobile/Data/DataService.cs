using System.Collections.Generic;
using Eldavel.Mobile.Shared;
using SQLite;
using OpenFlags = Eldavel.Mobile.Shared.Data.Base.SQLiteOpenFlags;

namespace Eldavel.Mobile.Data
{
    /// <summary>
    /// The app's SQLite database at AppSettings.DbPath. Each call opens its own connection, so the
    /// file can be replaced or deleted between calls. Values go in as parameters (?).
    /// </summary>
    public static class DataService
    {
        private const OpenFlags FLAGS = OpenFlags.ReadWrite | OpenFlags.Create | OpenFlags.FullMutex;

        private static SQLiteConnection Open()
        {
            return new SQLiteConnection(AppSettings.DbPath, (SQLite.SQLiteOpenFlags)FLAGS);
        }

        public static int ExecuteNonQuery(string sql, params object[] args)
        {
            using (var connection = Open())
            {
                return connection.Execute(sql, args);
            }
        }

        /// <summary>
        /// The rows as T, or null when there are none.
        /// </summary>
        public static List<T> ExecuteQuery<T>(string sql, params object[] args) where T : new()
        {
            using (var connection = Open())
            {
                var rows = connection.Query<T>(sql, args);
                return rows.Count == 0 ? null : rows;
            }
        }

        public static T ExecuteScalar<T>(string sql, params object[] args)
        {
            using (var connection = Open())
            {
                return connection.ExecuteScalar<T>(sql, args);
            }
        }

        public static int ExecuteInsert(object item)
        {
            using (var connection = Open())
            {
                return connection.Insert(item);
            }
        }

        public static int ExecuteUpdate(object item)
        {
            using (var connection = Open())
            {
                return connection.Update(item);
            }
        }

        public static int ExecuteDelete(object item)
        {
            using (var connection = Open())
            {
                return connection.Delete(item);
            }
        }

        /// <summary>
        /// The row with that primary key, or null.
        /// </summary>
        public static T ReadByPrimaryId<T>(object primaryKey) where T : new()
        {
            using (var connection = Open())
            {
                return connection.Find<T>(primaryKey);
            }
        }
    }
}
