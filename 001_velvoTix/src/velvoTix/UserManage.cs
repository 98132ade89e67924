using System;

namespace velvoTix
{
    // SKELETON: to be filled in (issue 4)
    public class UserInfo
    {
        public string userid { get; set; }
        public string username { get; set; }
        public string nLoginAccount { get; set; }
        public string nLoginPassword { get; set; }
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

    class UserManage : ManageBase
    {
        public static UserInfo currUserInfo;

        public static UserInfo Login(string account, string md5pwd) { throw new NotImplementedException(); }
        public static bool GetEmployeeList(ref JsonResult jr) { throw new NotImplementedException(); }
        public static bool GetUserList(string keyword, string currpage, string pagesize, ref JsonResult jr) { throw new NotImplementedException(); }
        public static bool AddUser(string name, string pwd, string role, ref JsonResult jr) { throw new NotImplementedException(); }
        public static bool EditUserType(string userid, string usertype, ref JsonResult jr) { throw new NotImplementedException(); }
        public static bool EditUserPwd(string userid, string userpwd, ref JsonResult jr) { throw new NotImplementedException(); }
        public static bool DelUser(string userid, ref JsonResult jr) { throw new NotImplementedException(); }
        public static bool GetCurrUser(ref JsonResult jr) { throw new NotImplementedException(); }
    }
}
