/*
 * Stores application settings as key/value rows in the t_setting table of the configured SQLite
 * database. SaveKeyVal writes one pair, updating the row when the key is already present and
 * inserting otherwise. GetSettingAllKeyValue reads every row into a dictionary. Both share the
 * static lastDic field: a save sets it to null, and a read rebuilds it from scratch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SQLite;

namespace velvoTix
{
    class Setting:ManageBase
    {
        //key  <--> value
        private static Dictionary<string, string> lastDic = null; //sql 查询设置 保持一个实例

        /// <summary>
        /// Returns the DDL for the settings table, e.g. "CREATE TABLE IF NOT EXISTS t_setting
        /// (...)". The IF NOT EXISTS clause lets this run against a database that already has the
        /// table.
        /// </summary>
        protected override string GetCreateTableString(string tablename)
        {
            // An empty name falls back to t_setting; the leading space only adds whitespace to the
            // concatenated statement.
            if (tablename == "")
            {
                //默认参数
                tablename = " t_setting";
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("CREATE TABLE  IF NOT EXISTS " + tablename + "  ");
            sb.Append(" (`KeyName` varchar(50) "); // KeyName key的名字
            sb.Append("  ,`KeyValue` varchar(300) "); //KeyValue key的值
            // The table has no unique constraint on KeyName, so one row per key depends on
            // SaveKeyVal checking before it writes.
            sb.Append("  ,`id`  INTEGER   PRIMARY KEY  AUTOINCREMENT "); // id 自增量
            sb.Append("  ) ");
            return sb.ToString();
        }

        //转义 sql 字符串中的单引号
        private static string SqlText(string value)
        {
            // Doubles single quotes so the value can sit inside a quoted SQL literal, e.g. O'Neil
            // becomes O''Neil. A null value becomes an empty string.
            return value == null ? "" : value.Replace("'", "''");
        }

        public static string SaveKeyVal(string keyname, string keyvalue)
        {
            // Clears the shared dictionary so it is not left holding a value from before this
            // write.
            lastDic = null;//强制 刷新

            SqliteHelper objHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);
            string strSql = "";
            string tmpsql = "select * from t_setting ";
            tmpsql = tmpsql+" where keyname='" + SqlText(keyname) + "'";
            // Used as an existence test: when it returns true the key's row is updated, otherwise
            // a new row is inserted.
            if (objHelper.CheckFiedld(tmpsql))
            {
                //exist to update
                strSql = "update t_setting set ";
                strSql = strSql + " keyvalue='" + SqlText(keyvalue) + "'";
                strSql = strSql + " where keyname='" + SqlText(keyname) + "'";
            }
            else
            {
                //not exist to insert
                strSql = "insert into t_setting ";
                strSql += " ( keyname,keyvalue) ";
                strSql += " values (";
                strSql = strSql + "'" + SqlText(keyname) + "'";
                strSql = strSql + ",'" + SqlText(keyvalue) + "'";
                strSql += ")";
            }

            // Returns the helper's message string; elsewhere in this code an empty string is
            // treated as success.
            return objHelper.ExecuteSql(strSql);

        }

        //获取设置所有键值对
        public static Dictionary  <string, string> GetSettingAllKeyValue()
        {
            // A new dictionary is built on every call, so the result reflects the table as it is
            // at the moment of the call.
            lastDic = new Dictionary<string, string>();  

            SqliteHelper objHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);
            string strSql = "";
            strSql = "select * from t_setting ";
            DataSet objdataset;
            string msg = objHelper.ExecDataSet(strSql, out objdataset);
            if (msg != "")
            {
                // A query error returns null, not an empty dictionary, so callers must test for
                // null.
                return null;
            }
            lastDic.Clear();
            for (int i = 0; i < objdataset.Tables[0].Rows.Count; i++)
            {
                SettingKey info = new SettingKey();
                info.num = i + 1;
                info.KeyName = DataCenter.DbConvertToString(objdataset.Tables[0].Rows[i]["keyname"]);
                info.KeyValue = DataCenter.DbConvertToString(objdataset.Tables[0].Rows[i]["keyvalue"]);
                
                // Dictionary.Add throws on a repeated key, so two rows with the same KeyName would
                // make this read fail.
                lastDic.Add(info.KeyName, info.KeyValue);
            }
            return lastDic; //返回上一次键值对
        }
        
    }
}
