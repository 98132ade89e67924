using System.Linq;
using System.Data;

namespace velvoTix
{
    internal class ManageBase
    {
        protected virtual string GetCreateTableString(string tablename)
        {
            return "";
        }

        protected virtual string GetDefaultDataString()
        {
            return "";
        }

        // Method
        public virtual string CreateTable(string tablename)
        {
            SqliteHelper sqlHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);

            string sql = GetCreateTableString(tablename);
            return sqlHelper.ExecuteSql(sql);
        }

        //建立默认数据
        public virtual string CreateDefaultData()
        {
            SqliteHelper sqlHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);

            string sql = GetDefaultDataString();
            return sqlHelper.ExecuteSql(sql);
        }

        public static string DeleteField(string tablename, string idfield, string idvalue)
        {
            SqliteHelper sqlHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);
            string sql = string.Format("delete from {0} where {1}={2} ", tablename, idfield, idvalue);
            return sqlHelper.ExecuteSql(sql);
        }
    }
}
