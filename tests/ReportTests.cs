/*
 * Builds a database once per test run with one shop holding two uploaded devices. It then checks
 * the web handler's day, month and year reports, the Excel export, the per-year day-total tables,
 * the SQLite helper's transaction, and the summary and today counts. Setup and requests go through
 * DeviceTests' Login, Ajax, Upload, Rec and Device, imported statically. Every test reads the same
 * fixed data: device 5100 has 4 in/1 out at 10:10 today and 2 in/0 out at 10:40, and device 5101
 * has no readings and is marked long offline.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using velvoTix;
using Xunit;
using static Tests.DeviceTests;

namespace Tests
{
    /// <summary>Reports, summaries and today's counts on data that devices uploaded.</summary>
    public class ReportTests
    {
        /// <summary>
        /// Static because xUnit builds a new instance for each test, so the setup in the
        /// constructor runs only for the first instance.
        /// </summary>
        static bool ready;
        /// <summary>
        /// Captured once, so the setup and every test use the same day even if the run crosses
        /// midnight.
        /// </summary>
        static DateTime today = DateTime.Today;

        public ReportTests()
        {
            if (!ready)
            {
                TestDb.Fresh();
                // The cookie is kept in DeviceTests.Cookie for the Ajax calls that follow.
                DeviceTests.Cookie = Login("admin", "123456");
                Ajax("cmd=addshop", "{\"nShopCode\":\"R1\",\"nShopName\":\"Rep\",\"nShopAdmin\":\"a\",\"nShopAddress\":\"x\",\"nShopPhone\":\"1\"}");
                // The fresh database holds only this shop, so entry 0 of the shop list is the shop
                // just added.
                string shopid = (string)Ajax("cmd=getshoplist")["data"]["infolist"][0]["ID"];
                // 10:10 falls in half-hour slot 20 (10×2) and 10:40 in slot 21, and together they
                // make the day's totals of 6 in and 1 out.
                Upload(5100, Rec(today.AddHours(10).AddMinutes(10), 4, 1), Rec(today.AddHours(10).AddMinutes(40), 2, 0));
                // 5101 uploads with no readings, so it counts toward the shop's devices but adds
                // nothing to the totals.
                Upload(5101);
                foreach (string sn in new[] { "5100", "5101" })
                {
                    // Both devices go to the shop, which is why SummariesAndTodayCounts expects a
                    // device count of 2.
                    Ajax("cmd=editdevice_1", "{\"id\":" + Device(sn)["id"] + ",\"ShopId\":" + shopid + "}");
                }
                // Pushing 5101's last contact far into the past makes it report offline, while
                // 5100, which just uploaded, stays online.
                new System.Data.SqliteHelper(Config.AppConfig.DatabaseFile, false).ExecuteSql("update registry set Last_time='2000-01-01 00:00:00' where SN='5101'");
                ready = true;
            }
            // Logs in again for every test, so each test starts with a current admin cookie.
            DeviceTests.Cookie = Login("admin", "123456");
        }

        /// <summary>
        /// Builds a report body covering the whole calendar day of t, from 00:00:00 to 23:59:59.
        /// downexcel 1 asks for the Excel export and 0 leaves it out, and the doubled braces are
        /// literal JSON braces under string.Format.
        /// </summary>
        static string Query(DateTime t, int downexcel)
        {
            return string.Format("{{\"nStartYear\":\"{0}\",\"nStartMonth\":\"{1}\",\"nStartDay\":\"{2}\",\"nStartHour\":\"0\",\"nStartMin\":\"0\",\"nStartSecond\":\"0\","
                + "\"nEndYear\":\"{0}\",\"nEndMonth\":\"{1}\",\"nEndDay\":\"{2}\",\"nEndHour\":\"23\",\"nEndMin\":\"59\",\"nEndSecond\":\"59\",\"downexcel\":{3}}}", t.Year, t.Month, t.Day, downexcel);
        }

        /// <summary>
        /// Returns a row's in and out counts as a pair, so one Assert.Equal checks both.
        /// </summary>
        static int[] Counts(JToken row)
        {
            return new[] { (int)row["data_in"], (int)row["data_out"] };
        }

        [Fact]
        public void DayReportHalfHourRowsAndExcel()
        {
            JObject r = Ajax("cmd=getdayreport", Query(today, 1));
            JArray rows = (JArray)r["data"]["infolist"];
            // One row for each half hour of the day.
            Assert.Equal(48, rows.Count);
            Assert.Equal(new[] { 4, 1 }, Counts(rows[20]));
            Assert.Equal(new[] { 2, 0 }, Counts(rows[21]));
            // Summing every row shows that no reading landed in any other slot.
            Assert.Equal(6, rows.Sum(x => (int)x["data_in"]));
            string name = "DayData_" + today.ToString("yyyyMMdd") + ".xls";
            Assert.Equal("Export/" + name, (string)r["data"]["excelurl"]);
            // The JSON gives the URL relative to wdata_en, while the file itself lands under the
            // save path's wdata_en\Export.
            Assert.True(File.Exists(Config.GetSaveFilePath() + "\\wdata_en\\Export\\" + name));

            //写不了文件时不给下载地址
            string export = Config.GetSaveFilePath() + "\\wdata_en\\Export";
            Directory.Delete(export, true);
            // Replacing the Export directory with a plain file of the same name makes the export
            // write fail, and the reply must then carry no URL.
            File.WriteAllText(export, "");
            try
            {
                Assert.Null((string)Ajax("cmd=getdayreport", Query(today, 1))["data"]["excelurl"]);
            }
            finally
            {
                // Removing the blocking file whatever the assertion's outcome keeps the path free
                // for later exports.
                File.Delete(export);
            }

            // Changing the start month to 13 makes the request invalid, and the handler answers
            // with result 304.
            Assert.Equal(304, (int)Ajax("cmd=getdayreport", Query(today, 0).Replace("\"nStartMonth\":\"" + today.Month, "\"nStartMonth\":\"13"))["result"]);
        }

        [Fact]
        public void MonthAndYearReports()
        {
            JArray days = (JArray)Ajax("cmd=getmonthreport", Query(today, 0))["data"]["infolist"];
            Assert.Equal(DateTime.DaysInMonth(today.Year, today.Month), days.Count);
            // Today's row sits at index Day-1 and holds both devices' totals for the day.
            Assert.Equal(new[] { 6, 1 }, Counts(days[today.Day - 1]));
            Assert.Equal(6, days.Sum(x => (int)x["data_in"]));

            JArray months = (JArray)Ajax("cmd=getyearreport", Query(today, 0))["data"]["infolist"];
            Assert.Equal(12, months.Count);
            // Months are indexed from 0, so the current month is at Month-1.
            Assert.Equal(new[] { 6, 1 }, Counts(months[today.Month - 1]));
            Assert.Equal(6, months.Sum(x => (int)x["data_in"]));

            // A non-numeric start year is also rejected with 304.
            Assert.Equal(304, (int)Ajax("cmd=getyearreport", "{\"nStartYear\":\"x\"}")["result"]);
        }

        [Fact]
        public void DayTotalsGoToTheReadingsYear()
        {
            // 23:00 on 31 December of last year, so the second reading at 23:30 stays in the same
            // day and year.
            DateTime last = new DateTime(today.Year - 1, 12, 31, 23, 0, 0);
            Upload(5102, Rec(last, 3, 1), Rec(last.AddMinutes(30), 2, 2));
            System.Data.DataSet ds;
            // Day totals are looked up in the table named after the reading's year, not the
            // current year.
            new System.Data.SqliteHelper(Config.AppConfig.DatabaseFile, false).ExecDataSet("select * from t_sumday_" + last.Year + " where Fdevice_sn='5102'", out ds);
            // Single() requires both readings to be merged into one day row: in 3+2=5, out 1+2=3.
            // SQLite integers come back as long, hence the double cast.
            Assert.Equal(new[] { 5, 3 }, new[] { (int)(long)ds.Tables[0].Rows.Cast<System.Data.DataRow>().Single()["Fin_data"], (int)(long)ds.Tables[0].Rows[0]["Fout_data"] });
        }

        [Fact]
        public void TransactionHoldsBatchUntilEndTrans()
        {
            // Two helpers are opened on the same database file, one writing in a transaction and
            // one only reading.
            System.Data.SqliteHelper batch = new System.Data.SqliteHelper(Config.AppConfig.DatabaseFile, false), other = new System.Data.SqliteHelper(Config.AppConfig.DatabaseFile, false);
            other.ExecuteSql("create table tx (a INTEGER)");
            // Inserts after BegenTrans return "" on success, but the other helper cannot see them
            // until EndTrans.
            batch.BegenTrans();
            Assert.Equal("", batch.ExecuteSql("insert into tx values (1)"));
            Assert.Equal("", batch.ExecuteSql("insert into tx values (2)"));
            Assert.False(other.CheckFiedld("select * from tx"));
            batch.EndTrans();
            System.Data.DataSet ds;
            other.ExecDataSet("select count(*) from tx", out ds);
            // count(*) comes back as long, hence 2L.
            Assert.Equal(2L, ds.Tables[0].Rows[0][0]);
        }

        [Fact]
        public void SummariesAndTodayCounts()
        {
            // Single() also checks that the database holds exactly one shop.
            JToken shop = Ajax("cmd=getsummaryshopinfos")["data"]["infolist"].Single();
            Assert.Equal("Rep", (string)shop["shop_name"]);
            Assert.Equal(2, (int)shop["shop_device_cnt"]);
            Assert.Equal(6, (int)shop["day_in"]);
            Assert.Equal(1, (int)shop["day_out"]);

            JArray devs = (JArray)Ajax("cmd=getsummarydevicinfos")["data"]["infolist"];
            // 5100 uploaded during setup, while 5101's last contact was set to 2000.
            Assert.Equal(1, (int)devs.Single(d => (string)d["SN"] == "5100")["online"]);
            Assert.Equal(0, (int)devs.Single(d => (string)d["SN"] == "5101")["online"]);

            // Called with an empty path and cookie. stay is day_in minus day_out, 6-1=5, and the
            // big-screen StayNumber shows the same figure.
            JToken v = JObject.Parse(AjaxProcess.ReqHandler("", "", "cmd=getVisitorsinfo", ""))["data"];
            Assert.Equal(new[] { 6, 1, 5 }, new[] { (int)v["day_in"], (int)v["day_out"], (int)v["stay"] });
            Assert.Equal(5, (int)JObject.Parse(AjaxProcess.ReqHandler("", "", "cmd=getbigscreen", ""))["data"]["StayNumber"]);
        }
    }
}
