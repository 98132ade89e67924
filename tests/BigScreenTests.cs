using System.Net;
using Newtonsoft.Json.Linq;
using velvoTix;
using Xunit;

namespace Tests
{
    public class BigScreenTests
    {
        static bool fresh;

        public BigScreenTests()
        {
            // xUnit builds a new instance for every test, so the static flag limits TestDb.Fresh
            // to the first one. Later tests in this class see the rows that earlier ones left.
            if (!fresh)
            {
                TestDb.Fresh();
                fresh = true;
            }
        }

        static string Mode(int stay, int limit, int crowd)
        {
            return FormBigScreen.GetMode(new BigScreenInfo { StayNumber = stay, gn_staylimit = limit, gn_staycrowd = crowd });
        }

        [Fact]
        public void ModeFollowsStayLimits()
        {
            // With limit 10 and crowd 8, a stay of 5 is below both, 8 reaches crowd and 10 reaches
            // limit.
            Assert.Equal("nm", Mode(5, 10, 8));
            Assert.Equal("am", Mode(8, 10, 8));
            Assert.Equal("st", Mode(10, 10, 8));
            //0 means no limit
            Assert.Equal("nm", Mode(0, 0, 0));
            Assert.Equal("am", Mode(100, 0, 8));
            Assert.Equal("st", Mode(100, 10, 0));
        }

        [Fact]
        public void UploadsNeedLogin()
        {
            string cookie = DeviceTests.Login("admin", "123456");
            // The handler body is the path of the saved file. The stored logo comes back relative
            // to the web root, as "upload/good.png".
            Assert.Equal(0, (int)JObject.Parse(AjaxProcess.UploadHandler("/upload", "root\\upload\\good.png", "", cookie))["result"]);
            Assert.Equal(4004, (int)JObject.Parse(AjaxProcess.UploadHandler("/upload", "root\\upload\\bad.png", "", ""))["result"]);
            Assert.Equal(4004, (int)JObject.Parse(AjaxProcess.UploadsoundHandler("/uploadsound", "root\\upload\\bad.wav", "", ""))["result"]);
            AjaxProcess.ReqHandler("/ajax", "{}", "cmd=savebigscreen", cookie);
            JObject r = JObject.Parse(AjaxProcess.ReqHandler("/ajax", "", "cmd=getbigscreen", ""));
            Assert.Equal("upload/good.png", (string)r["data"]["gn_logo"]);
            // The sound upload without a cookie was refused, so no sound file was stored.
            Assert.Equal("", (string)r["data"]["st_soundfile"]);
        }

        [Fact]
        public void WebRootFollowsLanguage()
        {
            // Put back at the end because ReportTests expects exports under wdata_en.
            int lang = Config.AppConfig.Language;
            Config.AppConfig.Language = 1;
            Assert.Equal(Config.GetSaveFilePath() + "\\wdata_en", Form1.GetWebRoot());
            Config.AppConfig.Language = 3;
            Assert.EndsWith("\\wdata_tw", Form1.GetWebRoot());
            Config.AppConfig.Language = 2;
            Assert.EndsWith("\\wdata_cn", Form1.GetWebRoot());
            Config.AppConfig.Language = lang;
        }
    }
}
