/*
 * Android ISQLite implementation that returns one shared SQLiteConnection to jwatch.db3 in the
 * Personal folder. The path and the connection are both created on first use and then kept in
 * static fields for the whole process.
 */
using SQLite;
using System;
using System.IO;
using Briteren.Droid;
using Java.Lang;
using Environment = System.Environment;

[assembly: Xamarin.Forms.Dependency(typeof(Briteren.SQLite_Android))]

namespace Briteren
{
    public class SQLite_Android : ISQLite
    {
        static string path = null;
        static SQLiteConnection connection = null;

        /// <summary>
        /// Computed once, and the same path is returned on later calls.
        /// </summary>
        static string GetDatabasePath()
        {
            if (path == null)
            {
                // 目前SQLite内部库 e_sqlite3 存在问题，数据库文件路径要符合规范，所以得做一下修改
                string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                path = System.IO.Path.Combine(documentsPath, "jwatch.db3");
            }
            return path;
        }

        public SQLiteConnection GetConnection()
        {
            if (connection == null)
            {
                // The second argument is sqlite-net's storeDateTimeAsTicks, so DateTime values are
                // stored as ticks. Every caller shares this single connection.
                connection = new SQLiteConnection(GetDatabasePath(), true);
            }
            return connection;
        }
    }
}
