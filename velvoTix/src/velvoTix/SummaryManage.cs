/*
 * Builds dashboard summaries from SQLite for the user in UserManage.currUserInfo. One method
 * returns the user's devices from registry, each with an online flag derived from its last report
 * time. The other returns, for each shop, the number of registered devices and today's in and out
 * totals from t_visitors. Users with a type below 2 see only records tied to their own id. Other
 * users also see records of members they created in t_members. Both methods put a list in jr.data
 * and use result 305 for query errors.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace velvoTix
{
    //count
    public class SummaryTotalInfo
    {
        public int num { get; set; }
        public int shop_total { get; set; }
        public int device_total { get; set; }
        public int exception_total { get; set; }
        public int in_total { get; set; }
    }

    //设备信息
    //device_info
    public class SummaryDevicInfoList
    {
      public List<SummaryDevicInfo> infolist = new List<SummaryDevicInfo>();
    }
    /// <summary>
    /// online is 1 when the last report is under 120 minutes old and 0 otherwise; num is set to 0
    /// by GetSummaryDevicInfos.
    /// </summary>
    public class SummaryDevicInfo
    {
        public int num { get; set; }
        public string ShopName { get; set; }
        public string Entrance { get; set; }
        public string SN { get; set; }
        public int BatPercent { get; set; }
        public int Ir { get; set; }
        public string LastTime { get; set; }
        public int Focus { get; set; }
        public int online { get; set; }
    }



    //shop_list_details
    //device_info
    public class SummaryShopInfoList
    {
        public List<SummaryShopInfo> infolist = new List<SummaryShopInfo>();
    }
    /// <summary>
    /// Per-shop totals: shop_device_cnt counts registered devices, and day_in and day_out sum
    /// today's visitor counts.
    /// </summary>
    public class SummaryShopInfo
    {
        public int num { get; set; }
        public string shop_name { get; set; }
        public int shop_device_cnt { get; set; }
        public int day_in { get; set; }
        public int day_out { get; set; }       
    }


    class SummaryManage
    {
        //获取设备信息
        public static bool GetSummaryDevicInfos(ref JsonResult jr)
        {
            SqliteHelper objHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);
            string sql = "";
            // Users with a type below 2 get only devices whose Fadmin_id is their own id, newest
            // report first.
            if (UserManage.currUserInfo.usertype < 2)
            {
                //自己的设备
                sql = "select Fshop_code,Fentrance_name,SN,ir_batpercent,batpercent,Last_time,losefocus from registry    ";
                sql +=" where Fadmin_id=" + UserManage.currUserInfo.userid;
                sql+= " order by datetime(Last_time) desc ";
            }
            else
            {
                //别人的设备
                sql = "select Fmember_id,Fcreate_employee_Id,Fentrance_name, Fshop_code,Location,SN,ir_batpercent,batpercent,Last_time,losefocus from registry    left join t_members  "; 
                // Other users get devices owned by themselves or by a member they created. The
                // LEFT JOIN keeps the user's own devices even when the owner has no t_members row.
                sql +=" on t_members.Fmember_id = registry.Fadmin_id  where   (registry.Fadmin_id=t_members.Fmember_id or registry.Fadmin_id="+ UserManage.currUserInfo.userid 
                +") and (t_members.Fcreate_employee_Id=" + UserManage.currUserInfo.userid + " or registry.Fadmin_id=@uid)"; 
            }
            
            // @uid is bound for both branches but appears only in the second query.
            string errmsg = objHelper.ExecDataSet(sql, out DataSet objdataset, new System.Data.SQLite.SQLiteParameter("@uid", UserManage.currUserInfo.userid));
            if (errmsg != "")
            {
                jr.result = 305;
                jr.msg = errmsg;
                return false;
            }
            SummaryDevicInfoList infolist = new SummaryDevicInfoList();
            for (int i = 0; i < objdataset.Tables[0].Rows.Count; i++)
            {
                SummaryDevicInfo  info= new SummaryDevicInfo();
                info.num = 0;
                // ShopName is filled from the Fshop_code column.
                info.ShopName = DataCenter.DbConvertToString(objdataset.Tables[0].Rows[i]["Fshop_code"]);
                info.Entrance = DataCenter.DbConvertToString(objdataset.Tables[0].Rows[i]["Fentrance_name"]);
                info.SN = DataCenter.DbConvertToString(objdataset.Tables[0].Rows[i]["SN"]);
                info.BatPercent = DataCenter.DbConvertToInt(objdataset.Tables[0].Rows[i]["batpercent"]);
                info.Ir = DataCenter.DbConvertToInt(objdataset.Tables[0].Rows[i]["ir_batpercent"]);
                info.Focus = DataCenter.DbConvertToInt(objdataset.Tables[0].Rows[i]["losefocus"]);
                info.online = 0;
                DateTime lastday;
                string ltime = DataCenter.DbConvertToString(objdataset.Tables[0].Rows[i]["Last_time"]);
                if (!string.IsNullOrEmpty(ltime))
                {
                    if(DateTime.TryParse(ltime,out  lastday))
                    {
                        info.LastTime = ltime;
                        // Example: a last report at 10:00 checked at 11:30 is 90 minutes old and
                        // counts as online; at 12:30 it is 150 minutes old and does not. An
                        // unparseable Last_time leaves LastTime null and online 0.
                        if((DateTime.Now  - lastday).TotalMinutes < 120)
                        {
                            info.online= 1;
                        }
                    }
                }
                
                //add
                infolist.infolist.Add(info);
                
            }

            //return
            jr.data = infolist;
            jr.result = 0;
            jr.SetOKCode();
            return true;
        }

        //上面信息
        public static bool GetSummaryShopInfo(ref JsonResult jr)
        {
            SqliteHelper objHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);

            string sql = "";
            // The query is built in three nested levels. The first gives one row per shop and
            // device, the second adds today's visitor sums per device, and the third rolls these
            // up per shop.
            if (UserManage.currUserInfo.usertype < 2)
            {
                //自己的设备
                sql +=" select Fshop_id,t_shop.Fshop_code as shopcode,t_shop.Fshop_name as shopname,SN,registry.id as regid  from t_shop  left join registry ";
                // Devices are linked to shops through registry.ShopId.
                sql +=" on t_shop.Fshop_id=registry.ShopId";
                // Fadmin_id comes from the left-joined registry, so a shop with no registered
                // device has NULL here and is filtered out in this branch.
                sql+=" where Fadmin_id=" + UserManage.currUserInfo.userid;
                sql+=" group by Fshop_id,shopcode,shopname,regid  "; //得到注册信息

                // Sums each device's visitor rows, matched by serial number, into din and dout.
                sql="select regid,Fshop_id,shopcode,shopname,sum(Fin_data) as din,sum(Fout_data) as dout from ("+sql+") as T ";
                sql+=" left join (select * from t_visitors ";
                // date('now','localtime') compares against today's local date, so only today's
                // visitor rows are summed.
                sql+=" where date(Fdate)=date('now','localtime')";
                sql+=" ) as B";
                sql+=" on T.SN=B.Fdevice_sn";
                sql+=" group by Fshop_id,shopcode,shopname,regid ";//得到当天进出信息

                //统计
                sql="select  Fshop_id,shopcode,shopname,count(regid) as devcount ,sum(din) as din,sum(dout) as dout from ( "+sql+")";
                // count(regid) skips NULLs, so a shop with no device counts 0. Example: a shop
                // whose device A logged 5 and 3 in today and whose device B logged 4 gets devcount
                // 2 and din 12.
                sql+=" group by Fshop_id,shopcode,shopname ";
            }
            else
            {
                //别人的设备
                sql+= " select Fshop_id,t_shop.Fshop_code as shopcode,t_shop.Fshop_name as shopname  from t_shop left join t_members";
                sql+=" on t_shop.Fcreate_employee_Id=t_members.Fmember_id ";
                // Keeps shops created by a member whom this user created, or by the user when the
                // user has a t_members row.
                sql+=" where (t_members.Fcreate_employee_Id="+ UserManage.currUserInfo.userid +" or t_members.Fmember_id="+ UserManage.currUserInfo.userid +")"; 
                // Here registry is joined after the shop filter, so shops without devices stay in
                // the result with a device count of 0.
                sql="select  Fshop_id,A. shopcode,A. shopname ,SN,registry.id as regid from  ("+sql+") as A  left join registry";
                sql+=" on A.Fshop_id=registry.ShopId";
                sql+=" group by Fshop_id,shopcode,shopname,regid ";//得到注册信息   管理员 管理的范围
                
                sql="select regid,Fshop_id,shopcode,shopname, sum(Fin_data) as din,sum(Fout_data) as dout from ("+sql+") as T ";
                sql+=" left join (select * from t_visitors ";
                sql+=" where date(Fdate)=date('now','localtime')";
                sql+=" ) as B";
                sql+=" on T.SN=B.Fdevice_sn";
                sql+=" group by Fshop_id,shopcode,shopname,regid";//得到当天进出信息 

                //统计
                sql="select  Fshop_id,shopcode,shopname,count(regid) as devcount ,sum(din) as din,sum(dout) as dout from ( "+sql+")";
                sql+=" group by Fshop_id,shopcode,shopname ";
    
            }
            string errmsg = objHelper.ExecDataSet(sql, out DataSet objdataset);
            if (errmsg != "")
            {
                jr.result = 305;
                jr.msg = errmsg;
                return false;
            }
            SummaryShopInfoList infolist = new SummaryShopInfoList();
            for (int i = 0; i < objdataset.Tables[0].Rows.Count; i++)
            {
                SummaryShopInfo info = new SummaryShopInfo();
                info.num = 0;
                info.shop_name = DataCenter.DbConvertToString(objdataset.Tables[0].Rows[i]["shopname"]);
                // Column aliases from the outermost query: devcount, din and dout.
                info.shop_device_cnt = DataCenter.DbConvertToInt(objdataset.Tables[0].Rows[i]["devcount"]);           
                info.day_in = DataCenter.DbConvertToInt(objdataset.Tables[0].Rows[i]["din"]);
                info.day_out = DataCenter.DbConvertToInt(objdataset.Tables[0].Rows[i]["dout"]);

                //add
                infolist.infolist.Add(info);

            }

            //return
            jr.data = infolist;
            jr.result = 0;
            jr.SetOKCode();
            return true;
        }
    }
}
