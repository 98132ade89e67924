/*
 * Dispatches the web interface's AJAX calls on their "cmd" parameter and returns serialized JSON.
 * ReqHandler serves getbigscreen, getVisitorsinfo, login and logout without a session. Any other
 * cmd first has its token decrypted, aged and re-checked through UserManage.Login; the token comes
 * from the query, or else from the "token" cookie. The request then reaches an admin-only switch
 * (user type above zero) and a switch open to any logged-in user. A passed check stores the user
 * in UserManage.currUserInfo, which setnewpwd reads. The upload handlers reuse ReqHandler with
 * cmd=getcurruser as a login gate, and VisitorsHandler serves device commands with no login check.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using velvoTix;

namespace System.Net
{
    /// <summary>
    /// All members are static and the class keeps no fields. Per-request session state goes into
    /// the static UserManage.currUserInfo and into the cookies written back as a Set-Cookie header.
    /// </summary>
    class AjaxProcess
    {
        /// <summary>
        /// 上传声音
        /// </summary>
        public static string UploadsoundHandler(string url, string body, string querystring, string cookie)
        {
            velvoTix.JsonResult jsonResult = new velvoTix.JsonResult();

            string filename = global::System.IO.Path.GetFileName(body);

            //须已登录，同 savebigscreen
            velvoTix.JsonResult login = JsonConvert.DeserializeObject<velvoTix.JsonResult>(ReqHandler(url, "", "cmd=getcurruser&" + querystring, cookie));
            // The login gate runs ReqHandler with cmd=getcurruser prepended to the query. A
            // missing, bad or expired token therefore comes back as that call's 4004 or 4005
            // result, and the whole result, message included, is returned unchanged.
            if (login.result != 0)
            {
                jsonResult = login;
            }
            else if (!string.IsNullOrEmpty(filename))
            {
                // Only the file name is recorded as the sound setting; this method writes no file
                // data.
                velvoTix.SettingBigScreen.SetSoundFile(filename);
                jsonResult.result = 0;
            }
            else
            {
                // -1 marks a logged-in request whose body gave no usable file name.
                jsonResult.result = -1;
            }

            return JsonConvert.SerializeObject(jsonResult);
        }

        /// <summary>
        /// 上传图片
        /// </summary>
        public static string UploadHandler(string url, string body, string querystring, string cookie)
        {
            velvoTix.JsonResult jsonResult = new velvoTix.JsonResult();

            string filename = global::System.IO.Path.GetFileName(body);

            //须已登录，同 savebigscreen
            velvoTix.JsonResult login = JsonConvert.DeserializeObject<velvoTix.JsonResult>(ReqHandler(url, "", "cmd=getcurruser&" + querystring, cookie));
            if (login.result != 0)
            {
                jsonResult = login;
            }
            else if (!string.IsNullOrEmpty(filename))
            {
                // Same login gate and path handling as UploadsoundHandler; only the setting
                // written differs, the logo file instead of the sound file.
                velvoTix.SettingBigScreen.SetLogoFile(filename);
                jsonResult.result = 0;
            }
            else
            {
                jsonResult.result = -1;
            }

            return JsonConvert.SerializeObject(jsonResult);
        }

        /// <summary>
        /// Builds one JsonResult through three switches in order. The first switch handles the
        /// session-free commands, and its default branch authenticates the token and sets logined
        /// and isAdmin; only after that can the admin switch and the logged-in switch run. A
        /// session-free cmd never reaches the default branch, so both flags stay false and the
        /// later switches are skipped for it. A cmd named in neither later switch, or an admin cmd
        /// from a non-admin, returns whatever the token check left in jsonResult.
        /// </summary>
        public static string ReqHandler(string url, string body, string querystring, string cookie)
        {
            velvoTix.JsonResult jsonResult = new velvoTix.JsonResult();

            velvoTix.MyHttpRequest req = new velvoTix.MyHttpRequest(querystring, body, cookie);

            // Both flags are set only in the default branch, after a token passes every check, and
            // they gate the two later switches.
            bool logined = false;

            bool isAdmin = false;


            string cmd = req["cmd"];

            switch (cmd)
            {
                case "getbigscreen":
                    {
                        velvoTix.SettingBigScreen.GetSettingInfo(ref jsonResult);
                    }
                    break;
                case "getVisitorsinfo":
                    {
                        velvoTix.VisitorsManage.GetVisitorsinfo(ref jsonResult);
                    }
                    break;
                // Blanks the token and username cookies and removes userid, then sends the cookies
                // back as Set-Cookie. No token is read or checked for this command.
                case "logout":
                    {
                        //清空cookie，返回
                        req.Cookies.Remove("token");
                        // Removing each name before Add means Add never meets an entry of that
                        // name already in the collection.
                        req.Cookies.Add("token", "");
                        req.Cookies.Remove("username");
                        req.Cookies.Add("username", "");
                        req.Cookies.Remove("userid");

                        //将cookie设置到header
                        wServerAPI.ServerClearHeader();
                        wServerAPI.ServerAddHeader("Set-Cookie", req.Cookies.GetCookiesString());

                        jsonResult.result = 0;
                        jsonResult.msg = "";
                    }
                    break;
                case "login":
                    {
                        try
                        {
                            velvoTix.UserInfo user = null;

                            // An empty body answers 1 with a data-error message. A body whose JSON
                            // yields null, or whose credentials Login rejects, answers 1 with a
                            // wrong-account-or-password message. Any exception, such as malformed
                            // JSON, answers 2 with the exception text.
                            if (!string.IsNullOrEmpty(body))
                            {
                               user = Newtonsoft.Json.JsonConvert.DeserializeObject<UserInfo>(body);
                                if (user != null)
                                {
                                    // Login receives the MD5 hex of the posted password from
                                    // GetMD5_32, not the plaintext.
                                    user = UserManage.Login(user.nLoginAccount, DataCenter.GetMD5_32(user.nLoginPassword));
                                }

                                if (user != null)
                                {
                                    //设置cookie，返回
                                    req.Cookies.Remove("token");
                                    // The cookie values come from the user object Login returned,
                                    // not from the posted body.
                                    req.Cookies.Add("token", user.token);
                                    req.Cookies.Remove("username");
                                    req.Cookies.Add("username", user.username);
                                    req.Cookies.Remove("userid");
                                    req.Cookies.Add("userid", user.userid);


                                    //将cookie设置到header
                                    wServerAPI.ServerClearHeader();
                                    wServerAPI.ServerAddHeader("Set-Cookie", req.Cookies.GetCookiesString());

                                    jsonResult.result = 0;
                                    jsonResult.msg = "";
                                }
                                else
                                {
                                    jsonResult.result = 1;
                                    jsonResult.msg = "帐号或密码错误";
                                }
                            }
                            else
                            {
                                jsonResult.result = 1;
                                jsonResult.msg = "数据异常";
                            }
                        }
                        catch (Exception ex)
                        {
                            jsonResult.result = 2;
                            jsonResult.msg = ex.Message;
                        }
                    }
                    break;

               // The query-string token takes precedence, and the "token" cookie is read only when
               // it is empty. fromcookie is set even when no cookie supplies a token, and it
               // decides which lifetime rule applies below.
               default:
                    {
                        //检查用户登录信息
                        string token = req["token"];
                        bool fromcookie = false;
                        if (string.IsNullOrEmpty(token))
                        {
                            fromcookie = true;
                            // Checking Count and null first means an absent cookie assigns
                            // nothing; the token then stays empty and the answer is 4004.
                            if (req.Cookies.Count > 0)
                            {
                                if (req.Cookies["token"] != null)
                                {
                                    token = req.Cookies["token"];
                                }
                            }
                        }

                        if (string.IsNullOrEmpty(token))
                        {
                            jsonResult.result = 4004;
                            jsonResult.msg = "没有登录,请先登录";
                        }
                        else
                        { 
                            try
                            {
                                // Errors raised while decoding, decrypting or reading the token
                                // land in the catch below, giving 4004 with the exception message
                                // appended. A decrypted JSON "null", for instance, gives a null
                                // user, and reading its tokenDateTime throws.
                                velvoTix.UserInfo user = Newtonsoft.Json.JsonConvert.DeserializeObject<UserInfo>(velvoTix.DataCenter.Decrypt(token, "TOKEN_SECRET"));


                                DateTime dt;
                                // An unparsable tokenDateTime is treated as not logged in (4004),
                                // not as expired (4005).
                                if (!DateTime.TryParse(user.tokenDateTime, out dt))
                                {
                                    jsonResult.result = 4004;
                                    jsonResult.msg = "没有登录,请先登录";
                                }
                                else
                                {
                                    // Despite its name, minutes holds the whole TimeSpan, and the
                                    // two checks below read different units of it.
                                    var minutes = (DateTime.Now - dt);

                                    // A query token expires on TotalMinutes, so 60.5 minutes is
                                    // already 4005. A cookie token uses whole Days, so 30 days 23
                                    // hours still passes while 31 days fails.
                                    if (!fromcookie && minutes.TotalMinutes > 60)
                                    {
                                        //60分钟
                                        jsonResult.result = 4005;
                                        jsonResult.msg = "登录超时";
                                    }
                                    else if (fromcookie && minutes.Days > 30)
                                    {
                                        jsonResult.result = 4005;
                                        jsonResult.msg = "登录超时";
                                    }
                                    else
                                    {
                                        //检查登录账号是否还有效,如果有返回用户信息
                                        user = velvoTix.UserManage.Login(user.nLoginAccount, user.nLoginPassword);

                                        if (user == null)
                                        {
                                            jsonResult.result = 4004;
                                            jsonResult.msg = "没有登录,请先登录";
                                        }
                                        else
                                        {
                                            logined = true;

                                            // Any usertype above zero counts as admin; zero or
                                            // below reaches only the logged-in switch.
                                            if (user.usertype > 0)
                                            {
                                                isAdmin = true;
                                            }
                                            //更新token时间
                                            //设置cookie，返回
                                            user.tokenDateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                                            velvoTix.UserManage.currUserInfo = user;
                                            req.Cookies.Remove("token");
                                            req.Cookies.Add("token", user.token);
                                            req.Cookies.Remove("username");
                                            req.Cookies.Add("username", user.username);
                                            req.Cookies.Remove("userid");
                                            req.Cookies.Add("userid", user.userid);


                                            //将cookie设置到header
                                       
                                            wServerAPI.ServerClearHeader();
                                            wServerAPI.ServerAddHeader("Set-Cookie", req.Cookies.GetCookiesString());
                                        }
                                    }
                                }

                            }
                            catch (Exception ex)
                            {
                                jsonResult.result = 4004;
                                jsonResult.msg = "没有登录,请先登录+[" + ex.Message + "]";
                            }
                        }
                    }
                    break;
            }


            // The list commands pass keyword, page and page size through as raw strings. Every
            // manager method here writes its outcome into jsonResult by ref.
            if (isAdmin)
            {
                switch (cmd)
                {
                    case "getemployeelist":
                        {
                            velvoTix.UserManage.GetEmployeeList(ref jsonResult);
                        }
                        break;
                    case "getuserlist":
                        {
                            string keyword = req["keyword"];
                            string strpage = req["currpage"];
                            string strpagesize = req["pagesize"];
                            velvoTix.UserManage.GetUserList(keyword, strpage, strpagesize, ref jsonResult);
                        }
                        break;
                    case "adduser":
                        {
                            try
                            {
                                // A body that deserializes to null leaves jsonResult as the token
                                // check left it; a parse error answers 2 with the message.
                                var result1 = Newtonsoft.Json.JsonConvert.DeserializeObject<UserAddInfo>(body);
                                if (result1 != null)
                                {
                                    velvoTix.UserManage.AddUser(result1.admin_name, result1.admin_pwd, result1.admin_role, ref  jsonResult);
                                }
                            }
                            catch (Exception ex)
                            {
                                jsonResult.result = 2;
                                jsonResult.msg = ex.Message;
                            }
                        }
                        break; 
                    case "editusertype":
                        {
                            string userid = req["userid"];
                            string usertype = req["usertype"];
                            velvoTix.UserManage.EditUserType(userid, usertype, ref jsonResult);
                        }
                        break;
                    case "edituserpwd":
                        {
                            string userid = req["userid"];
                            string userpwd = req["userpwd"].Trim();
                            velvoTix.UserManage.EditUserPwd(userid, userpwd, ref jsonResult);
                        }
                        break;
                    case "deluser":
                        {
                            velvoTix.UserManage.DelUser(req["userid"], ref jsonResult);
                        }
                        break;

                    #region 店铺──检票口管理
                    case "addshop":
                        {
                            var sinfo = Newtonsoft.Json.JsonConvert.DeserializeObject<ShopInfo>(body);
                            // Result 0 and an empty msg are forced only when AddShop returns true;
                            // on false, whatever AddShop wrote into jsonResult stays.
                            if (velvoTix.ShopManage.AddShop(sinfo, ref jsonResult))
                            {
                                jsonResult.result = 0;
                                jsonResult.msg = "";
                            }
                        }
                        break;
                    case "delshop":
                        {
                            velvoTix.ShopManage.DelShop(req["shopid"], ref jsonResult);
                        }
                        break;
                    case "getshopinfo":
                        {
                            velvoTix.ShopManage.GetShopInfo(req["shopid"], ref jsonResult);
                        }
                        break;
                    case "editshop":
                        {
                            // The shop id comes from the query string and the new shop data from
                            // the JSON body.
                            var id = req["shopid"];
                            var sinfo = Newtonsoft.Json.JsonConvert.DeserializeObject<ShopInfo>(body);
                            velvoTix.ShopManage.EditShop(id, sinfo, ref jsonResult);
                        }
                        break;
                    case "getshoplist":
                        {
                            string keyword = req["keyword"];
                            string currpage = req["currpage"];
                            string pagesize = req["pagesize"];
                            velvoTix.ShopManage.GetShopList(keyword,   currpage, pagesize, ref jsonResult);
                        }
                        break;
                    case "addentrance":
                        {
                            string entrancename = req["entrancename"];
                            string shopid = req["shopid"];
                            velvoTix.EntranceManage.AddEntrance(entrancename, shopid, ref jsonResult);
                        }
                        break;
                    case "delentrance":
                        {
                            string entranceid = req["entranceid"];
                            velvoTix.EntranceManage.DelEntrance(entranceid, ref jsonResult);
                        }
                        break;
                    case "getentrancelist":
                        {
                            string shopid = req["shopid"];
                            velvoTix.EntranceManage.GetEntranceList(shopid, ref jsonResult);
                        }
                        break;
                    #endregion

                    #region 设备管理相关
                    case "editdevice_1":
                        {
                            var devinfo = Newtonsoft.Json.JsonConvert.DeserializeObject<DeviceInfo>(body);
                            // editdevice_1 and editdevice_2 take the same DeviceInfo body and
                            // differ only in which DevicesManage method receives it.
                            velvoTix.DevicesManage.EditDevice1(devinfo, ref jsonResult);
                        }
                        break;
                    case "editdevice_2":
                        {
                            var devinfo = Newtonsoft.Json.JsonConvert.DeserializeObject<DeviceInfo>(body);
                            velvoTix.DevicesManage.EditDevice2(devinfo, ref jsonResult);
                        }
                        break;
                    case "deldevic":
                        {
                            var delid = req["id"];
                            velvoTix.DevicesManage.DelDevice(delid, ref jsonResult);
                        }
                        break;
                    case "getdeviclist":
                        {
                            string keyword = req["keyword"];
                            string currpage = req["currpage"];
                            string pagesize = req["pagesize"];
                            velvoTix.DevicesManage.GetDeviceList(keyword, currpage, pagesize, ref jsonResult);
                        }
                        break;
                    case "getdevinfo":
                        {
                            velvoTix.DevicesManage.GetDeviceInfo(req["devid"], ref jsonResult);
                        }
                        break;
                    #endregion

                    #region 统计管理
                    case "getdayreport":
                        {
                            // The day, month and year reports all take a QueryReportInfo body and
                            // differ only in the ReportManege method called.
                            var result1 = Newtonsoft.Json.JsonConvert.DeserializeObject<QueryReportInfo>(body);
                            velvoTix.ReportManege.GetDayReport(result1, ref jsonResult);
                        }
                        break;
                    case "getmonthreport":
                        {
                            var result1 = Newtonsoft.Json.JsonConvert.DeserializeObject<QueryReportInfo>(body);
                            velvoTix.ReportManege.GetMonthReport(result1, ref jsonResult);
                        }
                        break;
                    case "getyearreport":
                        {
                            var result1 = Newtonsoft.Json.JsonConvert.DeserializeObject<QueryReportInfo>(body);
                            velvoTix.ReportManege.GetYearReport(result1, ref jsonResult);
                        }
                        break;
                    case "getsummaryshopinfos":
                        {
                            velvoTix.SummaryManage.GetSummaryShopInfo( ref jsonResult);
                        }
                        break;
                    case "getsummarydevicinfos":
                        { 
                            velvoTix.SummaryManage.GetSummaryDevicInfos(ref jsonResult);
                        }
                        break;

                        #endregion
                }
            }

            // Runs for admins and non-admins alike once the token has passed. No cmd here is also
            // named in the admin switch, so no request is handled twice.
            if (logined)
            {
                switch (cmd)
                {
                    case "savebigscreen":
                        {
                            // The BigScreenInfo comes straight from the JSON body, so a null or
                            // empty body hands SaveSettingInfo whatever the deserializer returns.
                            velvoTix.SettingBigScreen.SaveSettingInfo(Newtonsoft.Json.JsonConvert.DeserializeObject<velvoTix.BigScreenInfo>(body), ref jsonResult);
                        }
                        break;
                    case "getcurruser":
                        {
                             velvoTix.UserManage.GetCurrUser(ref jsonResult);
                        }
                        break;
                    case "setnewpwd":
                        {
                            string oldpwd = req["oldpwd"];
                            string newpwd = req["newpwd"];
                            //判断原登录密码是否正确
                            string strPWdPrex = velvoTix.DataCenter.GetMD5_32(oldpwd);
                            // The old password is hashed and checked through Login against the
                            // account in currUserInfo, the user the token check has just stored. A
                            // failed check answers 300 with code R_PASSERROR and leaves the
                            // password unchanged.
                            var user = velvoTix.UserManage.Login(velvoTix.UserManage.currUserInfo.nLoginAccount, strPWdPrex);
                            if (user == null)
                            { 
                                jsonResult.code = "R_PASSERROR";
                                jsonResult.result = 300;
                                jsonResult.msg = "原密码不正确";
                            }
                            else 
                            {
                                // newpwd goes to EditUserPwd as received, with no GetMD5_32 call
                                // in this method.
                                velvoTix.UserManage.EditUserPwd(velvoTix.UserManage.currUserInfo.userid, newpwd, ref jsonResult);
                            }

                        }
                        break;
                }
            }

            // Serialized once at the end, so whichever branch last wrote jsonResult decides the
            // reply.
            return JsonConvert.SerializeObject(jsonResult);
        }


        /// <summary>
        /// 视频访客管理
        /// </summary>
        public static string VisitorsHandler(string url, string body, string querystring, string cookie)
        {
            // Device-facing entry point: no token is checked, and the reply is the raw string the
            // manager returns rather than a serialized JsonResult.
            velvoTix.MyHttpRequest req = new velvoTix.MyHttpRequest(querystring, body, cookie);
            string strResult = "";
            string cmd = req["cmd"];

            // Only cache and getsetting are recognized; any other cmd returns the empty string
            // strResult starts with.
            switch (cmd) 
            { 
                case "cache":
                    strResult = velvoTix.VisitorsManage.AddCacheData( req);
                    break;
                
                case "getsetting":
                    strResult = velvoTix.DevicesManage.DownParameter(req);
                    break;
            }

            // ServerClearHeader runs on every path before returning, including for an unknown cmd.
            wServerAPI.ServerClearHeader();
            return strResult;
        }
    }
}
