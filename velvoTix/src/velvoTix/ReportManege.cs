/*
 * Keeps per-device daily in/out counts in yearly SQLite tables and builds day, month and year
 * traffic reports, which it can also write out as an .xls file. AddSumDay and Add30MinDay each
 * read one row and look for a stored row with the same device and calendar day. If one exists,
 * they add the new counts to it with an UPDATE; otherwise they INSERT a new row, and a failed
 * lookup first creates the table. The report methods parse date parts from a QueryReportInfo and
 * query registry joined with visitor data, limited to the current user's members and an optional
 * shop or entrance, then sum the rows into fixed 30-minute, daily or monthly slots. Each report
 * then calls DoExportExce, which picks the language folder in the shared Rootpath before it calls
 * ExportExcel, so the order matters.
 */
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows.Forms;
using static velvoTix.Config;

namespace velvoTix
{
    /// <summary>
    /// Only static members; the one piece of shared state is Rootpath, which DoExportExce sets and
    /// ExportExcel's caller then uses.
    /// </summary>
    class ReportManege
    {

        /// <summary>
        /// Passing an empty name makes the string overload fall back to the table for the current
        /// clock year.
        /// </summary>
        public static string CreateTableSumDayData()
        {
            return CreateTableSumDayData("");
        }

        /// <summary>
        /// Builds the name from the given year, so year Y targets "t_sumday_Y"; the number is not
        /// checked.
        /// </summary>
        public static string CreateTableSumDayData(int year)
        {
            return CreateTableSumDayData("t_sumday_" + year);
        }
        /// <summary>
        /// 创建数据表
        /// </summary>
        /// <param name="tablename"></param>
        /// <returns></returns>
        public static string CreateTableSumDayData(string tablename)
        {
            // A null or empty name becomes "t_sumday_" plus the four-digit year of DateTime.Now.
            if (string.IsNullOrEmpty(tablename))
                tablename = "t_sumday_" + DateTime.Now.ToString("yyyy");
            StringBuilder command = new StringBuilder();
            // The table name is concatenated straight into the statement, and IF NOT EXISTS makes
            // repeated calls harmless. Fuid is unique per row, and id is the autoincrement key
            // that the Add methods update by.
            command.Append("CREATE TABLE  IF NOT EXISTS " + tablename + "  (`Fuid` varchar(40)  UNIQUE NOT NULL, `Fdevice_sn` varchar(64)  NOT NULL, `Fdate` varchar(30) NOT NULL, `Fin_data` INTEGER NOT NULL, `Fout_data` INTEGER NOT NULL, `Fcreate_time` varchar(30) NOT NULL, `Fdata_version` INTEGER NOT NULL, `id`  INTEGER   PRIMARY KEY  AUTOINCREMENT  )");

            // A new helper is built on AppConfig.DatabaseFile for each call; the string it returns
            // is what callers in this class treat as an error message when it is non-empty.
            SqliteHelper sqlitehelp = new SqliteHelper(AppConfig.DatabaseFile, false);
            return sqlitehelp.ExecuteSql(command.ToString());
        }

        /// <summary>
        /// 创建数据表
        /// </summary>
        /// <param name="tablename"></param>
        /// <returns></returns>
        public static string CreateTable30MinDayData(string tablename)
        {
            // Same column layout as the sum-day table, but the default name uses the "t_day30min_"
            // prefix and the current year.
            if (string.IsNullOrEmpty(tablename))
                tablename = "t_day30min_" + DateTime.Now.ToString("yyyy");
            StringBuilder command = new StringBuilder();
            command.Append("CREATE TABLE  IF NOT EXISTS " + tablename + "  (`Fuid` varchar(40)  UNIQUE NOT NULL, `Fdevice_sn` varchar(64)  NOT NULL, `Fdate` varchar(30) NOT NULL, `Fin_data` INTEGER NOT NULL, `Fout_data` INTEGER NOT NULL, `Fcreate_time` varchar(30) NOT NULL, `Fdata_version` INTEGER NOT NULL, `id`  INTEGER   PRIMARY KEY  AUTOINCREMENT  )");

            SqliteHelper sqlitehelp = new SqliteHelper(AppConfig.DatabaseFile, false);
            return sqlitehelp.ExecuteSql(command.ToString());
        }

        /// <summary>
        /// Merges one row's counts into a t_sumday_ table, keyed by device serial and calendar day.
        /// Nothing is returned: any failure ends in the log file.
        /// </summary>
        public static void Add30MinDay(DataRow row)
        {
            SqliteHelper sqlitehelp = new SqliteHelper(AppConfig.DatabaseFile, false);
            string sn = DataCenter.DbConvertToString(row["Fdevice_sn"]);
            int data_in = DataCenter.DbConvertToInt(row["Fin_data"]);
            int data_out = DataCenter.DbConvertToInt(row["Fout_data"]);
            string data_str = DataCenter.DbConvertToString(row["Fdate"]);
            int data_version = DataCenter.DbConvertToInt(row["Fdata_version"]);
            DateTime time;
            // A date that won't parse is logged and the row is dropped, with no write.
            if (!DateTime.TryParse(data_str, out time))
            {
                DataCenter.SaveToLogFile("AddSumDay Fdate 格式不对:" + data_str);
                return;
            }
            // Truncates the reading to midnight; this is the Fdate stored for a new row, so a
            // reading at 14:35 is filed under that day's 00:00:00.
            DateTime day_start = new DateTime(time.Year, time.Month, time.Day, 0, 0, 0);
            // The table year comes from DateTime.Now, so the row is merged into the table for the
            // year in which this runs.
            string tablename = "t_sumday_" + DateTime.Now.ToString("yyyy");
            string sql = string.Format("select * from {0} ", tablename);
            sql += string.Format(" where Fdevice_sn='{0}' ", SqlText(sn));
            // SQLite date() keeps only the date part of both sides, so a stored row at any time on
            // the same calendar day matches.
            sql += string.Format(" and date(Fdate)=date('{0}') ", time.ToString("yyyy-MM-dd HH:mm:ss"));
            string err;
            DataSet ds;
            err = sqlitehelp.ExecDataSet(sql, out ds);
            string sql1 = "";
            // Any lookup error is taken as a missing table: the table is created and the error
            // logged. sql1 stays empty, so the code below inserts a new row, and ds is not read on
            // this path.
            if (!string.IsNullOrEmpty(err))
            {
                CreateTableSumDayData(tablename);
                DataCenter.SaveToLogFile("AddSumDay " + err);
            }
            else
            {
                // Only the first matching row is merged. For example, stored 10 in and 8 out plus
                // incoming 3 in and 2 out gives an UPDATE to 13 and 10.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    data_in += DataCenter.DbConvertToInt(ds.Tables[0].Rows[0]["Fin_data"]);
                    data_out += DataCenter.DbConvertToInt(ds.Tables[0].Rows[0]["Fout_data"]);
                    int id = DataCenter.DbConvertToInt(ds.Tables[0].Rows[0]["id"]);
                    sql1 = string.Format("update  {0} set ", tablename);
                    sql1 += string.Format(" Fin_data={0}", data_in);
                    sql1 += string.Format(",Fout_data={0}", data_out);
                    // The UPDATE targets the row's id and leaves Fdate, Fcreate_time and
                    // Fdata_version as they were.
                    sql1 += string.Format(" where id=" + id.ToString());
                }

            }
            // An empty sql1 means either no row was stored for that device and day or the lookup
            // failed.
            if (sql1 == "")
            {
                sql1 = "INSERT INTO  [" + tablename + "]";
                sql1 += "([Fuid],[Fdevice_sn],[Fdate],[Fin_data],[Fout_data],[Fcreate_time],Fdata_version   )";
                sql1 += @"VALUES (";
                sql1 += @"'{0}','{1}','{2}',{3},{4} ,'{5}' ,{6} ";
                sql1 += @")";
                // Fuid is the GUID as 32 upper-case hex digits without dashes, which fills the
                // UNIQUE Fuid column.
                string id = Guid.NewGuid().ToString("N").ToUpper();
                // Only the serial goes through SqlText; the counts and version are ints and are
                // formatted as bare numbers.
                sql1 = string.Format(sql1, id, SqlText(sn), day_start.ToString("yyyy-MM-dd HH:mm:ss"), data_in, data_out, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), data_version);
            }

            // The UPDATE or INSERT result is only logged, so the caller cannot tell whether the
            // row was stored.
            err = sqlitehelp.ExecuteSql(sql1);
            if (!string.IsNullOrEmpty(err))
            {
                DataCenter.SaveToLogFile(err);
            }
        }

        /// <summary>
        ///  添加天数据
        /// </summary>
        /// <param name="row"></param>
        public static void AddSumDay(DataRow row)
        {
            // Does the same lookup-then-UPDATE-or-INSERT merge as Add30MinDay, into the yearly
            // sum-day table.
            SqliteHelper sqlitehelp = new SqliteHelper(AppConfig.DatabaseFile, false);
            string sn = DataCenter.DbConvertToString(row["Fdevice_sn"]);
            int data_in = DataCenter.DbConvertToInt(row["Fin_data"]);
            int data_out = DataCenter.DbConvertToInt(row["Fout_data"]);
            string data_str = DataCenter.DbConvertToString(row["Fdate"]);
            int data_version = DataCenter.DbConvertToInt(row["Fdata_version"]);
            DateTime time;
            if (!DateTime.TryParse(data_str, out time))
            {
                DataCenter.SaveToLogFile("AddSumDay Fdate 格式不对:" + data_str);
                return;
            }
            DateTime day_start = new DateTime(time.Year, time.Month, time.Day, 0, 0, 0);
            // The table follows the year of the reading.
            string tablename = "t_sumday_" + time.ToString("yyyy");
            // A reading dated in year Y looks in t_sumday_Y; if that table is missing, the error
            // branch below creates it under the same name.
            string sql = string.Format("select * from {0} ", tablename);
            sql += string.Format(" where Fdevice_sn='{0}' ", SqlText(sn));
            sql += string.Format(" and date(Fdate)=date('{0}') ", time.ToString("yyyy-MM-dd HH:mm:ss"));
            string err;
            DataSet ds;
            err = sqlitehelp.ExecDataSet(sql, out ds);
            string sql1 = "";
            if (!string.IsNullOrEmpty(err))
            {
                // The table name built above is passed on, so the table created here is the one
                // the INSERT below writes to.
                CreateTableSumDayData(tablename);
                DataCenter.SaveToLogFile("AddSumDay " + err);
            }
            else
            {
                // If a row exists, the incoming counts are added to it; if not, sql1 stays empty
                // and a fresh row is inserted for the day.
                if (ds.Tables[0].Rows.Count > 0)
                {
                    data_in += DataCenter.DbConvertToInt(ds.Tables[0].Rows[0]["Fin_data"]);
                    data_out += DataCenter.DbConvertToInt(ds.Tables[0].Rows[0]["Fout_data"]);
                    int id = DataCenter.DbConvertToInt(ds.Tables[0].Rows[0]["id"]);
                    sql1 = string.Format("update  {0} set ", tablename);
                    sql1 += string.Format(" Fin_data={0}", data_in);
                    sql1 += string.Format(",Fout_data={0}", data_out);
                    sql1 += string.Format(" where id=" + id.ToString());
                }

            }
            if (sql1 == "")
            {
                sql1 = "INSERT INTO  [" + tablename + "]";
                sql1 += "([Fuid],[Fdevice_sn],[Fdate],[Fin_data],[Fout_data],[Fcreate_time],Fdata_version   )";
                sql1 += @"VALUES (";
                sql1 += @"'{0}','{1}','{2}',{3},{4} ,'{5}' ,{6} ";
                sql1 += @")";
                string id = Guid.NewGuid().ToString("N").ToUpper();
                // The new row's Fdate is the reading's day at midnight, while Fcreate_time is the
                // current clock time.
                sql1 = string.Format(sql1, id, SqlText(sn), day_start.ToString("yyyy-MM-dd HH:mm:ss"), data_in, data_out, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), data_version);
            }

            // Errors are logged and not passed back; a lost write leaves that day's totals short.
            err = sqlitehelp.ExecuteSql(sql1);
            if (!string.IsNullOrEmpty(err))
            {
                DataCenter.SaveToLogFile(err);
            }
        }


        /// <summary>
        /// Month report that sums two sources into the same list: the yearly sum-day table and
        /// t_visitors. Each day's totals therefore add both.
        /// </summary>
        public static bool GetMonthReport(QueryReportInfo info, ref JsonResult jr, int xx)
        {
            SqliteHelper sqlitehelp = new SqliteHelper(AppConfig.DatabaseFile, false);
            DateTime start_time;
            // The year and month are formatted as "Y-M-01 00:00:00"; a month such as 13 fails to
            // parse and returns code 304.
            if (!DateTime.TryParse(string.Format("{0}-{1}-01 00:00:00", info.nStartYear, info.nStartMonth), out start_time))
            {
                jr.result = 304;
                jr.msg = "Start Datettime error/开始日期格式不正确";
                return false;
            }
            // Only the sum-day table for the start year is read, which is enough because the range
            // covers just one month.
            string sumday_tablename = "t_sumday_" + start_time.ToString("yyyy");
            // The end is exclusive and falls one month later; a December start ends on January 1
            // of the next year.
            DateTime end_time = start_time.AddMonths(1);
            DateTime report_start = start_time;

            // "0" means no filter. The caller's info object is changed in place, so it sees empty
            // strings afterwards.
            if (info.nShopId == "0")
            {
                info.nShopId = "";
            }
            if (info.nEntranceId == "0")
            {
                info.nEntranceId = "";
            }
            string sql = "";

            sql = "  select * from registry left join   " + sumday_tablename + " as tb_sumday ";
            sql += " on registry.SN=tb_sumday.Fdevice_sn ";
            // Limits devices to those whose Fadmin_id is the current user's member id, or a member
            // that user created. The user id is concatenated as it stands.
            sql += @" where (   registry.Fadmin_id in ( select  Fmember_id from t_members where  Fmember_id=" + UserManage.currUserInfo.userid + " or Fcreate_employee_Id=" + UserManage.currUserInfo.userid + ") )";

          

            if (!string.IsNullOrEmpty(info.nShopId))
            {
                // SqlNumber turns non-numeric input into NULL, and "= NULL" matches no row in SQL,
                // so a bad id gives an empty report, not an error.
                sql += " and registry.ShopId=" + SqlNumber(info.nShopId);
            }
            if (!string.IsNullOrEmpty(info.nEntranceId))
            {
                sql += " and registry.Fentrance_id=" + SqlNumber(info.nEntranceId);
            }
            // Although this is a left join, these Fdate conditions drop devices with no matching
            // data, because datetime(NULL) is NULL and fails both tests.
            sql += " and datetime(Fdate)>='" + start_time.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            sql += " and datetime(Fdate)<'" + end_time.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            sql += " order by SN,Fshop_code,Fentrance_name,datetime(Fdate) asc ";
            ReporList rl = new ReporList();
            QueryReportInfo lastinfo = null;
            string err;
            DataSet ds;
            err = sqlitehelp.ExecDataSet(sql, out ds);
            // A failure of this first query is ignored and nothing is added, so the report goes on
            // with visitor rows alone.
            if (err == "")
            {
                for (int n = 0; n < ds.Tables[0].Rows.Count; n++)
                {
                    QueryReportInfo it = new QueryReportInfo();
                    it.num = 0;
                    it.sn = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["SN"]);
                    it.nShopId = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["ShopId"]);
                    it.nEntranceId = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["Fentrance_id"]);
                    it.data_in = DataCenter.DbConvertToInt(ds.Tables[0].Rows[n]["Fin_data"]);
                    it.data_out = DataCenter.DbConvertToInt(ds.Tables[0].Rows[n]["Fout_data"]);
                    it.data_time = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["Fdate"]);
                    it.entrance = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["Fentrance_name"]);
                    it.shop = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["Fshop_code"]);
                    rl.infolist.Add(it);
                }
            }
            sql = "";
            // Second source: the raw visitor rows for the same range and filters. Unlike the first
            // query, an error here aborts with code 305.
            sql = "select * from registry left join   t_visitors";
            sql += " on registry.SN=t_visitors.Fdevice_sn ";
            sql += @" where (   registry.Fadmin_id in ( select  Fmember_id from t_members where  Fmember_id=" + UserManage.currUserInfo.userid + " or Fcreate_employee_Id=" + UserManage.currUserInfo.userid + ") )";

            if (!string.IsNullOrEmpty(info.nShopId))
            {
                sql += " and registry.ShopId=" + SqlNumber(info.nShopId);
            }
            if (!string.IsNullOrEmpty(info.nEntranceId))
            {
                sql += " and registry.Fentrance_id=" + SqlNumber(info.nEntranceId);
            }
            sql += " and datetime(Fdate)>='" + start_time.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            sql += " and datetime(Fdate)<'" + end_time.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            sql += " order by SN,Fshop_code,Fentrance_name,datetime(Fdate) asc ";

            err = sqlitehelp.ExecDataSet(sql, out ds);
            if (err != "")
            {
                jr.result = 305;
                jr.msg = err;
                return false;
            }

            // These rows are appended to the same rl, so a device with data in both tables is
            // counted twice.
            for (int n = 0; n < ds.Tables[0].Rows.Count; n++)
            {
                QueryReportInfo it = new QueryReportInfo();
                it.num = 0;
                it.sn = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["SN"]);
                it.nShopId = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["ShopId"]);
                it.nEntranceId = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["Fentrance_id"]);
                it.data_in = DataCenter.DbConvertToInt(ds.Tables[0].Rows[n]["Fin_data"]);
                it.data_out = DataCenter.DbConvertToInt(ds.Tables[0].Rows[n]["Fout_data"]);
                it.data_time = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["Fdate"]);
                it.entrance = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["Fentrance_name"]);
                it.shop = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["Fshop_code"]);
                rl.infolist.Add(it);
            }
            ReporList outrl = new ReporList();
            // One output slot per day, starting on the 1st and stopping when AddDays moves into
            // the next month. That gives 28 to 31 slots whether or not any data exists.
            start_time = new DateTime(start_time.Year, start_time.Month, 1, 0, 0, 0);
            int start_m = start_time.Month;
            while (true)
            {
                if (start_time.Month != start_m)
                    break;
                QueryReportInfo it = new QueryReportInfo();
                it.sn = "--";
                it.nShopId = "--";
                it.nEntranceId = "";
                it.entrance = "--";
                it.shop = "--";
                // Slot labels come from the request's nShop_code and nEntrancename, not from the
                // rows, and default to "--" when no filter was given.
                if (!string.IsNullOrEmpty(info.nShopId))
                {
                    it.shop = info.nShop_code;

                }
                if (!string.IsNullOrEmpty(info.nEntranceId))
                {
                    it.entrance = info.nEntrancename;
                }
                if (lastinfo != null && !string.IsNullOrEmpty(info.nShopId) && !string.IsNullOrEmpty(info.nEntranceId))
                {
                    it.sn = lastinfo.sn;
                }
                it.day = start_time.Day;
                // Each slot scans every row, so the work is days times rows. Rows whose data_time
                // won't parse are skipped.
                for (int n = 0; n < rl.infolist.Count; n++)
                {
                    DateTime time;
                    // Half-open range [day 00:00, next day 00:00), so a row at exactly midnight
                    // counts toward the day it starts.
                    if (DateTime.TryParse(rl.infolist[n].data_time, out time) && time >= start_time && time < start_time.AddDays(1))
                    {
                        it.data_in += rl.infolist[n].data_in;
                        it.data_out += rl.infolist[n].data_out;
                    }
                }
                // The slot's data_time holds only the date; its day number is in it.day.
                it.data_time = start_time.ToString("yyyy-MM-dd");
                outrl.infolist.Add(it);
                start_time = start_time.AddDays(1);
            }
            // The file name is built from the report's month, as "MonthData_" plus four-digit year
            // and two-digit month.
            DoExportExce(info.downexcel, string.Format("MonthData_{0:yyyyMM}", report_start), ref outrl);
            jr.data = outrl;
            jr.result = 0;
            jr.SetOKCode();
            return true;
        }

        /// <summary>
        /// 30-minute report between two full date-times. Unlike the month and year reports, this
        /// one does not turn "0" ids into empty strings, so a "0" is used as a real filter value.
        /// </summary>
        public static bool GetDayReport(QueryReportInfo info, ref JsonResult jr)
        {
            SqliteHelper sqlitehelp = new SqliteHelper(AppConfig.DatabaseFile, false);
            DateTime start_time;
            // Each bound is put together from six separate parts; if either fails to parse, the
            // method returns code 304 with a message that names which bound failed.
            if (!DateTime.TryParse(string.Format("{0}-{1}-{2} {3}:{4}:{5}", info.nStartYear, info.nStartMonth, info.nStartDay, info.nStartHour, info.nStartMin, info.nStartSecond), out start_time))
            {
                jr.result = 304;
                jr.msg = "Start Datettime error/开始日期格式不正确";
                return false;
            }
            DateTime end_time;
            if (!DateTime.TryParse(string.Format("{0}-{1}-{2} {3}:{4}:{5}", info.nEndYear, info.nEndMonth, info.nEndDay, info.nEndHour, info.nEndMin, info.nEndSecond), out end_time))
            {
                jr.result = 304;
                jr.msg = "End Datettime error/结束日期格式不正确";
                return false;
            }
            DateTime report_start = start_time;
            string sql = "";
            sql = "select * from registry left join t_visitors ";
            sql += " on registry.SN=t_visitors.Fdevice_sn ";
            sql += @" where (   registry.Fadmin_id in ( select  Fmember_id from t_members where  Fmember_id=" + UserManage.currUserInfo.userid + " or Fcreate_employee_Id=" + UserManage.currUserInfo.userid + ") )";
            
            if (!string.IsNullOrEmpty(info.nShopId))
            {
                sql += " and registry.ShopId=" + SqlNumber(info.nShopId);
            }
            if (!string.IsNullOrEmpty(info.nEntranceId))
            {
                sql += " and registry.Fentrance_id=" + SqlNumber(info.nEntranceId);
            }
            sql += " and datetime(Fdate)>='" + start_time.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            // The end bound is inclusive here, while the month and year reports use an exclusive
            // end.
            sql += " and datetime(Fdate)<='" + end_time.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            sql += " order by SN,Fshop_code,Fentrance_name,datetime(Fdate) asc ";
            string err;
            DataSet ds;
            err = sqlitehelp.ExecDataSet(sql, out ds);
            if (err != "")
            {
                jr.result = 305;
                jr.msg = err;
                return false;
            }
            ReporList rl = new ReporList();
            QueryReportInfo lastinfo = null;
            for (int n = 0; n < ds.Tables[0].Rows.Count; n++)
            {
                QueryReportInfo it = new QueryReportInfo();
                it.num = 0;
                it.sn = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["SN"]);
                it.nShopId = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["ShopId"]);
                it.nEntranceId = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["Fentrance_id"]);
                it.data_in = DataCenter.DbConvertToInt(ds.Tables[0].Rows[n]["Fin_data"]);
                it.data_out = DataCenter.DbConvertToInt(ds.Tables[0].Rows[n]["Fout_data"]);
                it.data_time = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["Fdate"]);
                it.entrance = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["Fentrance_name"]);
                it.shop = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["Fshop_code"]);
                // Remembers the first row (the lowest SN by the ORDER BY). When both a shop and an
                // entrance filter are set, each slot's sn label is taken from it.
                if (lastinfo == null)
                {
                    lastinfo = it;
                }
                rl.infolist.Add(it);
            }
            ReporList outrl = new ReporList();
            // Rounds the start down to its half hour. Seconds stay as given, so 10:17:20 becomes
            // 10:00:20 and 10:47:15 becomes 10:30:15.
            if (start_time.Minute < 30)
            {
                start_time = start_time.AddMinutes(-start_time.Minute);
            }
            else
            {
                start_time = start_time.AddMinutes(-start_time.Minute + 30);
            }
            while (true)
            {
                // A slot starting exactly at end_time is still emitted: 10:00 to 11:00 gives slots
                // at 10:00, 10:30 and 11:00.
                if (start_time > end_time)
                    break;
                QueryReportInfo it = new QueryReportInfo();
                it.sn = "--";
                it.nShopId = "--";
                it.nEntranceId = "";
                it.entrance = "--";
                it.shop = "--";
                if (!string.IsNullOrEmpty(info.nShopId))
                {
                    it.shop = info.nShop_code;

                }
                if (!string.IsNullOrEmpty(info.nEntranceId))
                {
                    it.entrance = info.nEntrancename;
                }
                if (lastinfo != null && !string.IsNullOrEmpty(info.nShopId) && !string.IsNullOrEmpty(info.nEntranceId))
                {
                    it.sn = lastinfo.sn;
                }
                it.hour = start_time.Hour;
                // After the rounding above, half is always 0 or 30.
                it.half = start_time.Minute;
                for (int n = 0; n < rl.infolist.Count; n++)
                {
                    DateTime time;
                    // Each slot covers [start, start + 30 min), so a row belongs to exactly one
                    // slot.
                    if (DateTime.TryParse(rl.infolist[n].data_time, out time) && time >= start_time && time < start_time.AddMinutes(30))
                    {
                        it.data_in += rl.infolist[n].data_in;
                        it.data_out += rl.infolist[n].data_out;
                    }
                }
                it.data_time = start_time.ToString("yyyy-MM-dd HH:mm:ss");
                outrl.infolist.Add(it);
                start_time = start_time.AddMinutes(30);
            }
            // The file name uses the unrounded start date.
            DoExportExce(info.downexcel, string.Format("DayData_{0:yyyyMMdd}", report_start), ref outrl);
            jr.data = outrl;
            jr.result = 0;
            jr.SetOKCode();
            return true;
        }

        /// <summary>
        /// Month report from t_visitors only; apart from leaving out the sum-day table, its
        /// slotting matches the three-argument overload.
        /// </summary>
        public static bool GetMonthReport(QueryReportInfo info, ref JsonResult jr)
        {
            SqliteHelper sqlitehelp = new SqliteHelper(AppConfig.DatabaseFile, false);
            DateTime start_time;
            if (!DateTime.TryParse(string.Format("{0}-{1}-01 00:00:00", info.nStartYear, info.nStartMonth), out start_time))
            {
                jr.result = 304;
                jr.msg = "Start Datettime error/开始日期格式不正确";
                return false;
            }
            DateTime end_time = start_time.AddMonths(1);
            DateTime report_start = start_time;

            if (info.nShopId == "0")
            {
                info.nShopId = "";
            }
            if (info.nEntranceId == "0")
            {
                info.nEntranceId = "";
            }
            string sql = "";

            // The data comes from one query, and a failure returns code 305 before any slot is
            // built.
            sql = "select * from registry left join t_visitors ";
            sql += " on registry.SN=t_visitors.Fdevice_sn ";
            sql += @" where (   registry.Fadmin_id in ( select  Fmember_id from t_members where  Fmember_id=" + UserManage.currUserInfo.userid + " or Fcreate_employee_Id=" + UserManage.currUserInfo.userid + ") )";
        

            if (!string.IsNullOrEmpty(info.nShopId))
            {
                sql += " and registry.ShopId=" + SqlNumber(info.nShopId);
            }
            if (!string.IsNullOrEmpty(info.nEntranceId))
            {
                sql += " and registry.Fentrance_id=" + SqlNumber(info.nEntranceId);
            }
            sql += " and datetime(Fdate)>='" + start_time.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            sql += " and datetime(Fdate)<'" + end_time.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            sql += " order by SN,Fshop_code,Fentrance_name,datetime(Fdate) asc ";
            string err;
            DataSet ds;
            err = sqlitehelp.ExecDataSet(sql, out ds);
            if (err != "")
            {
                jr.result = 305;
                jr.msg = err;
                return false;
            }
            ReporList rl = new ReporList();
            QueryReportInfo lastinfo = null;
            for (int n = 0; n < ds.Tables[0].Rows.Count; n++)
            {
                QueryReportInfo it = new QueryReportInfo();
                it.num = 0;
                it.sn = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["SN"]);
                it.nShopId = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["ShopId"]);
                it.nEntranceId = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["Fentrance_id"]);
                it.data_in = DataCenter.DbConvertToInt(ds.Tables[0].Rows[n]["Fin_data"]);
                it.data_out = DataCenter.DbConvertToInt(ds.Tables[0].Rows[n]["Fout_data"]);
                it.data_time = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["Fdate"]);
                it.entrance = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["Fentrance_name"]);
                it.shop = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["Fshop_code"]);
                rl.infolist.Add(it);
            }
            ReporList outrl = new ReporList();
            // Daily slots run from the 1st until the month changes, and days with no rows show
            // zero counts.
            start_time = new DateTime(start_time.Year, start_time.Month, 1, 0, 0, 0);
            int start_m = start_time.Month;
            while (true)
            {
                if (start_time.Month != start_m)
                    break;
                QueryReportInfo it = new QueryReportInfo();
                it.sn = "--";
                it.nShopId = "--";
                it.nEntranceId = "";
                it.entrance = "--";
                it.shop = "--";
                if (!string.IsNullOrEmpty(info.nShopId))
                {
                    it.shop = info.nShop_code;

                }
                if (!string.IsNullOrEmpty(info.nEntranceId))
                {
                    it.entrance = info.nEntrancename;
                }
                if (lastinfo != null && !string.IsNullOrEmpty(info.nShopId) && !string.IsNullOrEmpty(info.nEntranceId))
                {
                    it.sn = lastinfo.sn;
                }
                it.day = start_time.Day;
                for (int n = 0; n < rl.infolist.Count; n++)
                {
                    DateTime time;
                    // A row counts for a day when its time is at or after that midnight and before
                    // the next midnight.
                    if (DateTime.TryParse(rl.infolist[n].data_time, out time) && time >= start_time && time < start_time.AddDays(1))
                    {
                        it.data_in += rl.infolist[n].data_in;
                        it.data_out += rl.infolist[n].data_out;
                    }
                }
                it.data_time = start_time.ToString("yyyy-MM-dd");
                outrl.infolist.Add(it);
                start_time = start_time.AddDays(1);
            }
            DoExportExce(info.downexcel, string.Format("MonthData_{0:yyyyMM}", report_start), ref outrl);
            jr.data = outrl;
            jr.result = 0;
            jr.SetOKCode();
            return true;
        }

        /// <summary>
        /// Year report with twelve monthly slots; only nStartYear is read, and start and end are
        /// January 1 of that year and of the next.
        /// </summary>
        public static bool GetYearReport(QueryReportInfo info, ref JsonResult jr)
        {
            SqliteHelper sqlitehelp = new SqliteHelper(AppConfig.DatabaseFile, false);
            DateTime start_time;
            // A year that won't parse as "Y-01-01" returns code 304.
            if (!DateTime.TryParse(string.Format("{0}-01-01 00:00:00", info.nStartYear), out start_time))
            {
                jr.result = 304;
                jr.msg = "Start Datetime error./开始日期格式不正确";
                return false;
            }
            DateTime end_time = start_time.AddYears(1);
            // As in the month report, a "0" id means no filter and is cleared on the caller's
            // object.
            if (info.nShopId == "0")
            {
                info.nShopId = "";
            }
            if (info.nEntranceId == "0")
            {
                info.nEntranceId = "";
            }
            DateTime report_start = start_time;
            string sql = "";

            sql = "select * from registry left join t_visitors ";
            sql += " on registry.SN=t_visitors.Fdevice_sn ";
            sql += @" where (   registry.Fadmin_id in ( select  Fmember_id from t_members where  Fmember_id=" + UserManage.currUserInfo.userid + " or Fcreate_employee_Id=" + UserManage.currUserInfo.userid + ") )";
            
            if (!string.IsNullOrEmpty(info.nShopId))
            {
                sql += " and registry.ShopId=" + SqlNumber(info.nShopId);
            }
            if (!string.IsNullOrEmpty(info.nEntranceId))
            {
                sql += " and registry.Fentrance_id=" + SqlNumber(info.nEntranceId);
            }
            sql += " and datetime(Fdate)>='" + start_time.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            // The end is exclusive, so the next January 1 at 00:00:00 is not included.
            sql += " and datetime(Fdate)<'" + end_time.ToString("yyyy-MM-dd HH:mm:ss") + "'";
            sql += " order by SN,Fshop_code,Fentrance_name,datetime(Fdate) asc ";
            string err;
            DataSet ds;
            err = sqlitehelp.ExecDataSet(sql, out ds);
            if (err != "")
            {
                jr.result = 305;
                jr.msg = err;
                return false;
            }
            ReporList rl = new ReporList();
            QueryReportInfo lastinfo = null;
            for (int n = 0; n < ds.Tables[0].Rows.Count; n++)
            {
                QueryReportInfo it = new QueryReportInfo();
                it.num = 0;
                it.sn = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["SN"]);
                it.nShopId = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["ShopId"]);
                it.nEntranceId = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["Fentrance_id"]);
                it.data_in = DataCenter.DbConvertToInt(ds.Tables[0].Rows[n]["Fin_data"]);
                it.data_out = DataCenter.DbConvertToInt(ds.Tables[0].Rows[n]["Fout_data"]);
                it.data_time = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["Fdate"]);
                it.entrance = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["Fentrance_name"]);
                it.shop = DataCenter.DbConvertToString(ds.Tables[0].Rows[n]["Fshop_code"]);
                rl.infolist.Add(it);
            }
            ReporList outrl = new ReporList();
            // Walks January to December and stops when AddMonths(1) rolls into the next year,
            // giving exactly 12 slots.
            start_time = new DateTime(start_time.Year, 1, 1, 0, 0, 0);
            int start_y = start_time.Year;
            while (true)
            {
                if (start_time.Year != start_y)
                    break;
                QueryReportInfo it = new QueryReportInfo();
                it.sn = "--";
                it.nShopId = "--";
                it.nEntranceId = "";
                it.entrance = "--";
                it.shop = "--";
                if (!string.IsNullOrEmpty(info.nShopId))
                {
                    it.shop = info.nShop_code;

                }
                if (!string.IsNullOrEmpty(info.nEntranceId))
                {
                    it.entrance = info.nEntrancename;
                }
                if (lastinfo != null && !string.IsNullOrEmpty(info.nShopId) && !string.IsNullOrEmpty(info.nEntranceId))
                {
                    it.sn = lastinfo.sn;
                }
                it.month = start_time.Month;
                for (int n = 0; n < rl.infolist.Count; n++)
                {
                    DateTime time;
                    // Each month is [first day, first day of next month), which follows month
                    // lengths and leap years by itself.
                    if (DateTime.TryParse(rl.infolist[n].data_time, out time) && time >= start_time && time < start_time.AddMonths(1))
                    {
                        it.data_in += rl.infolist[n].data_in;
                        it.data_out += rl.infolist[n].data_out;
                    }
                }
                // The slot label is year-month only; the month number is in it.month.
                it.data_time = start_time.ToString("yyyy-MM");
                outrl.infolist.Add(it);
                start_time = start_time.AddMonths(1);
            }
            // The file name uses the year alone, as "YearData_" plus four digits.
            DoExportExce(info.downexcel, string.Format("YearData_{0:yyyy}", report_start), ref outrl);
            jr.data = outrl;
            jr.result = 0;
            jr.SetOKCode();
            return true;
        }



        /// <summary>
        /// Chooses column captions and the language folder from AppConfig.Language: 3 uses
        /// traditional Chinese, 1 uses English, and any other value simplified Chinese. Rootpath is
        /// set on every call, but a file is only written when canDownexcel is 1.
        /// </summary>
        public static void DoExportExce(int canDownexcel, string tableName, ref ReporList objList)
        {
            string no = "編號";
            string shop = "門店名稱";
            string sn = "設備編碼";
            string loc = "設備位置";
            string allin = "進入總數";
            string allout = "出去總數";
            string timestr = "統計時間";
            if (AppConfig.Language == 3)
            {
                no = "編號";
                shop = "門店名稱";
                sn = "設備編碼";
                loc = "設備位置";
                allin = "進入總數";
                allout = "出去總數";
                timestr = "統計時間";
                // Rootpath is static, so the folder chosen here stays in effect for later calls
                // too.
                Rootpath = @"wdata_tw";
            }
            else if (AppConfig.Language == 1)
            {
                no = "Num.";
                shop = "Shop name";
                sn = "SN";
                loc = "Location";
                allin = "Total IN";
                allout = "Total OUT";
                timestr = "Datetime";
                Rootpath = @"wdata_en";
            }
            else
            {
                no = "编号";
                shop = "门店名称";
                sn = "设备编码";
                loc = "设备位置";
                allin = "进店总数";
                allout = "出店总数";
                timestr = "统计时间";
                Rootpath = @"wdata_cn";
            }
            if (canDownexcel == 1)
            {
                DataTable table = new DataTable(tableName);
                // The row number column is int; the count columns are declared as string, and the
                // int counts are converted when they are assigned.
                table.Columns.Add(no, typeof(int));
                table.Columns.Add(shop, typeof(string));
                table.Columns.Add(sn, typeof(string));
                table.Columns.Add(loc, typeof(string));
                table.Columns.Add(allin, typeof(string));
                table.Columns.Add(allout, typeof(string));
                table.Columns.Add(timestr, typeof(string));
                for (int i = 0; i < objList.infolist.Count; i++)
                {
                    DataRow row = table.NewRow();
                    // Row numbers start at 1 and follow list order, so they match the slot order.
                    row[no] = i + 1;
                    row[shop] = objList.infolist[i].shop;
                    row[sn] = objList.infolist[i].sn;
                    row[loc] = objList.infolist[i].entrance;
                    row[allin] = objList.infolist[i].data_in;
                    row[allout] = objList.infolist[i].data_out;
                    row[timestr] = objList.infolist[i].data_time;
                    table.Rows.Add(row);
                }
                // The name and relative URL are set only when the file was written.
                if (ExportExcel(table, Rootpath + "\\Export"))
                {
                    // The URL is relative to the language root folder: "Export/<table>.xls".
                    objList.excelname = table.TableName + ".xls";
                    objList.excelurl = "Export/" + table.TableName + ".xls";
                }
            }
        }

        /// <summary>
        /// Language folder (wdata_cn, wdata_en or wdata_tw) chosen by the last DoExportExce call;
        /// it starts empty.
        /// </summary>
        private static string Rootpath { get; set; } = "";
        /// <summary>
        /// 导出excel
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="exportpath"></param>
        public static bool ExportExcel(DataTable dt, string exportpath)
        {
            // Builds a legacy .xls (HSSF) workbook with one sheet named after the table. Row 0
            // holds the column captions, and the data rows follow from row 1.
            try
            {
                IWorkbook workbook = new HSSFWorkbook();
                ISheet sheet = workbook.CreateSheet(dt.TableName);
                IRow dataRow0 = sheet.CreateRow(0);
                ICellStyle textStyle = workbook.CreateCellStyle();
                IDataFormat dataFormatCustom = workbook.CreateDataFormat();
                // "@" is the Excel text format. Every cell, the numbers included, is written with
                // ToString and this style, so the sheet holds only text.
                textStyle.DataFormat = dataFormatCustom.GetFormat("@");
                foreach (DataColumn column in dt.Columns)
                {
                    // DataColumn.Caption equals the column name unless it was set, so the headers
                    // are the localized names from DoExportExce.
                    dataRow0.CreateCell(column.Ordinal).SetCellValue(column.Caption);
                    dataRow0.Cells[column.Ordinal].CellStyle = textStyle;
                }
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    IRow dataRow = sheet.CreateRow(i + 1);
                    for (int j = 0; j < dt.Columns.Count; j++)
                    {
                        ICell cell = dataRow.CreateCell(j);
                        cell.SetCellValue(dt.Rows[i][j].ToString());
                        cell.CellStyle = textStyle;
                    }
                }
                string savepath, savefile;
                savepath = Config.GetSaveFilePath();
                // The export folder is the configured save path plus the relative path from the
                // caller, such as "wdata_en\Export".
                savepath += "\\" + exportpath;
                if (!Directory.Exists(savepath))
                {
                    Directory.CreateDirectory(savepath );
                }
                // Every file already in the folder is deleted first, so only the newest export is
                // left. A file that can't be deleted is logged and skipped.
                foreach (string f in Directory.GetFiles(savepath))
                {
                    try
                    {
                        File.Delete(f);
                    }
                    catch (Exception ex)
                    {
                        DataCenter.SaveToLogFile("del excel" + ex.Message);
                    }
                }
                savefile = savepath + @"\" + dt.TableName + ".xls";
                // If the cleanup above failed on this same file, this delete can throw; the outer
                // catch then returns false.
                if (File.Exists(savefile))
                {
                    File.Delete(savefile);
                }
                // CreateNew throws if the file already exists, which is why the deletes above come
                // first.
                FileStream fs = new FileStream(savefile, FileMode.CreateNew, FileAccess.Write);
                MemoryStream ms = new MemoryStream();
                // The workbook is written to memory first and then copied into the file in one
                // write.
                workbook.Write(ms);
                var buf = ms.ToArray();
                fs.Write(buf, 0, buf.Length);
                fs.Flush();
                buf = null;
                ms.Close();
                ms.Dispose();
                fs.Close();
                fs.Dispose();
                workbook.Close();
                sheet = null;
                workbook = null;
            }
            catch (Exception ex)
            {
                DataCenter.SaveToLogFile("excel " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal: a'b becomes
        /// a''b, and null becomes an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }

        /// <summary>
        /// Lets only an integer through: "12" stays "12", surrounding spaces are trimmed by the
        /// default parse, and anything else, including an out-of-range number, becomes the literal
        /// NULL.
        /// </summary>
        private static string SqlNumber(string value)
        {
            long number;
            return long.TryParse(value, out number) ? number.ToString() : "NULL";
        }
    }
}
