/*
 * Exercises login, tokens and user management through AjaxProcess.ReqHandler on a database built
 * once for the class. Req sends one request and parses the JSON reply. Login reads the Set-Cookie
 * header that the handler left in the static wServerAPI.headers, and later requests pass it as
 * their cookie. A result of 0 or code R_OK means success, 4004 a missing or unreadable session,
 * 4005 an expired token and -1 a command a plain user may not run.
 */
using System;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using velvoTix;
using Xunit;

namespace Tests
{
    public class UserTests
    {
        /// <summary>
        /// Static because xUnit builds a new instance for each test, so the database is created
        /// only once for the class.
        /// </summary>
        static bool fresh;

        public UserTests()
        {
            if (!fresh)
            {
                TestDb.Fresh();
                fresh = true;
            }
        }

        static JObject Req(string query, string body = "", string cookie = "")
        {
            return JObject.Parse(AjaxProcess.ReqHandler("/ajax", body, query, cookie));
        }

        static string SetCookie()
        {
            // Taking the last Set-Cookie header reads the one from the latest request, so this
            // must be called straight after that request.
            return wServerAPI.headers.Last(h => h.Key == "Set-Cookie").Value;
        }

        // 登录成功返回 Set-Cookie 的值，作为之后请求的 cookie
        static string Login(string account, string pwd)
        {
            JObject r = Req("cmd=login", "{\"nLoginAccount\":\"" + account + "\",\"nLoginPassword\":\"" + pwd + "\"}");
            // Fails the test on any unsuccessful login, so callers receive only valid cookies.
            Assert.Equal(0, (int)r["result"]);
            return SetCookie();
        }

        static JArray Users(string cookie, string query)
        {
            JObject r = Req("cmd=getuserlist&" + query, "", cookie);
            Assert.Equal("R_OK", (string)r["code"]);
            return (JArray)r["data"]["infolist"];
        }

        static string IdOf(string admin, string account)
        {
            // Single picks the exact account out of the keyword results and fails if it is missing
            // or repeated.
            return (string)Users(admin, "keyword=" + account).Single(u => (string)u["nLoginAccount"] == account)["userid"];
        }

        static string Token(int minutesAgo)
        {
            // Builds an admin token by hand with tokenDateTime set minutesAgo in the past and
            // encrypts its JSON with the key given here, so the handler's age checks can be tested
            // without waiting.
            UserInfo u = new UserInfo { nLoginAccount = "admin", nLoginPassword = DataCenter.GetMD5_32("123456"),
                tokenDateTime = DateTime.Now.AddMinutes(-minutesAgo).ToString("yyyy-MM-dd HH:mm:ss") };
            return DataCenter.Encrypt(JsonConvert.SerializeObject(u), "TOKEN_SECRET");
        }

        [Fact]
        public void DefaultAdminLoginCurrUserLogout()
        {
            string cookie = Login("admin", "123456");
            Assert.StartsWith("token=", cookie);
            Assert.Contains("username=admin", cookie);

            JObject cur = Req("cmd=getcurruser", "", cookie);
            Assert.Equal("R_OK", (string)cur["code"]);
            Assert.Equal("admin", (string)cur["data"]["nLoginAccount"]);
            // 2 is the default admin's type, the same Fmember_type the SQL check below uses.
            Assert.Equal(2, (int)cur["data"]["usertype"]);
            // The password and token fields are left out of the current-user reply.
            Assert.Null((string)cur["data"]["nLoginPassword"]);
            Assert.Null((string)cur["data"]["token"]);

            // 默认 admin 只有一个，创建人是自己
            Assert.Equal("", new UserManage().CreateDefaultData());
            JArray admins = Users(cookie, "keyword=admin");
            Assert.Single(admins);
            var sh = new System.Data.SqliteHelper(Config.AppConfig.DatabaseFile, false);
            Assert.True(sh.CheckFiedld("select * from t_members where Flogin_account='admin' and Fcreate_employee_Id=Fmember_id and Fmember_type=2"));

            // A wrong password or an empty body gives result 1, while no cookie or a token that is
            // not hex gives 4004.
            Assert.Equal(1, (int)Req("cmd=login", "{\"nLoginAccount\":\"admin\",\"nLoginPassword\":\"bad\"}")["result"]);
            Assert.Equal(1, (int)Req("cmd=login", "")["result"]);
            Assert.Equal(4004, (int)Req("cmd=getcurruser")["result"]);
            Assert.Equal(4004, (int)Req("cmd=getcurruser", "", "token=nothex")["result"]);

            Req("cmd=logout", "", cookie);
            string outCookie = SetCookie();
            // Logout's Set-Cookie empties the token, and that emptied cookie no longer passes.
            Assert.Contains("token=;", outCookie);
            Assert.Equal(4004, (int)Req("cmd=getcurruser", "", outCookie)["result"]);
        }

        [Fact]
        public void TokenLifetimes()
        {
            // cookie: 30 天; ?token=: 60 分钟
            Assert.Equal(0, (int)Req("cmd=getcurruser", "", "token=" + Token(120))["result"]);
            // A 120-minute-old token still passes as a cookie, but 31 days is past the cookie
            // limit and gives 4005.
            Assert.Equal(4005, (int)Req("cmd=getcurruser", "", "token=" + Token(31 * 24 * 60))["result"]);
            Assert.Equal(0, (int)Req("cmd=getcurruser&token=" + Token(30))["result"]);
            // The same 120-minute age fails in the query string, where 30 minutes still passes.
            Assert.Equal(4005, (int)Req("cmd=getcurruser&token=" + Token(120))["result"]);
        }

        [Fact]
        public void AdminManagesUsers()
        {
            string admin = Login("admin", "123456");
            foreach (string a in new[] { "pg1", "pg2", "pg3" })
            {
                Assert.Equal("R_OK", (string)Req("cmd=adduser", "{\"admin_name\":\"" + a + "\",\"admin_pwd\":\"p\",\"admin_role\":\"0\"}", admin)["code"]);
            }
            JObject dup = Req("cmd=adduser", "{\"admin_name\":\"pg1\",\"admin_pwd\":\"x\",\"admin_role\":\"0\"}", admin);
            // Adding an account name that already exists gives result 2003.
            Assert.Equal(2003, (int)dup["result"]);

            // 分页：超出页数时回到最后一页
            JObject page = Req("cmd=getuserlist&keyword=pg&currpage=5&pagesize=2", "", admin);
            // Three pg accounts at 2 per page make 2 pages, so page 5 is brought back to page 2,
            // which holds the one remaining account, pg1.
            Assert.Equal(2, (int)page["currpage"]);
            Assert.Equal(2, (int)page["totalpage"]);
            Assert.Equal("pg1", (string)page["data"]["infolist"].Single()["nLoginAccount"]);
            Assert.Equal(2, Users(admin, "keyword=pg&currpage=1&pagesize=2").Count);
            JObject emp = Req("cmd=getemployeelist", "", admin);
            // At least the admin plus the three pg users.
            Assert.True(((JArray)emp["data"]["infolist"]).Count >= 4);

            string id1 = IdOf(admin, "pg1"), id2 = IdOf(admin, "pg2"), id3 = IdOf(admin, "pg3");
            Assert.Equal("R_OK", (string)Req("cmd=editusertype&userid=" + id1 + "&usertype=1", "", admin)["code"]);
            Assert.Equal(1, (int)Users(admin, "keyword=pg1")[0]["usertype"]);

            Assert.Equal("R_OK", (string)Req("cmd=edituserpwd&userid=" + id2 + "&userpwd=newpw", "", admin)["code"]);
            Login("pg2", "newpw");
            // After the change the old password fails with result 1.
            Assert.Equal(1, (int)Req("cmd=login", "{\"nLoginAccount\":\"pg2\",\"nLoginPassword\":\"p\"}")["result"]);

            string c3 = Login("pg3", "p");
            Assert.Equal("R_OK", (string)Req("cmd=deluser&userid=" + id3, "", admin)["code"]);
            Assert.Empty(Users(admin, "keyword=pg3"));
            // Deleting a user also invalidates a cookie it already held.
            Assert.Equal(4004, (int)Req("cmd=getcurruser", "", c3)["result"]);

            // 管理员(1)只看到自己和自己创建的用户
            string mgr = Login("pg1", "p");
            // pg1 was made type 1 above and, as that type, can add users of its own.
            Req("cmd=adduser", "{\"admin_name\":\"sub1\",\"admin_pwd\":\"p\",\"admin_role\":\"0\"}", mgr);
            var seen = Users(mgr, "").Select(u => (string)u["nLoginAccount"]).OrderBy(s => s);
            // admin and pg2 are hidden from pg1, which sees only itself and sub1.
            Assert.Equal(new[] { "pg1", "sub1" }, seen);
        }

        [Fact]
        public void PlainUserAndSetNewPwd()
        {
            string admin = Login("admin", "123456");
            Req("cmd=adduser", "{\"admin_name\":\"plain\",\"admin_pwd\":\"old\",\"admin_role\":\"0\"}", admin);
            string c = Login("plain", "old");

            foreach (string q in new[] { "cmd=getuserlist", "cmd=getemployeelist", "cmd=adduser", "cmd=editusertype&userid=1&usertype=0",
                "cmd=edituserpwd&userid=1&userpwd=x", "cmd=deluser&userid=1" })
            {
                // If accepted, the body would add a type-2 user z, and the test's last assertion
                // confirms none was created.
                JObject r = Req(q, "{\"admin_name\":\"z\",\"admin_pwd\":\"z\",\"admin_role\":\"2\"}", c);
                // Result -1 with null data marks a command refused to a plain user.
                Assert.Equal(-1, (int)r["result"]);
                Assert.Null(r["data"].ToObject<object>());
            }
            JObject bad = Req("cmd=setnewpwd&oldpwd=wrong&newpwd=new", "", c);
            Assert.Equal("R_PASSERROR", (string)bad["code"]);
            Assert.Equal("R_OK", (string)Req("cmd=setnewpwd&oldpwd=old&newpwd=new", "", c)["code"]);
            // Login asserts success, which shows the new password was stored.
            Login("plain", "new");
            Assert.Empty(Users(admin, "keyword=z"));
        }
    }
}
