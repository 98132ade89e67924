/*
 * Manages shop records in the t_shop SQLite table and reports each outcome through a JsonResult
 * passed by reference. Adding or editing first rejects a shop code that another row already uses.
 * Listing filters by the current user's type and an optional keyword, loads every matching row,
 * and then pages in memory. If the requested page is empty, it steps back until it reaches a page
 * that has rows. Fetching a single shop reuses the same paging loop with a page size of 1. Each
 * method opens its own SqliteHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SQLite;


namespace velvoTix
{

    public class ShopList
    {
        public List<ShopInfo> infolist = new List<ShopInfo>();
    }

    /// <summary>
    /// Transfer object for one shop. num is the row's 1-based position in the query result, and
    /// StartTime and EndTime are formatted as HH:mm.
    /// </summary>
    public class ShopInfo
    {
        public int num { get; set; }
        public int ID { get; set; }
        public string nShopCode { get; set; }
        public string nShopName { get; set; }
        public string nShopAddress { get; set; }
        public string nShopAdmin { get; set; }
        public string nShopPhone { get; set; }

        public string StartTime { get; set; }
        public string EndTime { get; set; }

        public string create_employee { get; set; }
        public string create_time { get; set; }
        
    }

    //店铺管理
    class ShopManage : ManageBase
    {
        /// <summary>
        /// Page size used when the caller's value is missing, non-numeric or zero.
        /// </summary>
        private static int defaultPageSize = 10;

        /// <summary>
        /// Returns the DDL for t_shop. An empty name defaults to t_shop, and IF NOT EXISTS lets
        /// this run against an existing database.
        /// </summary>
        protected override string GetCreateTableString(string tablename)
        {
            if (tablename == "")
            {
                //默认参数
                tablename = " t_shop";
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("CREATE TABLE  IF NOT EXISTS " + tablename + "  ");
            sb.Append(" (`Fshop_code` varchar(256)  ");
            sb.Append("  NOT NULL ");
            sb.Append("  ,`Fshop_name` varchar(512) ");
            sb.Append("  NOT NULL ");
            sb.Append("  ,`Fshop_admin_Id` INTEGER  ");
            sb.Append("  NULL ");
            sb.Append("  ,`Fshop_admin` varchar(64) ");
            sb.Append("  NOT NULL ");
            sb.Append("  ,`Fshop_address` varchar(1024) ");
            sb.Append("  NOT NULL ");
            sb.Append("  ,`Fshop_phone` varchar(32) ");
            sb.Append("  NOT NULL ");
            sb.Append("  ,`Fgroup` INTEGER ");
            sb.Append("  NULL ");
            sb.Append("  ,`Fcreate_employee_Id` INTEGER ");
            sb.Append("  NULL ");
            sb.Append("  ,`Fcreate_employee` varchar(128) ");
            sb.Append("  NOT NULL ");
            sb.Append("  ,`Fstart_time` varchar(32) ");
            sb.Append("  NOT NULL ");
            sb.Append("  ,`Fend_time` varchar(32) ");
            sb.Append("  NOT NULL ");
            sb.Append("  ,`Flounge_status` INTEGER ");
            sb.Append("  NOT NULL ");
            sb.Append("  ,`Fcreate_time` varchar(32) ");
            sb.Append("  NOT NULL ");
            sb.Append("  ,`Fdata_version` INTEGER ");
            sb.Append("  NULL ");
            // Fshop_id is generated by SQLite; the id values that EditShop, DelShop and
            // GetShopInfo take refer to this column.
            sb.Append("  ,`Fshop_id` INTEGER  ");
            sb.Append("  PRIMARY KEY  AUTOINCREMENT ");
            sb.Append("  ) ");

            return sb.ToString();
        }

        //转义 sql 字符串中的单引号
        private static string SqlText(string value)
        {
            // Doubles single quotes for use inside quoted SQL literals; null becomes an empty
            // string.
            return value == null ? "" : value.Replace("'", "''");
        }


        //添加店铺
        public static bool AddShop(ShopInfo info, ref JsonResult jr)
        {
            //判断 用户名是否存在
            SqliteHelper objHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);
            string strSql = "";
            string tmpsql = "select * from t_shop ";
            tmpsql = tmpsql + " where Fshop_code='" + SqlText(info.nShopCode) + "'";
            // Any existing row with the same Fshop_code rejects the add with result 2003 before
            // anything is inserted.
            if (objHelper.CheckFiedld(tmpsql))
            {
                jr.result = 2003;
                jr.msg = "用户ID已经存在 不能重复！";
                return false;
            }
            //添加记录
            int id = 0;
            strSql = "insert into t_shop ";
            strSql += "( Fshop_code,Fshop_name,Fshop_admin,Fshop_address,Fshop_phone,Fcreate_employee,Fcreate_time,Flounge_status,Fstart_time,Fend_time,Fcreate_employee_Id)";
            strSql += " values (";            
            // Argument 0 (id) is passed to Format, but the pattern starts at {1}, so it never
            // appears in the SQL. New shops get fixed hours of 00:00:00 to 23:59:59 and status 0,
            // and are stamped with the current user's account and id. Fcreate_time uses yyyy-MM-dd
            // HH:mm:ss, which datetime() can parse when the list is sorted.
            strSql += string.Format(" '{1}','{2}','{3}','{4}','{5}','{6}','{7}',0,'00:00:00','23:59:59',{8}",
                id, SqlText(info.nShopCode), SqlText(info.nShopName), SqlText(info.nShopAdmin), SqlText(info.nShopAddress), SqlText(info.nShopPhone), UserManage.currUserInfo.nLoginAccount, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),UserManage.currUserInfo.userid);
            strSql += ")";
            // A non-empty message means the insert failed; it is returned to the caller with
            // result 2004.
            string errmsg = objHelper.ExecuteSql(strSql); //插入成功返回""
            if (!string.IsNullOrEmpty(errmsg))
            {
                jr.result = 2004;
                jr.msg = errmsg;
                return false;
            }

            jr.result = 0;
            jr.code = "R_OK";
            return true;
        }

        //修改店铺信息
        public static bool EditShop(string shopid, ShopInfo info, ref JsonResult jr)
        {

            SqliteHelper objHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);
            string strSql = "";
 
            string tmpsql = "select * from t_shop ";
            tmpsql = tmpsql + " where Fshop_code='" + SqlText(info.nShopCode) + "'";
            // Excludes the shop being edited, so saving a shop with its own unchanged code passes
            // the duplicate check.
            tmpsql = tmpsql + " and Fshop_id!='" + SqlText(shopid) + "'";
            if (objHelper.CheckFiedld(tmpsql))
            {
                jr.result = 2003;
                jr.msg = "用户ID已经存在 不能重复！";
                return false;
            }
            // Only code, name, admin, address and phone change; hours, status and creator fields
            // keep their stored values.
            strSql = "update   t_shop set Fshop_code='{0}',Fshop_name='{1}',Fshop_admin='{2}',Fshop_address='{3}',Fshop_phone='{4}' where Fshop_id='"+SqlText(shopid)+"'";
            // shopid is joined into the pattern before string.Format runs, so any brace in it is
            // parsed as part of the format pattern.
            strSql = string.Format(strSql,SqlText(info.nShopCode), SqlText(info.nShopName), SqlText(info.nShopAdmin), SqlText(info.nShopAddress), SqlText(info.nShopPhone));

            string errmsg = objHelper.ExecuteSql(strSql); //更新成功返回""
            if (!string.IsNullOrEmpty(errmsg))
            {
                jr.result = 2004;
                jr.msg = errmsg;
                return false;
            }

            jr.result = 0;
            jr.code = "R_OK";
            return true;
        }

        //删除店铺信息
        public static bool DelShop(string shopid, ref JsonResult jr)
        {
            SqliteHelper objHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);
            string strSql = "delete  from t_shop  ";
            // Deletes by the generated Fshop_id; an SQL error is reported with result 9011.
            strSql = strSql +"where Fshop_id='" + SqlText(shopid) + "'";
            string errmsg = objHelper.ExecuteSql(strSql); //更新成功返回""
            if (!string.IsNullOrEmpty(errmsg))
            {
                jr.result = 9011;
                jr.msg = errmsg;
                return false;
            }
            jr.result = 0;
            jr.SetOKCode();
            jr.msg = "";

            return true;
        }


        //获取店铺列表 店铺列表
        public static bool GetShopList(string keyword, string currpage, string pagesize, ref JsonResult jr)
        {
            SqliteHelper objHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);

            int currentpage = 0;
            // A non-numeric or zero page becomes page 1.
            int.TryParse(currpage, out currentpage);
            if (currentpage == 0)
            {
                currentpage = 1;
            }

            int pagesizeint = 0;
            int.TryParse(pagesize, out pagesizeint);
            // A non-numeric or zero page size becomes defaultPageSize (10).
            if (pagesizeint == 0)
            {
                pagesizeint = defaultPageSize;
            }


            string strSql = "";
            strSql = "select   * from t_shop ";

            // Users whose type is below 2 see only the shops they created; other users see all
            // shops.
            if (UserManage.currUserInfo.usertype < 2)
            {
                //不是admin
                strSql = strSql + "where Fcreate_employee_Id=" + UserManage.currUserInfo.userid;
            }
            else
            {
                // "1=1" gives the optional keyword clause a WHERE it can always append "and" to.
                strSql += "where 1=1 ";
            }
            // The keyword matches as a substring of the code, name, address or phone, wrapped in
            // parentheses so the OR terms stay inside the user filter.
            if (!string.IsNullOrEmpty(keyword))
            {
                strSql += " and (";
                strSql = strSql + " Fshop_code like '%" + SqlText(keyword) + "%' ";
                strSql = strSql + " or Fshop_name like '%" + SqlText(keyword) + "%' ";
                strSql = strSql + "or Fshop_address like '%" + SqlText(keyword) + "%' ";
                strSql = strSql + "or Fshop_phone like '%" + SqlText(keyword) + "%' ";
                strSql += ") ";

            }


            // Newest first; datetime() makes the sort compare the text timestamps as dates.
            strSql += " order by  datetime(Fcreate_time) desc ";

            DataSet objdataset;
            string errmsg = objHelper.ExecDataSet(strSql, out objdataset);
            if (!string.IsNullOrEmpty(errmsg))
            {
                jr.result = 9011;
                jr.msg = errmsg;
                return false;
            }

            ShopList strlist = new ShopList();
            //分页

            int recordcount = 0;
            int rtncount = 0;
            // Each pass numbers all rows from 1 and keeps those in the current page. When a pass
            // keeps nothing, the page is lowered by one and the scan repeats until a page has rows
            // or the page drops below 1.
            while (true)
            {
                recordcount = 0;
                for (int i = 0; i < objdataset.Tables[0].Rows.Count; i++)
                {
                    recordcount++; //每次
                    // Page p of size s keeps rows (p-1)*s+1 through p*s. For 23 rows and s=10,
                    // page 3 keeps rows 21 to 23. Page 5 keeps nothing, so the loop retries pages
                    // 4 and then 3.
                    if (recordcount >= (currentpage - 1) * pagesizeint + 1
                        && recordcount <= currentpage * pagesizeint)
                    {
                        ShopInfo info = new ShopInfo();
                        info.num = recordcount;

                        info.ID = DataCenter.DbConvertToInt(objdataset.Tables[0].Rows[i]["Fshop_id"]);
                        info.nShopCode = DataCenter.DbConvertToString(objdataset.Tables[0].Rows[i]["Fshop_code"]);
                        info.nShopName = DataCenter.DbConvertToString(objdataset.Tables[0].Rows[i]["Fshop_name"]);

                        info.nShopAdmin = DataCenter.DbConvertToString(objdataset.Tables[0].Rows[i]["Fshop_admin"]);
                        info.nShopAddress = DataCenter.DbConvertToString(objdataset.Tables[0].Rows[i]["Fshop_address"]);
                        info.nShopPhone = DataCenter.DbConvertToString(objdataset.Tables[0].Rows[i]["Fshop_phone"]);

                        info.StartTime = DataCenter.DbConvertToDateTime(objdataset.Tables[0].Rows[i]["Fstart_time"]).ToString("HH:mm");
                        info.EndTime = DataCenter.DbConvertToDateTime(objdataset.Tables[0].Rows[i]["Fend_time"]).ToString("HH:mm");
                        info.create_employee = DataCenter.DbConvertToString(objdataset.Tables[0].Rows[i]["Fcreate_employee"]);
                        info.create_time = DataCenter.DbConvertToString(objdataset.Tables[0].Rows[i]["Fcreate_time"]);


                        strlist.infolist.Add(info);
                        rtncount++;
                    }
                    //end for
                }
                //判断是否处理过数据 did it ,exit
                if (rtncount != 0)
                {
                    // Stops at the first page that produced rows; rtncount is never reset, so it
                    // only counts rows kept.
                    break;
                }
                //is first page, exit

                currentpage = currentpage - 1;
                // With no rows at all, the page falls to 0 and the loop ends with an empty list.
                if (currentpage < 1)
                {
                    break;
                }

            }//end while

            //总共页数
            int totalpagenum = recordcount / pagesizeint;
            // recordcount ends as the total row count, so this is a ceiling division: 23 rows with
            // size 10 gives 2 full pages plus 1, which is 3.
            if (recordcount % pagesizeint != 0)
            {
                totalpagenum++;
            }

            // Reports the page actually returned, which can be lower than the one requested, or 0
            // when nothing matched.
            jr.currpage = currentpage;
            jr.totalpage = totalpagenum;
            jr.result = 0;
            jr.code = "R_OK";
            jr.data = strlist;

            return true;
        }
  
        //获取 店铺信息
        public static bool GetShopInfo(string shopid, ref JsonResult jr)
        {
            SqliteHelper objHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);

            // Page 1 with size 1 makes the shared paging loop keep only the first matching row.
            int currentpage = 1;
            int pagesizeint = 1;

            string strSql = "";
            strSql = "select   * from t_shop ";
            // Fshop_id is the primary key, so at most one row matches. The shop is returned as a
            // ShopList with zero or one entries.
            strSql=strSql+ " where Fshop_id='"+ SqlText(shopid) + "'";
  
                DataSet objdataset;
                string errmsg = objHelper.ExecDataSet(strSql, out objdataset);
                

                if (!string.IsNullOrEmpty(errmsg))
                {
                    jr.result = 9011;
                    jr.msg = errmsg;
                    return false;
                }
                ShopList strlist = new ShopList();
                //分页

                int recordcount = 0;
                int rtncount = 0;
                while (true)
                {
                    recordcount = 0;
                    for (int i = 0; i < objdataset.Tables[0].Rows.Count; i++)
                    {
                        recordcount++; //每次
                        if (recordcount >= (currentpage - 1) * pagesizeint + 1
                            && recordcount <= currentpage * pagesizeint)
                        {
                            ShopInfo info = new ShopInfo();
                            info.num = recordcount;

                            info.ID = DataCenter.DbConvertToInt(objdataset.Tables[0].Rows[i]["Fshop_id"]);
                            info.nShopCode = DataCenter.DbConvertToString(objdataset.Tables[0].Rows[i]["Fshop_code"]);
                            info.nShopName = DataCenter.DbConvertToString(objdataset.Tables[0].Rows[i]["Fshop_name"]);

                            info.nShopAdmin = DataCenter.DbConvertToString(objdataset.Tables[0].Rows[i]["Fshop_admin"]);
                            info.nShopAddress = DataCenter.DbConvertToString(objdataset.Tables[0].Rows[i]["Fshop_address"]);
                            info.nShopPhone = DataCenter.DbConvertToString(objdataset.Tables[0].Rows[i]["Fshop_phone"]);

                            info.StartTime = DataCenter.DbConvertToDateTime(objdataset.Tables[0].Rows[i]["Fstart_time"]).ToString("HH:mm");
                            info.EndTime = DataCenter.DbConvertToDateTime(objdataset.Tables[0].Rows[i]["Fend_time"]).ToString("HH:mm");
                            info.create_employee = DataCenter.DbConvertToString(objdataset.Tables[0].Rows[i]["Fcreate_employee"]);
                            info.create_time = DataCenter.DbConvertToString(objdataset.Tables[0].Rows[i]["Fcreate_time"]);


                            strlist.infolist.Add(info);
                            rtncount++;
                        }
                        //end for
                    }
                    //判断是否处理过数据 did it ,exit
                    if (rtncount != 0)
                    {
                        break;
                    }
                    //is first page, exit

                    currentpage = currentpage - 1;
                    if (currentpage < 1)
                    {
                        break;
                    }

                }//end while

                //总共页数
                int totalpagenum = recordcount / pagesizeint;
                if (recordcount % pagesizeint != 0)
                {
                    totalpagenum++;
                }
                // When no shop matches, currpage ends at 0 and totalpage at 0.
                jr.currpage = currentpage;
                jr.totalpage = totalpagenum;



            jr.result = 0;
            jr.code = "R_OK";
            jr.data = strlist;

            return true;
        }

    }
}
