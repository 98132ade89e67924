/*
 * Manages the t_members accounts. It creates the table and a default super administrator, checks
 * logins against stored MD5 hashes, issues an encrypted token, and lists, adds, edits and deletes
 * users. The static currUserInfo, which DevicesManage also reads, must hold the logged-in user
 * before the listing, adding and current-user methods run. Those methods scope their queries and
 * stamp the creator from it. Results and errors go back through the caller's JsonResult.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Data.SQLite;

namespace velvoTix
{
    public class UserInfo
    {
        /// <summary>
        /// Fmember_id is read as text and is bound as a string wherever it is used as a parameter.
        /// </summary>
        public string userid { get; set; }
        public string username { get; set; }
        public string nLoginAccount { get; set; }
        public string nLoginPassword { get; set; }
        /// <summary>
        /// Queries here and in DevicesManage treat a value of 2 as seeing every row and anything
        /// lower as a restricted view.
        /// </summary>
        public int usertype { get; set; }
        public string token { get; set; }
        public string tokenDateTime { get; set; }
    }

    public class UserAddInfo
    {
        public string admin_name { get; set; }
        public string admin_pwd { get; set; }
        public string admin_role { get; set; }
    }

    public class UserList
    {
        public List<UserInfo> infolist = new List<UserInfo>();
    }

    //用户管理
    class UserManage : ManageBase
    {
        /// <summary>
        /// A single static value shared by every request in the process. It is assigned outside
        /// these methods, and the user it holds decides what the queries here and in DevicesManage
        /// return.
        /// </summary>
        public static UserInfo currUserInfo;

        protected override string GetCreateTableString(string tablename)
        {
            if (tablename == "")
            {
                //默认参数
                tablename = " t_members";
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append("CREATE TABLE  IF NOT EXISTS " + tablename + "  ");
            sb.Append(" (`Fmember_id` INTEGER  PRIMARY KEY  AUTOINCREMENT ");
            sb.Append("  ,`Fcreate_employee_Id` INTEGER  NULL "); // 创建人 id
            sb.Append("  ,`Flogin_account` varchar(64)  NOT NULL "); // 登录帐号
            sb.Append("  ,`Flogin_pwd` varchar(64)  NOT NULL "); // MD5 密码
            sb.Append("  ,`Fmember_name` varchar(128)  NOT NULL ");
            sb.Append("  ,`Fmember_type` INTEGER  NOT NULL "); // 0 用户 1 管理员 2 超级管理员
            sb.Append("  ,`Fcreate_time` varchar(32)  NOT NULL ");
            sb.Append("  ) ");
            return sb.ToString();
        }

        //没有超级管理员时建立默认 admin，创建人为自己
        public override string CreateDefaultData()
        {
            SqliteHelper objHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);
            // The insert runs only when CheckFiedld finds no type 2 row, so the default account is
            // not added again once a super administrator exists.
            if (objHelper.CheckFiedld("select * from t_members where Fmember_type=2"))
            {
                return "";
            }
            string strSql = "insert into t_members (Flogin_account,Flogin_pwd,Fmember_name,Fmember_type,Fcreate_time)";
            strSql += " values ('admin',@pwd,'admin',2,@time);";
            // Both statements go in one ExecuteSql call. last_insert_rowid() selects the row just
            // inserted and sets its creator to its own id; for example, Fmember_id 1 gets
            // Fcreate_employee_Id 1, so QueryUsers' creator filter matches it.
            strSql += " update t_members set Fcreate_employee_Id=Fmember_id where Fmember_id=last_insert_rowid()";
            return objHelper.ExecuteSql(strSql,
                new SQLiteParameter("@pwd", DataCenter.GetMD5_32("123456")),
                new SQLiteParameter("@time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
        }

        /// <summary>
        /// Copies only the id, name, account and type; the password hash and token stay empty
        /// unless the caller fills them.
        /// </summary>
        private static UserInfo ReadUser(DataRow row)
        {
            UserInfo info = new UserInfo();
            info.userid = DataCenter.DbConvertToString(row["Fmember_id"]);
            info.username = DataCenter.DbConvertToString(row["Fmember_name"]);
            info.nLoginAccount = DataCenter.DbConvertToString(row["Flogin_account"]);
            info.usertype = DataCenter.DbConvertToInt(row["Fmember_type"]);
            return info;
        }

        //登录，成功返回用户（带 token），失败返回 null
        public static UserInfo Login(string account, string md5pwd)
        {
            SqliteHelper objHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);
            DataSet objdataset;
            // The password is compared exactly as given, so callers pass the MD5 hash, not the
            // plain text. A null account or hash becomes an empty string, and the first matching
            // row is used.
            string errmsg = objHelper.ExecDataSet("select * from t_members where Flogin_account=@account and Flogin_pwd=@pwd", out objdataset,
                new SQLiteParameter("@account", account ?? ""), new SQLiteParameter("@pwd", md5pwd ?? ""));
            if (!string.IsNullOrEmpty(errmsg) || objdataset.Tables[0].Rows.Count == 0)
            {
                return null;
            }
            UserInfo user = ReadUser(objdataset.Tables[0].Rows[0]);
            user.nLoginPassword = DataCenter.DbConvertToString(objdataset.Tables[0].Rows[0]["Flogin_pwd"]);
            user.tokenDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // The token encrypts the JSON of this user as it stands at this point: the stored hash
            // and issue time are included, and the token itself is still null.
            user.token = DataCenter.Encrypt(Newtonsoft.Json.JsonConvert.SerializeObject(user), "TOKEN_SECRET");
            return user;
        }

        //查询用户，usertype < 2 只看自己和自己创建的
        private static bool QueryUsers(string keyword, out DataSet objdataset, ref JsonResult jr)
        {
            SqliteHelper objHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);
            string strSql = "select * from t_members where 1=1 ";
            // User types below 2 see themselves and the accounts they created; type 2 sees all.
            // The newest accounts come first.
            if (currUserInfo.usertype < 2)
            {
                strSql += " and (Fmember_id=@me or Fcreate_employee_Id=@me) ";
            }
            if (!string.IsNullOrEmpty(keyword))
            {
                strSql += " and (Flogin_account like @kw or Fmember_name like @kw) ";
            }
            strSql += " order by Fmember_id desc ";

            string errmsg = objHelper.ExecDataSet(strSql, out objdataset,
                new SQLiteParameter("@me", currUserInfo.userid), new SQLiteParameter("@kw", "%" + keyword + "%"));
            if (!string.IsNullOrEmpty(errmsg))
            {
                jr.result = 9011;
                jr.msg = errmsg;
                return false;
            }
            return true;
        }

        //员工列表（不分页）
        public static bool GetEmployeeList(ref JsonResult jr)
        {
            DataSet objdataset;
            // An empty keyword adds no filter, and the rows are not paged.
            if (!QueryUsers("", out objdataset, ref jr))
            {
                return false;
            }
            return SetUserList(objdataset.Tables[0].Rows.Cast<DataRow>(), ref jr);
        }

        //用户列表 分页
        public static bool GetUserList(string keyword, string currpage, string pagesize, ref JsonResult jr)
        {
            DataSet objdataset;
            if (!QueryUsers(keyword, out objdataset, ref jr))
            {
                return false;
            }
            return SetUserList(GetPageRows(objdataset.Tables[0], currpage, pagesize, ref jr), ref jr);
        }

        private static bool SetUserList(IEnumerable<DataRow> rows, ref JsonResult jr)
        {
            UserList strlist = new UserList();
            foreach (DataRow row in rows)
            {
                strlist.infolist.Add(ReadUser(row));
            }
            jr.result = 0;
            jr.code = "R_OK";
            jr.data = strlist;
            return true;
        }

        //添加用户
        public static bool AddUser(string name, string pwd, string role, ref JsonResult jr)
        {
            SqliteHelper objHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);
            // If the login account already exists, the insert is stopped with 2003.
            if (objHelper.CheckFiedld("select * from t_members where Flogin_account=@account", new SQLiteParameter("@account", name ?? "")))
            {
                jr.result = 2003;
                jr.msg = "用户已经存在 不能重复！";
                return false;
            }
            string strSql = "insert into t_members (Fcreate_employee_Id,Flogin_account,Flogin_pwd,Fmember_name,Fmember_type,Fcreate_time)";
            // The account name is stored both as the login and as the member name, and the current
            // user becomes the creator.
            strSql += " values (@creator,@account,@pwd,@account,@type,@time)";
            string errmsg = objHelper.ExecuteSql(strSql,
                new SQLiteParameter("@creator", currUserInfo.userid),
                new SQLiteParameter("@account", name ?? ""),
                new SQLiteParameter("@pwd", DataCenter.GetMD5_32(pwd)),
                new SQLiteParameter("@type", DataCenter.DbConvertToInt(role)),
                new SQLiteParameter("@time", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
            return SetExecResult(errmsg, 2004, ref jr);
        }

        //修改用户类型
        public static bool EditUserType(string userid, string usertype, ref JsonResult jr)
        {
            SqliteHelper objHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);
            string errmsg = objHelper.ExecuteSql("update t_members set Fmember_type=@type where Fmember_id=@id",
                new SQLiteParameter("@type", DataCenter.DbConvertToInt(usertype)), new SQLiteParameter("@id", userid));
            return SetExecResult(errmsg, 2004, ref jr);
        }

        //修改用户密码（明文，存 MD5）
        public static bool EditUserPwd(string userid, string userpwd, ref JsonResult jr)
        {
            SqliteHelper objHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);
            string errmsg = objHelper.ExecuteSql("update t_members set Flogin_pwd=@pwd where Fmember_id=@id",
                new SQLiteParameter("@pwd", DataCenter.GetMD5_32(userpwd)), new SQLiteParameter("@id", userid));
            return SetExecResult(errmsg, 2004, ref jr);
        }

        //删除用户
        public static bool DelUser(string userid, ref JsonResult jr)
        {
            SqliteHelper objHelper = new SqliteHelper(Config.AppConfig.DatabaseFile, false);
            // Only the member row is deleted; accounts whose Fcreate_employee_Id points at it keep
            // that value.
            string errmsg = objHelper.ExecuteSql("delete from t_members where Fmember_id=@id", new SQLiteParameter("@id", userid));
            return SetExecResult(errmsg, 9011, ref jr);
        }

        //当前登录用户（不含密码和 token）
        public static bool GetCurrUser(ref JsonResult jr)
        {
            // A fresh object is filled with four fields, so the password hash and token on
            // currUserInfo are not returned.
            UserInfo info = new UserInfo();
            info.userid = currUserInfo.userid;
            info.username = currUserInfo.username;
            info.nLoginAccount = currUserInfo.nLoginAccount;
            info.usertype = currUserInfo.usertype;
            jr.result = 0;
            jr.code = "R_OK";
            jr.data = info;
            return true;
        }
    }
}
