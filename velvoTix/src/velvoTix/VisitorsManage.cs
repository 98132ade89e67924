/*
 * Handles device uploads made of one status block followed by in/out count records. It writes the
 * status into the registry table, stores each record in t_visitors and passes it to the daily
 * summary, then replies with an acknowledgement that carries clock and work-time values. GetToday
 * sums today's rows of that same table, and both GetStayNumber and GetVisitorsinfo use its result.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Runtime.InteropServices;

namespace velvoTix
{
    public class VisitorsInfo
    {
        public int day_in { get; set; }
        public int day_out { get; set; }
        /// <summary>
        /// day_in minus day_out, which goes negative when more exits than entries are recorded: 10
        /// in and 12 out gives -2.
        /// </summary>
        public int stay { get; set; }
    }

    //设备上传的进出数据
    class VisitorsManage : ManageBase
    {
        //与 t_sumday 同结构
        public override string CreateTable(string tablename)
        {
            // An empty name falls back to t_visitors, the table AddCacheData inserts into.
            return ReportManege.CreateTableSumDayData(tablename == "" ? "t_visitors" : tablename);
        }

        //cmd=cache: 包体为 DevStatus_t 加若干 CacheData_t 的十六进制, 返回 CacheResult_t 的十六进制
        public static string AddCacheData(MyHttpRequest req)
        {
            // AckType is set to 1 only when the body passes the length check, but the clock fields
            // are always filled.
            CacheResult_t ret = new CacheResult_t();
            string sn = "";
            byte[] data = BaseData.HexStringToByte(req.Body);
            int statsize = Marshal.SizeOf(typeof(DevStatus_t));
            int recsize = Marshal.SizeOf(typeof(CacheData_t));
            // The body must hold exactly one status block plus whole records. If the status were
            // 10 bytes and records 6, 22 bytes passes with two records and 20 fails. A null or
            // short body goes straight to the reply.
            if (data != null && data.Length >= statsize && (data.Length - statsize) % recsize == 0)
            {
                DevStatus_t stat = (DevStatus_t)BaseData.ByteToStruct(data, typeof(DevStatus_t));
                // The low 8 bits are dropped: 0x12345678 becomes 0x123456, so sn is "1193046".
                sn = (stat.DeviceSN >> 8).ToString();
                DevicesManage.Register(sn);
                SqliteHelper objHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);
                string errmsg = objHelper.ExecuteSql("update registry set batpercent=@bat, ir_batpercent=@ir, losefocus=@focus, Last_time=@time where SN=@sn",
                    new SQLiteParameter("@bat", stat.BatVoltage), new SQLiteParameter("@ir", stat.IrBatPer), new SQLiteParameter("@focus", stat.Focus),
                    new SQLiteParameter("@time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")), new SQLiteParameter("@sn", sn));
                // A failed status update is only logged, and the records are still stored.
                if (errmsg != "")
                {
                    DataCenter.SaveToLogFile(errmsg);
                }

                // The row only carries the values to ReportManege.AddSumDay. The insert binds its
                // own parameters.
                DataTable table = new DataTable();
                table.Columns.Add("Fdevice_sn");
                table.Columns.Add("Fdate");
                table.Columns.Add("Fin_data");
                table.Columns.Add("Fout_data");
                table.Columns.Add("Fdata_version");
                for (int offset = statsize; offset < data.Length; offset += recsize)
                {
                    byte[] buf = new byte[recsize];
                    Array.Copy(data, offset, buf, 0, recsize);
                    CacheData_t rec = (CacheData_t)BaseData.ByteToStruct(buf, typeof(CacheData_t));
                    DataRow row = table.NewRow();
                    row["Fdevice_sn"] = sn;
                    // Year is an offset from 2000. Zero-padding gives a yyyy-MM-dd HH:mm:ss string
                    // that date(Fdate) in GetToday can match.
                    row["Fdate"] = string.Format("{0:0000}-{1:00}-{2:00} {3:00}:{4:00}:{5:00}", 2000 + rec.Year, rec.Month, rec.Day, rec.Hour, rec.Minute, rec.Second);
                    row["Fin_data"] = rec.dxIn;
                    row["Fout_data"] = rec.dxOut;
                    row["Fdata_version"] = stat.Version;
                    // Each record gets a fresh 32-character uppercase hex Fuid, so a record sent
                    // twice is stored twice.
                    errmsg = objHelper.ExecuteSql("insert into t_visitors (Fuid,Fdevice_sn,Fdate,Fin_data,Fout_data,Fcreate_time,Fdata_version) values (@uid,@sn,@date,@in,@out,@time,@ver)",
                        new SQLiteParameter("@uid", Guid.NewGuid().ToString("N").ToUpper()), new SQLiteParameter("@sn", sn),
                        new SQLiteParameter("@date", row["Fdate"]), new SQLiteParameter("@in", rec.dxIn), new SQLiteParameter("@out", rec.dxOut),
                        new SQLiteParameter("@time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")), new SQLiteParameter("@ver", stat.Version));
                    // Insert errors are logged and the loop goes on, and the acknowledgement still
                    // ends as 1.
                    if (errmsg != "")
                    {
                        DataCenter.SaveToLogFile(errmsg);
                    }
                    ReportManege.AddSumDay(row);
                }
                ret.AckType = 1;
            }
            ret.CanUpdateDateTime = 1;
            // This also runs when the check failed, with sn still empty. The array must hold at
            // least 11 bytes for the indexing below.
            byte[] clock = DevicesManage.GetClockAndWorkTime(sn);
            ret.SysDateTimeYear = clock[0];
            ret.SysDateTimeMonth = clock[1];
            ret.SysDateTimeDay = clock[2];
            ret.SysDateTimeHour = clock[3];
            ret.SysDateTimeMinute = clock[4];
            ret.SysDateTimeSecond = clock[5];
            ret.SysDateTimeWeek = clock[6];
            ret.WorkTimeOpenHour = clock[7];
            ret.WorkTimeOpenMinute = clock[8];
            ret.WorkTimeCloseHour = clock[9];
            ret.WorkTimeCloseMinute = clock[10];
            return BaseData.ByteToHexString(BaseData.StructToBytes(ret, typeof(CacheResult_t)), "");
        }

        //今天 进入 - 出去
        public static int GetStayNumber()
        {
            VisitorsInfo info = GetToday();
            // A failed query reads as 0, the same as a day with no traffic.
            return info == null ? 0 : info.stay;
        }

        //今天的进、出、停留
        public static bool GetVisitorsinfo(ref JsonResult jr)
        {
            VisitorsInfo info = GetToday();
            if (info == null)
            {
                // On failure jr.code is left as it was.
                jr.result = 305;
                jr.msg = "query error";
                return false;
            }
            jr.result = 0;
            jr.code = "R_OK";
            jr.data = info;
            return true;
        }

        private static VisitorsInfo GetToday()
        {
            SqliteHelper objHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);
            DataSet ds;
            // Sums every row whose Fdate falls on the current local date.
            string errmsg = objHelper.ExecDataSet("select sum(Fin_data) as din,sum(Fout_data) as dout from t_visitors where date(Fdate)=@day", out ds,
                new SQLiteParameter("@day", DateTime.Now.ToString("yyyy-MM-dd")));
            if (errmsg != "")
            {
                DataCenter.SaveToLogFile(errmsg);
                // Null tells both callers that the query failed.
                return null;
            }
            VisitorsInfo info = new VisitorsInfo();
            info.day_in = DataCenter.DbConvertToInt(ds.Tables[0].Rows[0]["din"]);
            info.day_out = DataCenter.DbConvertToInt(ds.Tables[0].Rows[0]["dout"]);
            info.stay = info.day_in - info.day_out;
            return info;
        }
    }
}
