/*
 * Builds and runs SQLite DDL from the LINQ to SQL mapping attributes on entity classes, on a
 * command the caller has already bound to a connection. Only properties marked [Column] become
 * columns, named by the attribute or else by the property, and the table name comes from [Table]
 * or else the class name. Every statement uses IF EXISTS or IF NOT EXISTS, so repeated calls leave
 * an existing schema untouched.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq.Mapping;
using System.Data.SQLite;
using System.Reflection;

namespace ConferenceER_Reception.Utils
{
    /// <summary>
    /// LINQ to SQL のマッピング属性から SQLite のテーブルを操作する
    /// </summary>
    static class LinqUtils
    {
        /// <summary>
        /// テーブルが無ければ作成する
        /// </summary>
        /// <param name="cmd">実行するコマンド</param>
        /// <param name="type">[Table] のクラス</param>
        /// <param name="tableName">テーブル名 (null の場合は属性またはクラス名)</param>
        public static void CreateTable(SQLiteCommand cmd, Type type, string tableName)
        {
            var columns = new List<string>();
            var keys = new List<string>();
            foreach (PropertyInfo property in type.GetProperties())
            {
                var column = property.GetCustomAttribute<ColumnAttribute>();
                if (column == null) continue;

                string name = column.Name ?? property.Name;
                columns.Add(name + " " + getSqlType(property.PropertyType));
                if (column.IsPrimaryKey) keys.Add(name);
            }
            if (keys.Count > 0)
            {
                // Key columns are collected, in the order GetProperties returns them, into one
                // table constraint; for example, TSubevent yields PRIMARY KEY (id, subevent_id).
                columns.Add("PRIMARY KEY (" + string.Join(", ", keys) + ")");
            }

            // A non-null tableName overrides the mapped name. An existing table with that name is
            // kept as it is, even if its columns differ.
            cmd.CommandText = "CREATE TABLE IF NOT EXISTS " + (tableName ?? getTableName(type)) + " (" + string.Join(", ", columns) + ")";
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// 列ごとにインデックスが無ければ作成する
        /// </summary>
        /// <param name="cmd">実行するコマンド</param>
        /// <param name="type">[Table] のクラス</param>
        /// <param name="columnNames">インデックスを作成する列名</param>
        public static void CreateIndex(SQLiteCommand cmd, Type type, List<string> columnNames)
        {
            string tableName = getTableName(type);
            foreach (string columnName in columnNames)
            {
                // Each index is named table_column; for example, the name column on TRegistration
                // gives TRegistration_name.
                cmd.CommandText = "CREATE INDEX IF NOT EXISTS " + tableName + "_" + columnName + " ON " + tableName + " (" + columnName + ")";
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// テーブルがあれば削除する
        /// </summary>
        /// <param name="cmd">実行するコマンド</param>
        /// <param name="type">[Table] のクラス</param>
        public static void DeleteTable(SQLiteCommand cmd, Type type)
        {
            cmd.CommandText = "DROP TABLE IF EXISTS " + getTableName(type);
            cmd.ExecuteNonQuery();
        }

        private static string getTableName(Type type)
        {
            var table = type.GetCustomAttribute<TableAttribute>();
            return table?.Name ?? type.Name;
        }

        private static string getSqlType(Type type)
        {
            // Nullable types are unwrapped first, so DateTime? maps to DATETIME just like
            // DateTime. Any type not matched below, string included, becomes TEXT.
            type = Nullable.GetUnderlyingType(type) ?? type;
            // INTEGER は Int64 として読まれ、読み取りを退避したとき int にできないため INT (Int32) とする
            if (type == typeof(int)) return "INT";
            if (type == typeof(DateTime)) return "DATETIME";
            return "TEXT";
        }
    }
}
