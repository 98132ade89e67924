/*
 * Keeps the registry table of devices and serves both the web pages and the devices themselves.
 * The page-facing methods edit, delete and list rows and report through a JsonResult.
 * DownParameter answers a device's getsetting request: it registers an unknown SN, reads its row,
 * packs its parameters with the current clock and its shop's hours into a RetParameter_t, and
 * returns that as hex. Each method opens its own SqliteHelper on Config.AppConfig.DatabaseFile.
 * The listing and editing methods rely on UserManage.currUserInfo already being set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace velvoTix
{
    public class DeviceList
    {
        public List<DeviceInfo> infolist = new List<DeviceInfo>();
    }

    public class DeviceInfo
    {
        /// <summary>
        /// This is a 1-based display number set by the list methods; it is not stored in the table.
        /// </summary>
        public int num { get; set; }
        public int id { get; set; }
        public string SN { get; set; }
        /// <summary>
        /// A value of 0 means no user has claimed the device yet. Register writes 0, and
        /// EditDevice1 replaces it with the editing user's id.
        /// </summary>
        public int AdminId { get; set; }
        public int ShopId { get; set; }
        /// <summary>
        /// ShopCode and EntranceName are copies taken from t_shop and t_entrance when EditDevice1
        /// runs, not live lookups.
        /// </summary>
        public string ShopCode { get; set; }
        public int EntranceId { get; set; }
        public string EntranceName { get; set; }
        public string Location { get; set; }
        public int BatPercent { get; set; }
        public int IrBatPercent { get; set; }
        public int LoseFocus { get; set; }
        public string LastTime { get; set; }

        //Parameter_t 设置
        public int Speed { get; set; }
        public int RecordCycle { get; set; }
        public int UploadCycle { get; set; }
        public int FixedUpload { get; set; }
        /// <summary>
        /// DownParameter reads these back and keeps only the hour and minute of each time.
        /// </summary>
        public string UploadTime1 { get; set; } //HH:mm
        public string UploadTime2 { get; set; }
        public string UploadTime3 { get; set; }
        public string UploadTime4 { get; set; }
        public int Model { get; set; }
        public int DisplayType { get; set; }
    }

    //设备管理
    class DevicesManage : ManageBase
    {
        protected override string GetCreateTableString(string tablename)
        {
            // An empty name falls back to registry; the leading space only separates it from
            // EXISTS in the SQL.
            if (tablename == "")
            {
                tablename = " registry";
            }
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Because SN is UNIQUE, Register's insert or ignore can run on every request without
            // adding duplicate rows.
            sb.Append("CREATE TABLE  IF NOT EXISTS " + tablename + " (`id` INTEGER PRIMARY KEY AUTOINCREMENT, `SN` varchar(64) UNIQUE NOT NULL");
            sb.Append(", `Fadmin_id` INTEGER NOT NULL DEFAULT 0, `ShopId` INTEGER, `Fshop_code` varchar(256), `Fentrance_id` INTEGER, `Fentrance_name` varchar(512), `Location` varchar(512)");
            sb.Append(", `batpercent` INTEGER, `ir_batpercent` INTEGER, `losefocus` INTEGER, `Last_time` varchar(32)");
            sb.Append(", `Speed` INTEGER, `RecordCycle` INTEGER, `UploadCycle` INTEGER, `FixedUpload` INTEGER");
            sb.Append(", `UploadTime1` varchar(8), `UploadTime2` varchar(8), `UploadTime3` varchar(8), `UploadTime4` varchar(8), `Model` INTEGER, `DisplayType` INTEGER)");
            return sb.ToString();
        }

        //设备第一次连接时登记 (Fadmin_id 0)
        public static string Register(string sn)
        {
            SqliteHelper objHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);
            // For an SN already present, the insert is ignored and the existing row, including its
            // Fadmin_id and settings, is left unchanged.
            return objHelper.ExecuteSql("insert or ignore into registry (SN,Fadmin_id) values (@sn,0)", new SQLiteParameter("@sn", sn));
        }

        //设置 店铺、入口、位置
        public static bool EditDevice1(DeviceInfo info, ref JsonResult jr)
        {
            SqliteHelper objHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);
            // The subqueries copy the shop code and entrance name at the moment of the update. An
            // id with no match in t_shop or t_entrance stores NULL, and later renames there are
            // not reflected here.
            string strSql = "update registry set ShopId=@shop, Fshop_code=(select Fshop_code from t_shop where Fshop_id=@shop)";
            strSql += ", Fentrance_id=@ent, Fentrance_name=(select Fentrance_name from t_entrance where Fentrance_id=@ent)";
            // Setting Fadmin_id to the current user takes the device out of the unassigned pool
            // that every non-type-2 user can see in GetDeviceList.
            strSql += ", Location=@loc, Fadmin_id=@admin where id=@id";
            string errmsg = objHelper.ExecuteSql(strSql, new SQLiteParameter("@shop", info.ShopId), new SQLiteParameter("@ent", info.EntranceId),
                new SQLiteParameter("@loc", info.Location ?? ""), new SQLiteParameter("@admin", UserManage.currUserInfo.userid), new SQLiteParameter("@id", info.id));
            return SetExecResult(errmsg, 9011, ref jr);
        }

        //设置 Parameter_t 参数
        public static bool EditDevice2(DeviceInfo info, ref JsonResult jr)
        {
            SqliteHelper objHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);
            // Only the Parameter_t columns change; shop, entrance and owner stay as they are. Null
            // upload times are stored as empty strings.
            string strSql = "update registry set Speed=@speed, RecordCycle=@rc, UploadCycle=@uc, FixedUpload=@fu, UploadTime1=@t1, UploadTime2=@t2";
            strSql += ", UploadTime3=@t3, UploadTime4=@t4, Model=@model, DisplayType=@dt where id=@id";
            string errmsg = objHelper.ExecuteSql(strSql, new SQLiteParameter("@speed", info.Speed), new SQLiteParameter("@rc", info.RecordCycle),
                new SQLiteParameter("@uc", info.UploadCycle), new SQLiteParameter("@fu", info.FixedUpload),
                new SQLiteParameter("@t1", info.UploadTime1 ?? ""), new SQLiteParameter("@t2", info.UploadTime2 ?? ""),
                new SQLiteParameter("@t3", info.UploadTime3 ?? ""), new SQLiteParameter("@t4", info.UploadTime4 ?? ""),
                new SQLiteParameter("@model", info.Model), new SQLiteParameter("@dt", info.DisplayType), new SQLiteParameter("@id", info.id));
            return SetExecResult(errmsg, 9011, ref jr);
        }

        //删除设备
        public static bool DelDevice(string id, ref JsonResult jr)
        {
            SqliteHelper objHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);
            string errmsg = objHelper.ExecuteSql("delete from registry where id=@id", new SQLiteParameter("@id", id));
            return SetExecResult(errmsg, 9011, ref jr);
        }

        //设备列表 (分页同店铺列表)
        public static bool GetDeviceList(string keyword, string currpage, string pagesize, ref JsonResult jr)
        {
            // The where 1=1 lets each optional filter be appended with a leading and.
            string strSql = "select * from registry where 1=1 ";
            // User types below 2 see their own devices plus unassigned ones (Fadmin_id 0); type 2
            // sees every row.
            if (UserManage.currUserInfo.usertype < 2)
            {
                //自己的和未分配的
                strSql += " and (Fadmin_id=@uid or Fadmin_id=0) ";
            }
            if (!string.IsNullOrEmpty(keyword))
            {
                strSql += " and (SN like @kw or Fshop_code like @kw or Fentrance_name like @kw or Location like @kw) ";
            }
            strSql += " order by id ";
            DataSet ds;
            SqliteHelper objHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);
            // Both parameters are always bound, even when the SQL text does not use them. An empty
            // or null keyword adds no filter, so the pattern is then unused.
            string errmsg = objHelper.ExecDataSet(strSql, out ds, new SQLiteParameter("@uid", UserManage.currUserInfo.userid),
                new SQLiteParameter("@kw", "%" + keyword + "%"));
            if (!string.IsNullOrEmpty(errmsg))
            {
                jr.result = 9011;
                jr.msg = errmsg;
                return false;
            }

            DeviceList list = new DeviceList();
            foreach (DataRow row in GetPageRows(ds.Tables[0], currpage, pagesize, ref jr))
            {
                DeviceInfo info = ReadDevice(row);
                // The number is the row's index in the full result table plus one, not its
                // position on the page. For example, the 11th row of the result gets 11 on
                // whichever page it is shown.
                info.num = ds.Tables[0].Rows.IndexOf(row) + 1;
                list.infolist.Add(info);
            }
            jr.result = 0;
            jr.code = "R_OK";
            jr.data = list;
            return true;
        }

        //获取设备信息
        public static bool GetDeviceInfo(string devid, ref JsonResult jr)
        {
            SqliteHelper objHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);
            DataSet ds;
            // devid is bound as text against the INTEGER primary key. SQLite applies the column's
            // numeric affinity to the text, so "5" finds id 5.
            string errmsg = objHelper.ExecDataSet("select * from registry where id=@id", out ds, new SQLiteParameter("@id", devid));
            if (!string.IsNullOrEmpty(errmsg))
            {
                jr.result = 9011;
                jr.msg = errmsg;
                return false;
            }
            DeviceList list = new DeviceList();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                DeviceInfo info = ReadDevice(row);
                info.num = 1;
                list.infolist.Add(info);
            }
            // No paging here: the result is reported as page 1. totalpage is set to the row count,
            // which is 0 for an unknown id and 1 otherwise, since id is the primary key.
            jr.currpage = 1;
            jr.totalpage = list.infolist.Count;
            jr.result = 0;
            jr.code = "R_OK";
            jr.data = list;
            return true;
        }

        /// <summary>
        /// Maps one registry row to a DeviceInfo by column name, so every column read here must
        /// exist in the CREATE TABLE text above. The caller sets num.
        /// </summary>
        private static DeviceInfo ReadDevice(DataRow row)
        {
            DeviceInfo info = new DeviceInfo();
            info.id = DataCenter.DbConvertToInt(row["id"]);
            info.SN = DataCenter.DbConvertToString(row["SN"]);
            info.AdminId = DataCenter.DbConvertToInt(row["Fadmin_id"]);
            info.ShopId = DataCenter.DbConvertToInt(row["ShopId"]);
            info.ShopCode = DataCenter.DbConvertToString(row["Fshop_code"]);
            info.EntranceId = DataCenter.DbConvertToInt(row["Fentrance_id"]);
            info.EntranceName = DataCenter.DbConvertToString(row["Fentrance_name"]);
            info.Location = DataCenter.DbConvertToString(row["Location"]);
            info.BatPercent = DataCenter.DbConvertToInt(row["batpercent"]);
            info.IrBatPercent = DataCenter.DbConvertToInt(row["ir_batpercent"]);
            info.LoseFocus = DataCenter.DbConvertToInt(row["losefocus"]);
            info.LastTime = DataCenter.DbConvertToString(row["Last_time"]);
            info.Speed = DataCenter.DbConvertToInt(row["Speed"]);
            info.RecordCycle = DataCenter.DbConvertToInt(row["RecordCycle"]);
            info.UploadCycle = DataCenter.DbConvertToInt(row["UploadCycle"]);
            info.FixedUpload = DataCenter.DbConvertToInt(row["FixedUpload"]);
            info.UploadTime1 = DataCenter.DbConvertToString(row["UploadTime1"]);
            info.UploadTime2 = DataCenter.DbConvertToString(row["UploadTime2"]);
            info.UploadTime3 = DataCenter.DbConvertToString(row["UploadTime3"]);
            info.UploadTime4 = DataCenter.DbConvertToString(row["UploadTime4"]);
            info.Model = DataCenter.DbConvertToInt(row["Model"]);
            info.DisplayType = DataCenter.DbConvertToInt(row["DisplayType"]);
            return info;
        }

        //时钟与店铺工作时间: 年(-2000) 月 日 时 分 秒 星期 开时 开分 关时 关分; 没有店铺时 00:00-23:59
        public static byte[] GetClockAndWorkTime(string sn)
        {
            SqliteHelper objHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);
            DataSet ds;
            // Joins the device to its shop to get the opening hours. The error text is not
            // checked; an SN with no row, no ShopId or no matching shop simply yields no rows.
            objHelper.ExecDataSet("select Fstart_time,Fend_time from registry inner join t_shop on registry.ShopId=t_shop.Fshop_id where SN=@sn", out ds, new SQLiteParameter("@sn", sn));
            // These are the fallback hours, 00:00 to 23:59, for that case. Only Hour and Minute of
            // these values are sent, so the date part does not matter.
            DateTime open = new DateTime(2000, 1, 1, 0, 0, 0);
            DateTime close = new DateTime(2000, 1, 1, 23, 59, 0);
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                open = DataCenter.DbConvertToDateTime(ds.Tables[0].Rows[0]["Fstart_time"]);
                close = DataCenter.DbConvertToDateTime(ds.Tables[0].Rows[0]["Fend_time"]);
            }
            DateTime now = DateTime.Now;
            // Eleven bytes in a fixed order. The year is sent minus 2000. DayOfWeek counts Sunday
            // as 0, so Wednesday is 3. Shop hours of 09:30 to 21:00 become 9, 30, 21, 0.
            return new byte[] { (byte)(now.Year - 2000), (byte)now.Month, (byte)now.Day, (byte)now.Hour, (byte)now.Minute, (byte)now.Second, (byte)now.DayOfWeek,
                (byte)open.Hour, (byte)open.Minute, (byte)close.Hour, (byte)close.Minute };
        }

        //下发参数 cmd=getsetting&sn=N, 返回 RetParameter_t 的十六进制
        public static string DownParameter(MyHttpRequest req)
        {
            RetParameter_t ret = new RetParameter_t();
            // The three MAC arrays are allocated before any branch, so they are non-null in every
            // reply, including one for an SN that does not parse.
            ret.Parameter.Mac1 = new byte[6];
            ret.Parameter.Mac2 = new byte[6];
            ret.Parameter.Mac3 = new byte[6];
            string sn = req["sn"];
            uint snvalue;
            // Only a numeric SN is registered and looked up. Otherwise the parameter block keeps
            // its default values, and only the clock and hours below are filled.
            if (uint.TryParse(sn, out snvalue))
            {
                // Registering first ensures that the select below finds a row for a device seen
                // for the first time. That device then answers with its still-unset columns.
                Register(sn);
                SqliteHelper objHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);
                DataSet ds;
                string errmsg = objHelper.ExecDataSet("select * from registry where SN=@sn", out ds, new SQLiteParameter("@sn", sn));
                // AckType is set to 1 only on this path; otherwise it keeps the value that new
                // RetParameter_t() gave it.
                if (errmsg == "" && ds.Tables[0].Rows.Count > 0)
                {
                    DeviceInfo info = ReadDevice(ds.Tables[0].Rows[0]);
                    ret.AckType = 1;
                    ret.Parameter.SN = snvalue;
                    // In the default unchecked context, each cast to byte keeps only the low eight
                    // bits; for example, a Speed of 300 is sent as 44.
                    ret.Parameter.Speed = (byte)info.Speed;
                    ret.Parameter.RecordCycle = (byte)info.RecordCycle;
                    ret.Parameter.UploadCycle = (byte)info.UploadCycle;
                    ret.Parameter.FixedUpload = (byte)info.FixedUpload;
                    DateTime t;
                    // Each stored HH:mm string is converted by DataCenter.DbConvertToDateTime and
                    // split into hour and minute bytes; for example, 18:45 gives 18 and 45.
                    t = DataCenter.DbConvertToDateTime(info.UploadTime1);
                    ret.Parameter.UploadTimeHour1 = (byte)t.Hour;
                    ret.Parameter.UploadTimeMinute1 = (byte)t.Minute;
                    t = DataCenter.DbConvertToDateTime(info.UploadTime2);
                    ret.Parameter.UploadTimeHour2 = (byte)t.Hour;
                    ret.Parameter.UploadTimeMinute2 = (byte)t.Minute;
                    t = DataCenter.DbConvertToDateTime(info.UploadTime3);
                    ret.Parameter.UploadTimeHour3 = (byte)t.Hour;
                    ret.Parameter.UploadTimeMinute3 = (byte)t.Minute;
                    t = DataCenter.DbConvertToDateTime(info.UploadTime4);
                    ret.Parameter.UploadTimeHour4 = (byte)t.Hour;
                    ret.Parameter.UploadTimeMinute4 = (byte)t.Minute;
                    ret.Parameter.Model = (byte)info.Model;
                    ret.Parameter.DisplayType = (byte)info.DisplayType;
                }
            }
            // This runs for every request, using the raw sn even if it did not parse, so each
            // reply carries the current server time and either the shop hours or the 00:00 to
            // 23:59 fallback.
            byte[] clock = GetClockAndWorkTime(sn);
            ret.Parameter.SysDateTimeYear = clock[0];
            ret.Parameter.SysDateTimeMonth = clock[1];
            ret.Parameter.SysDateTimeDay = clock[2];
            ret.Parameter.SysDateTimeHour = clock[3];
            ret.Parameter.SysDateTimeMinute = clock[4];
            ret.Parameter.SysDateTimeSecond = clock[5];
            ret.Parameter.SysDateTimeWeek = clock[6];
            ret.Parameter.WorkTimeOpenHour = clock[7];
            ret.Parameter.WorkTimeOpenMinute = clock[8];
            ret.Parameter.WorkTimeCloseHour = clock[9];
            ret.Parameter.WorkTimeCloseMinute = clock[10];
            // The struct is marshalled to bytes and written as hex with no separator between
            // bytes.
            return BaseData.ByteToHexString(BaseData.StructToBytes(ret, typeof(RetParameter_t)), "");
        }
    }
}
