/*
 * Stores ticket entrances in t_entrance, each optionally tied to a shop. The web side can add an
 * entrance, delete one by id, or list those of a shop. Results and errors go back through the
 * caller's JsonResult, and the list is not paged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace velvoTix
{
    public class EntranceList
    {
        public List<EntranceInfo> infolist = new List<EntranceInfo>();
    }

    public class EntranceInfo
    {
        public int num { get; set; }
        public int ID { get; set; }
        public string nEntranceName { get; set; }
        public int nShopId { get; set; }
        public string create_time { get; set; }
    }

    //检票口(入口)管理
    class EntranceManage : ManageBase
    {
        protected override string GetCreateTableString(string tablename)
        {
            if (tablename == "")
            {
                tablename = " t_entrance";
            }
            // Fshop_id may be NULL. Such entrances never appear in GetEntranceList, because it
            // filters on equality and NULL never equals a value.
            return "CREATE TABLE  IF NOT EXISTS " + tablename + " (`Fentrance_id` INTEGER PRIMARY KEY AUTOINCREMENT, `Fentrance_name` varchar(512) NOT NULL, `Fshop_id` INTEGER NULL, `Fcreate_time` varchar(32) NOT NULL)";
        }

        //添加入口
        public static bool AddEntrance(string entrancename, string shopid, ref JsonResult jr)
        {
            // A null or empty name is rejected with 2001 before the database is opened.
            if (string.IsNullOrEmpty(entrancename))
            {
                jr.result = 2001;
                jr.msg = "入口名称不能为空";
                return false;
            }
            SqliteHelper objHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);
            // shopid arrives as text and is bound as text; the INTEGER column affinity stores a
            // numeric string as a number. The creation time is local time in yyyy-MM-dd HH:mm:ss.
            string errmsg = objHelper.ExecuteSql("insert into t_entrance (Fentrance_name,Fshop_id,Fcreate_time) values (@name,@shop,@time)",
                new SQLiteParameter("@name", entrancename), new SQLiteParameter("@shop", shopid),
                new SQLiteParameter("@time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
            return SetExecResult(errmsg, 2004, ref jr);
        }

        //删除入口
        public static bool DelEntrance(string entranceid, ref JsonResult jr)
        {
            SqliteHelper objHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);
            // Only the t_entrance row is removed. Devices in registry keep the Fentrance_id and
            // the name that EditDevice1 copied there.
            string errmsg = objHelper.ExecuteSql("delete from t_entrance where Fentrance_id=@id", new SQLiteParameter("@id", entranceid));
            return SetExecResult(errmsg, 9011, ref jr);
        }

        //店铺的入口列表
        public static bool GetEntranceList(string shopid, ref JsonResult jr)
        {
            SqliteHelper objHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);
            DataSet ds;
            // Rows come back in Fentrance_id order, which is creation order for this AUTOINCREMENT
            // key.
            string errmsg = objHelper.ExecDataSet("select * from t_entrance where Fshop_id=@shop order by Fentrance_id", out ds, new SQLiteParameter("@shop", shopid));
            if (!string.IsNullOrEmpty(errmsg))
            {
                jr.result = 9011;
                jr.msg = errmsg;
                return false;
            }
            EntranceList list = new EntranceList();
            foreach (DataRow row in ds.Tables[0].Rows)
            {
                EntranceInfo info = new EntranceInfo();
                // num runs 1, 2, 3 in that order, because rows are added to the list one at a
                // time.
                info.num = list.infolist.Count + 1;
                info.ID = DataCenter.DbConvertToInt(row["Fentrance_id"]);
                info.nEntranceName = DataCenter.DbConvertToString(row["Fentrance_name"]);
                info.nShopId = DataCenter.DbConvertToInt(row["Fshop_id"]);
                info.create_time = DataCenter.DbConvertToString(row["Fcreate_time"]);
                list.infolist.Add(info);
            }
            jr.result = 0;
            jr.code = "R_OK";
            jr.data = list;
            return true;
        }
    }
}
