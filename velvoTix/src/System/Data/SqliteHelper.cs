/*
 * Wraps System.Data.SQLite access in methods that mostly report failure as a returned message
 * string, empty on success, instead of throwing. The constructor fixes the connection string once,
 * either from the given path or from a file name placed in the folder GetSaveFilePath picks. Most
 * calls open a new connection, run their command and dispose it. BegenTrans and EndTrans bracket a
 * batch: between them, ExecuteSql on the same instance runs on the single open connection held by
 * the static sTrans. BegenTrans must therefore come first, and EndTrans must follow to commit and
 * close.
 */
using System;
using System.Collections.Generic;

using System.Data.Common;
using System.Data.SQLite;
using System.Windows.Forms;
using System.IO;
using System.Reflection;


namespace System.Data
{
    class SqliteHelper
    {
        /// <summary>
        /// Built once by SetConnString; every method that opens a connection reads it.
        /// </summary>
        private string connStr = "";
        private bool misFullPath = false;
        private string mdbName = "";

        /// <summary>
        /// Static, so all instances share it. isBegenTrans belongs to each instance, so only the
        /// instance that called BegenTrans routes ExecuteSql through the shared transaction.
        /// </summary>
        static SQLiteTransaction sTrans = null;
        bool isBegenTrans = false;

        public SqliteHelper(string dbName, bool isFullPath)
        {
            SetConnString(dbName, isFullPath);
        }

        public SqliteHelper()
        {
            // The default database is currdata.db, stored in the folder chosen by GetSaveFilePath.
            SetConnString("currdata.db", false);
        }

        /// <summary>
        /// 清楚无用数据，进行碎片整理
        /// </summary>
        public string VACUUM()
        {
            // VACUUM rebuilds the database file to reclaim free pages. Like any ExecuteSql call,
            // it returns the error text instead of throwing. SQLite refuses VACUUM inside a
            // transaction, so between BegenTrans and EndTrans this returns a message.
            return ExecuteSql("VACUUM");
        }

        public static string GetSaveFilePath()
        {
            // Folder of the running program's main module.
            string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName);
            string LocalRoot = Path.GetPathRoot(dir);

            string SysFolder = Environment.GetFolderPath(Environment.SpecialFolder.System);
            // Mono answers "" for the system folder, and GetPathRoot("") throws.
            String SysRoot = SysFolder == "" ? "" : Path.GetPathRoot(SysFolder);

            // If the program sits on the same drive root as the system folder (for example both
            // under C:\), data goes to the user's application data folder under CounterServerData,
            // created on first use. Otherwise it stays next to the program. Uppercasing both sides
            // makes the comparison ignore case. Under Mono, SysRoot is "" while LocalRoot is "/",
            // so the program folder is used.
            if (LocalRoot.ToUpper() == SysRoot.ToUpper())
            {
                dir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                dir = Path.Combine(dir, "CounterServerData");
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);                
            }

            return dir;
        }

        private void SetConnString(string dbName, bool isFullPath)
        {
            mdbName = dbName;
            misFullPath = isFullPath;
            if (isFullPath)
            {
                // With isFullPath, dbName is used as the data source exactly as given.
                connStr = "Data Source=" + dbName + ";Initial Catalog=sqlite;Integrated Security=True;Max Pool Size=10";
                mdbName = dbName;
            }
            else
            {
                // Relative names are joined to the chosen folder with a backslash.
                String dbFile = GetSaveFilePath() + @"\" + dbName;
                connStr = "Data Source=" + dbFile + ";Initial Catalog=sqlite;Integrated Security=True;Max Pool Size=10";                
            }
        }

        public void ReCreateDB()
        {
            ReCreateDB("currdata.db", false);
        }
        /// <summary>
        /// Acts only when the file already exists: it deletes the file and creates an empty one in
        /// its place, dropping every table. A missing file stays missing.
        /// </summary>
        public void ReCreateDB(string dbName, bool isFullPath)
        {
            if (isFullPath)
            {
                if (File.Exists(dbName))
                {
                    File.Delete(dbName);                    
                    SQLiteConnection.CreateFile(dbName);
                }
            }
            else
            {
                String dbFile = GetSaveFilePath() + @"\" + dbName;
                if (File.Exists(dbFile))
                {
                    dbName = dbFile;
                    File.Delete(dbName);
                    SQLiteConnection.CreateFile(dbName);
                }
            }
        }

        /// <summary>
        /// Creates an empty file only when none exists. An existing database is never touched, so
        /// this is safe to call on every start.
        /// </summary>
        public static void CreateDB(string dbName, bool isFullPath)
        {
            if (isFullPath)
            {
                if (!File.Exists(dbName))
                    SQLiteConnection.CreateFile(dbName);
            }
            else
            {
                String dbFile = GetSaveFilePath() + @"\" + dbName;
                if (!File.Exists(dbFile))
                    SQLiteConnection.CreateFile(dbFile);
            }
        }

        /// <summary>
        /// 调用实例时已经设置dbname，因此不需要传
        /// </summary>
        public void CreateDB()
        {
            CreateDB(mdbName, misFullPath);
        }

        /// <summary>
        /// 开启显式事务，用于批量数据处理；失败时返回错误信息
        /// </summary>
        public string BegenTrans()
        {
            // Deliberately not in a using block. On success the connection lives on through sTrans
            // until EndTrans disposes it; on failure it is disposed here.
            SQLiteConnection conn = new SQLiteConnection(connStr);
            try
            {
                conn.Open();
                // The connection stays open until EndTrans, and this instance's ExecuteSql runs
                // its commands in the transaction.
                sTrans = conn.BeginTransaction();
                isBegenTrans = true;
            }
            catch (Exception ex)
            {
                conn.Dispose();
                return ex.Message;
            }
            return "";
        }

        /// <summary>
        /// 显式事务提交，用于批量数据处理的结束
        /// </summary>
        public void EndTrans()
        {
            // Does nothing when no transaction is open. The finally block disposes the connection
            // and resets both flags even if Commit throws, so the exception still reaches the
            // caller but the next BegenTrans starts clean.
            if (sTrans != null)
            {
                SQLiteConnection conn = sTrans.Connection;
                try
                {
                    sTrans.Commit();
                }
                finally
                {
                    conn.Dispose();
                    sTrans = null;
                    isBegenTrans = false;
                }
            }
        }

        /// <summary>
        /// 执行sql语句
        /// </summary>
        /// <returns></returns>
        public string ExecuteSql(String sqlStr, params SQLiteParameter[] parameters)
        {
            // Returns "" on success or the exception message. In transaction mode this connection
            // is never opened and is only disposed. Values should go in through parameters, which
            // are attached to whichever command is used.
            using (SQLiteConnection conn = new SQLiteConnection(connStr))
            {
                String retStr = "";
                try
                {
                    // Between BegenTrans and EndTrans the command runs on the transaction's
                    // connection.
                    if (!isBegenTrans)
                        conn.Open();
                    DbCommand cmd = isBegenTrans ? sTrans.Connection.CreateCommand() : conn.CreateCommand();
                    cmd.CommandText = sqlStr;
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddRange(parameters);
                    cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    retStr = ex.Message;
                }

                return retStr;
            }
        }

        /// <summary>
        /// 执行批量SQL语句
        /// </summary>
        /// <param name="sqlStr"></param>
        public string ExecuteSqlList(String[] sqlStr)
        {
            // This array overload uses no explicit transaction, so each statement is committed as
            // it runs. The first failure stops the loop, statements before it stay applied, and
            // its message is returned.
            using (DbConnection conn = new SQLiteConnection(connStr))
            {
                String retStr = "";
                try
                {                    
                    conn.Open();
              
                    DbCommand cmd = conn.CreateCommand();
                    foreach (String sql in sqlStr)
                    {
                        cmd.CommandText = sql;
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();                        
                    }
                }
                catch (Exception ex)
                {
                    retStr = ex.Message;
                }

                return retStr;
            }
        }

        /// <summary>
        /// 执行批量SQL语句
        /// </summary>
        /// <param name="sqlStr"></param>
        public string ExecuteSqlList(List<String> sqlStr)
        {

            // This list overload runs all statements in one transaction. The finally block commits
            // whenever the transaction was begun, so statements that ran before a failure are
            // committed as well, and the failure's message is still returned.
            using (DbConnection conn = new SQLiteConnection(connStr))
            {
                DbTransaction _tran = null;
                string retStr = "";
                try
                {
                    conn.Open();
                    _tran = conn.BeginTransaction();
                    DbCommand cmd = conn.CreateCommand();
                    foreach (String sql in sqlStr)
                    {
                        cmd.CommandText = sql;
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    retStr = ex.Message;
                }
                finally
                {
                    if (_tran != null)
                        _tran.Commit();
                }

                return retStr;
            }
        }

        /// <summary>
        /// 执行查询，返回结果集
        /// </summary>
        /// <param name="sqlStr"></param>
        /// <returns></returns>
        public string ExecDataSet(string sqlStr, out DataSet ds, params SQLiteParameter[] parameters)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connStr))
            {
                // The out parameter is set before the try block, so the caller always receives a
                // DataSet, left empty when the query fails.
                ds = new DataSet();
                string retvaule = "";

                try
                {
                    conn.Open();
                    SQLiteCommand cmd = conn.CreateCommand();
                    cmd.CommandText = sqlStr;
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddRange(parameters);

                    SQLiteDataAdapter dap = new SQLiteDataAdapter(cmd);
                    ds = new DataSet();
                    dap.Fill(ds);
                }
                catch (Exception ex)
                {
                    retvaule = ex.Message;
                }

                return retvaule;
            }
        }

        /// <summary>
        /// 判断数据表是否存在
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public bool IsTableExist(String tableName)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connStr))
            {
                conn.Open();
                using (SQLiteCommand sqlite_cmd = new SQLiteCommand(conn))
                {
                    // Counts the rows in sqlite_master of type table whose name matches exactly,
                    // with the name passed as a parameter. Any count above 0 means the table
                    // exists. Errors, such as failing to open, are thrown rather than returned.
                    sqlite_cmd.CommandText = "SELECT COUNT(*) FROM sqlite_master where type='table' and name=@name";
                    sqlite_cmd.Parameters.AddWithValue("@name", tableName);
                    int iTmp = Convert.ToInt32(sqlite_cmd.ExecuteScalar());
                    if (iTmp == 0)
                        return false;
                    else
                        return true;
                }
            }
        }

        public bool CheckFiedld(String sql, params SQLiteParameter[] parameters)
        {
            // Turns a row query into a count when it has none. For example, "select * from t where
            // a=@a" becomes "select  COUNT(*) from t where a=@a". Every "*" in the text is
            // replaced, not just the first.
            if (!sql.Contains("COUNT"))
                sql = sql.Replace("*", " COUNT(*)");
            using (SQLiteConnection conn = new SQLiteConnection(connStr))
            {
                conn.Open();
                using (SQLiteCommand sqlite_cmd = new SQLiteCommand(conn))
                {
                    sqlite_cmd.CommandText = sql;
                    sqlite_cmd.Parameters.AddRange(parameters);
                    int iTmp = 0;
                    try
                    {
                        // Any error in the query counts as 0, so a bad statement returns false,
                        // the same as "no rows".
                        iTmp = Convert.ToInt32(sqlite_cmd.ExecuteScalar());
                    }
                    catch
                    {
                        iTmp = 0;
                    }
                    if (iTmp == 0)
                        return false;
                    else
                        return true;
                }
            }
        }

        public int GetNewId(string tablename, string fd)
        {
            // fd and tablename are placed straight into the text, so they must be a real column
            // name and a real table name.
            String sql = "select   max(" + fd + ") from " + tablename;
            using (SQLiteConnection conn = new SQLiteConnection(connStr))
            {
                conn.Open();
                using (SQLiteCommand sqlite_cmd1 = new SQLiteCommand(conn))
                {
                    sqlite_cmd1.CommandText = sql;

                    SQLiteDataReader sqlite_datareader = sqlite_cmd1.ExecuteReader();

                    if (sqlite_datareader.HasRows)
                    {
                        sqlite_datareader.Read();
                        int iTmp = 0;
                        // MAX over an empty table gives NULL, which becomes an empty string here,
                        // so the result is 0. If the current maximum is 7, the result is 8.
                        if (!String.IsNullOrEmpty(Convert.ToString(sqlite_datareader[0])))
                        {
                            iTmp = Convert.ToInt32(sqlite_datareader[0]);
                            iTmp++;
                        }
                        sqlite_datareader.Close();
                        conn.Close();
                        return iTmp;
                    }
                    else
                    {
                        conn.Close();
                        return 0;
                    }
                }
            }
        }
    }
}
