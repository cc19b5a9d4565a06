/*
 * Keeps the offline copy of the reception data in one SQLite file inside a folder under the user's
 * roaming application data. Construction opens a connection to that file, which SQLite creates if
 * absent, runs table creation on it and closes it. newDatabase first copies the current file to a
 * timestamped backup, then drops and recreates the tables on a connection it hands back open to
 * the caller. The static members work on the whole folder, so they see the live file and its
 * backups alike. The table set and index columns come from the OfflineDataTable types through
 * LinqUtils.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Linq;
using System.Data.SQLite;
using System.Linq.Expressions;
using Microsoft.Win32;
using System.Diagnostics;
using OfflineDataTable;
using ConferenceER_Reception.Utils;
using NLog;

namespace ConferenceER_Reception.Offline.Db
{
    /// <summary>
    /// オフライン状態で保持するデータベースのマネージャ
    /// </summary>
    public class DatabaseManager
    {
        #region Member

        /// <summary>
        /// Folder holding the live database and its backups; it is set to the same path that
        /// getDirectory returns.
        /// </summary>
        private string saveDir;
        private NLog.Logger logger;

        #endregion

        #region Constructor

        public DatabaseManager()
        {
            logger = NLog.LogManager.GetCurrentClassLogger();
            // This must be set before createDatabaseConnection, because getDatabasePath builds the
            // file path from it.
            saveDir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ConferenceER_Reception");

            // The connection is used only to run table creation and is then closed. Later work
            // opens its own connections.
            var connection = createDatabaseConnection();

            createTables(connection);

            connection.Close();
            connection.Dispose();
        }

        #endregion

        #region PublicMethod

        /// <summary>
        /// データベースファイルまでのパスを返却する
        /// </summary>
        /// <returns>データベースファイルまでのパス</returns>
        public string getDatabasePath()
        {
            // Creating the folder on every call means a path is never returned for a missing
            // folder. The call does nothing if the folder already exists, and existDatabase
            // creates it as a side effect.
            Directory.CreateDirectory(saveDir);
            return System.IO.Path.Combine(saveDir, "ConferenceER_Reception.db");
        }

        /// <summary>
        /// データベースの存在をチェックする
        /// </summary>
        /// <returns>true:存在する false:存在しない</returns>
        public bool existDatabase()
        {
            return File.Exists(getDatabasePath());
        }

        /// <summary>
        /// ConferenceER_Receptionに関連するDBファイルがローカルに存在するか
        /// </summary>
        /// <returns>true:存在する false:存在しない</returns>
        public static bool existDatabaseFiles()
        {
            var folder = getDirectory();
            try
            {
                // The pattern matches both the live file and the timestamped backups, so backups
                // alone make this return true. getDirectory does not create the folder, so an
                // absent folder means no files.
                if (!Directory.Exists(folder))
                {
                    return false;
                }
                // The "*" in the pattern also matches the timestamped names that backupDatabase
                // and rename produce.
                var files = Directory.EnumerateFiles(folder, "ConferenceER_Reception*.db");
                if (files == null || files.Count() < 1)
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// ローカルに保存しているディレクトリを返却する
        /// </summary>
        /// <returns></returns>
        public static string getDirectory()
        {
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ConferenceER_Reception");
        }

        /// <summary>
        /// ConferenceER_Reception.dbを削除する
        /// </summary>
        public static void deleteDatabaseFiles()
        {
            var pathDir = getDirectory();
            try
            {
                // ディレクトリを削除
                Directory.Delete(pathDir, true);
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        /// <summary>
        /// 新しいデータベース作成
        /// </summary>
        /// <returns>データベースコネクション</returns>
        public SQLiteConnection newDatabase()
        {
            // バックアップ
            backupDatabase();

            var connection = createDatabaseConnection();
            lock (connection)
            {
                // 消す
                deleteTables(connection);
                createTables(connection);
            }

            // The connection is returned still open; the caller owns it and must close and dispose
            // it.
            return connection;
        }

        #endregion

        #region PrivateMethod

        /// <summary>
        /// データベースファイルを削除する
        /// </summary>
        private void deleteDatabase()
        {
            var sqlPath = getDatabasePath();
            if (File.Exists(sqlPath))
            {
                try
                {
                    File.Delete(sqlPath);
                }
                catch (IOException ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// データベースファイルをバックアップのため、別名のファイルにコピーする
        /// </summary>
        private void backupDatabase()
        {
            var sqlPath = getDatabasePath();
            if (File.Exists(sqlPath))
            {
                try
                {
                    DateTime date = DateTime.Now;
                    var copyName = "ConferenceER_Reception_" + date.ToString("yyyyMMddHHmmss") + ".db";
                    // The timestamp is 14 digits and goes down only to the second. File.Copy does
                    // not overwrite, so a second backup within the same second throws IOException.
                    File.Copy(sqlPath, Path.Combine(saveDir, copyName));
                }
                catch (IOException ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// データベースファイル名を変更する
        /// </summary>
        private void rename()
        {
            var sqlPath = getDatabasePath();
            if (File.Exists(sqlPath))
            {
                var fInfo = new FileInfo(sqlPath);

                // ロックが解除し次第実行
                WaitUntilUnlock(fInfo);

                DateTime date = DateTime.Now;
                var newFileName = "ConferenceER_Reception_" + date.ToString("yyyyMMddHHmmss") + ".db";
                try
                {
                    var newPath = Path.Combine(saveDir, newFileName);
                    fInfo.MoveTo(newPath);
                }
                catch (Exception ex)
                {
                    logger.Error(ex.Message);
                    logger.Trace(ex.StackTrace);
                    throw ex;
                }
            }
        }

        /// <summary>
        /// データベースコネクションを作成する(新規作成を含む)
        /// </summary>
        /// <returns></returns>
        public SQLiteConnection createDatabaseConnection()
        {
            // Only the data source is set, so every other connection setting keeps the library
            // default.
            var csb = new SQLiteConnectionStringBuilder()
            {
                DataSource = getDatabasePath()
            };

            // Opening creates the file if it does not exist, which is how the constructor builds a
            // first database.
            return new SQLiteConnection(csb.ToString()).OpenAndReturn();
        }

        /// <summary>
        /// 接続していないコネクションを取得する
        /// </summary>
        /// <returns>データベースコネクション</returns>
        public SQLiteConnection getConnectionNotOpen()
        {
            var csb = new SQLiteConnectionStringBuilder()
            {
                DataSource = getDatabasePath()
            };

            // The connection has the same data source as createDatabaseConnection, but the caller
            // must call Open before using it.
            return new SQLiteConnection(csb.ToString());
        }

        /// <summary>
        /// テーブルを新規作成する
        /// </summary>
        /// <param name="aConnection">作成するDBのSQLiteConnection</param>
        private void createTables(SQLiteConnection aConnection)
        {
            // One command object is reused for every table. Only TEventInfo, TRegistration and
            // TSubevent get indexes, on the column names listed with them.
            using (SQLiteCommand cmd = new SQLiteCommand(aConnection))
            {
                //----------------------------------------------------
                // TEventInfo
                //----------------------------------------------------
                LinqUtils.CreateTable(cmd, typeof(OfflineDataTable.TEventInfo), null);
                // Index
                List<String> columnNamesTEventInfo = new List<string>() { "eventId" };
                LinqUtils.CreateIndex(cmd, typeof(OfflineDataTable.TEventInfo), columnNamesTEventInfo);

                //----------------------------------------------------
                // TRegist
                //----------------------------------------------------
                LinqUtils.CreateTable(cmd, typeof(OfflineDataTable.TRegistration), null);
                // Index
                List<String> columnNamesTRegistration = new List<string>() { "id", "regist_no", "name" };
                LinqUtils.CreateIndex(cmd, typeof(OfflineDataTable.TRegistration), columnNamesTRegistration);

                //----------------------------------------------------
                // TSubEvent
                //----------------------------------------------------
                LinqUtils.CreateTable(cmd, typeof(OfflineDataTable.TSubevent), null);
                // Index
                List<String> columnNamesTSubEvent = new List<string>() { "id", "name" };
                LinqUtils.CreateIndex(cmd, typeof(OfflineDataTable.TSubevent), columnNamesTSubEvent);

                //----------------------------------------------------
                // TProgram
                //----------------------------------------------------
                LinqUtils.CreateTable(cmd, typeof(OfflineDataTable.TProgram), null);

                //----------------------------------------------------
                // TProgramRegistration
                //----------------------------------------------------
                LinqUtils.CreateTable(cmd, typeof(OfflineDataTable.TProgramRegistration), null);

                //----------------------------------------------------
                // THeader
                //----------------------------------------------------
                LinqUtils.CreateTable(cmd, typeof(OfflineDataTable.THeader), null);
            }
        }

        /// <summary>
        /// テーブルを削除する
        /// </summary>
        /// <param name="aConnection">削除するDBのSQLiteConnection</param>
        private void deleteTables(SQLiteConnection aConnection)
        {
            using (SQLiteCommand cmd = new SQLiteCommand(aConnection))
            {
                // Tables are dropped in the reverse of the order createTables makes them.
                LinqUtils.DeleteTable(cmd, typeof(OfflineDataTable.THeader));
                LinqUtils.DeleteTable(cmd, typeof(OfflineDataTable.TProgramRegistration));
                LinqUtils.DeleteTable(cmd, typeof(OfflineDataTable.TProgram));
                LinqUtils.DeleteTable(cmd, typeof(OfflineDataTable.TSubevent));
                LinqUtils.DeleteTable(cmd, typeof(OfflineDataTable.TRegistration));
                LinqUtils.DeleteTable(cmd, typeof(OfflineDataTable.TEventInfo));
            }
        }

        /// <summary>
        /// The lock is checked before each sleep, so an unlocked file returns at once. If the file
        /// stays locked, it sleeps for i = 0 through 11, which is 12 sleeps of 3 seconds (36
        /// seconds), then gives up without reporting that it is still locked.
        /// </summary>
        private void WaitUntilUnlock(FileInfo file)
        {
            int i = 0;
            while (IsFileLocked(file))
            {
                logger.Debug("WaitUntilUnlock(): データベースファイルがロックされています");
                Thread.Sleep(3000);
                if (i > 10)
                {
                    break;
                }
                i++;
            }
        }

        /// <summary>
        /// The check tries to open the file for read and write with no sharing, so any other open
        /// handle, including another SQLite connection, counts as a lock.
        /// </summary>
        private bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;

            try
            {
                // FileNotFoundException derives from IOException, so a missing file is also
                // reported as locked. Other exception types, such as access denial, are not caught
                // and reach the caller.
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                //ファイルが開けなかった場合はファイルはロックされている
                return true;
            }
            finally
            {
                // The probe stream is closed at once, so the check itself does not leave the file
                // locked.
                if (stream != null)
                    stream.Close();
            }

            //ここに処理がきたらファイルはロックされていない
            return false;
        }
        #endregion

    }
}
