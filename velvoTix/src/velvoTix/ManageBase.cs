/*
 * Serves as a base for table managers working on the SQLite database file named in configuration.
 * Subclasses override the two SQL-text hooks, and CreateTable and CreateDefaultData run whatever
 * text those hooks return. The static helpers delete rows by building delete text, copy an error
 * message and code into a JsonResult, and cut a DataTable down to one page while filling that
 * JsonResult's paging fields.
 */
using System;
using System.Collections.Generic;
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

            // The table name reaches only the hook; the base hook ignores it and returns empty
            // text.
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

        //执行结果：成功 0 和 R_OK，失败为 errcode 和错误信息
        protected static bool SetExecResult(string errmsg, int errcode, ref JsonResult jr)
        {
            // A null or empty message means success. On failure the code field is left alone, so
            // it keeps whatever it held before, which is R_ERROR for a new JsonResult.
            if (!string.IsNullOrEmpty(errmsg))
            {
                jr.result = errcode;
                jr.msg = errmsg;
                return false;
            }
            jr.result = 0;
            jr.code = "R_OK";
            return true;
        }

        //分页同 ShopManage.GetShopList：默认第 1 页每页 10 条，超出时取最后一页，没有记录时页码为 0
        protected static List<DataRow> GetPageRows(DataTable table, string currpage, string pagesize, ref JsonResult jr)
        {
            int page, size;
            int.TryParse(currpage, out page);
            int.TryParse(pagesize, out size);
            // Text that is not a number, or is zero, falls back to page 1 and a page size of 10.
            page = page == 0 ? 1 : page;
            size = size == 0 ? 10 : size;
            // This is ceiling division. For example, 25 rows with size 10 gives (25+9)/10 = 3
            // pages.
            int total = (table.Rows.Count + size - 1) / size;
            // A requested page past the end becomes the last page. With 25 rows, page 5 becomes 3,
            // so the code skips 20 rows and returns 5. With no rows, total is 0, so the page
            // becomes 0 and the result is empty.
            jr.currpage = Math.Min(page, total);
            jr.totalpage = total;
            return table.Rows.Cast<DataRow>().Skip((jr.currpage - 1) * size).Take(size).ToList();
        }
    }
}
