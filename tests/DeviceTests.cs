using System;
using System.Data;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using velvoTix;
using Xunit;

namespace Tests
{
    /// <summary>Shops, entrances and devices through ReqHandler, device uploads through VisitorsHandler.</summary>
    public class DeviceTests
    {
        static bool ready;
        /// <summary>
        /// Static and shared with ReportTests. Ajax always sends it, so switching user means
        /// assigning a new login to it.
        /// </summary>
        internal static string Cookie = "";

        public DeviceTests()
        {
            if (!ready)
            {
                TestDb.Fresh();
                ready = true;
            }
            // Logs in again for every test because ManagerSeesOwnAndUnassignedDevices leaves
            // another user's token here.
            Cookie = Login("admin", "123456");
        }

        internal static string Login(string account, string pwd)
        {
            // The handler is called directly, not over HTTP, so the token is read from the header
            // list the handler filled.
            AjaxProcess.ReqHandler("", "{\"nLoginAccount\":\"" + account + "\",\"nLoginPassword\":\"" + pwd + "\"}", "cmd=login", "");
            string set = wServerAPI.headers.First(h => h.Key == "Set-Cookie").Value;
            // Keeps only the "token=..." pair and drops cookie attributes, because that pair is
            // what the cookie argument of ReqHandler receives.
            return set.Split(';').First(p => p.StartsWith("token="));
        }

        internal static JObject Ajax(string query, string body = "")
        {
            return JObject.Parse(AjaxProcess.ReqHandler("", body, query, Cookie));
        }

        static string Hex<T>(T s)
        {
            return BaseData.ByteToHexString(BaseData.StructToBytes(s, typeof(T)), "");
        }

        internal static T Parse<T>(string hex)
        {
            return (T)BaseData.ByteToStruct(BaseData.HexStringToByte(hex), typeof(T));
        }

        internal static CacheData_t Rec(DateTime t, uint dxIn, uint dxOut)
        {
            // The year is stored as years since 2000 in one byte, so 2024 becomes 24.
            return new CacheData_t { Year = (byte)(t.Year - 2000), Month = (byte)t.Month, Day = (byte)t.Day, Hour = (byte)t.Hour, Minute = (byte)t.Minute, Second = (byte)t.Second, dxIn = dxIn, dxOut = dxOut };
        }

        //设备上传: DevStatus_t + CacheData_t...
        internal static string Upload(uint sn, params CacheData_t[] recs)
        {
            // The serial sits above a low byte of 0xF5. For example, 4242 << 8 | 0xF5 = 1086197,
            // yet the lists show "4242".
            string body = Hex(new DevStatus_t { Version = 501, DeviceSN = sn << 8 | 0xF5, Focus = 1, IrBatPer = 70, BatVoltage = 80 });
            // Records follow the status struct back to back as hex text, so the body length sets
            // the record count.
            body += string.Concat(recs.Select(r => Hex(r)));
            return AjaxProcess.VisitorsHandler("", body, "cmd=cache", "");
        }

        internal static JObject Device(string sn)
        {
            return (JObject)Ajax("cmd=getdeviclist&keyword=" + sn)["data"]["infolist"].Single();
        }

        [Fact]
        public void ShopsAndEntrances()
        {
            JObject r = Ajax("cmd=addshop", "{\"nShopCode\":\"S1\",\"nShopName\":\"One\",\"nShopAdmin\":\"a\",\"nShopAddress\":\"x\",\"nShopPhone\":\"1\"}");
            Assert.Equal(0, (int)r["result"]);
            // A shop code that already exists gives 2003, even with a different name.
            Assert.Equal(2003, (int)Ajax("cmd=addshop", "{\"nShopCode\":\"S1\",\"nShopName\":\"Two\"}")["result"]);
            JToken shop = Ajax("cmd=getshoplist&keyword=S1")["data"]["infolist"].Single();
            Assert.Equal("One", (string)shop["nShopName"]);
            string shopid = (string)shop["ID"];

            Assert.Equal(0, (int)Ajax("cmd=editshop&shopid=" + shopid, "{\"nShopCode\":\"S1\",\"nShopName\":\"Uno\",\"nShopAdmin\":\"a\",\"nShopAddress\":\"y\",\"nShopPhone\":\"2\"}")["result"]);
            Assert.Equal("Uno", (string)Ajax("cmd=getshopinfo&shopid=" + shopid)["data"]["infolist"][0]["nShopName"]);

            // An empty entrance name is refused.
            JObject bad = Ajax("cmd=addentrance&shopid=" + shopid + "&entrancename=");
            Assert.NotEqual(0, (int)bad["result"]);
            // %20 in the query is decoded, so the stored name has a space.
            Assert.Equal(0, (int)Ajax("cmd=addentrance&shopid=" + shopid + "&entrancename=Gate%20A")["result"]);
            JToken ent = Ajax("cmd=getentrancelist&shopid=" + shopid)["data"]["infolist"].Single();
            Assert.Equal("Gate A", (string)ent["nEntranceName"]);

            Assert.Equal(0, (int)Ajax("cmd=delentrance&entranceid=" + ent["ID"])["result"]);
            Assert.Empty(Ajax("cmd=getentrancelist&shopid=" + shopid)["data"]["infolist"]);
            Assert.Equal(0, (int)Ajax("cmd=delshop&shopid=" + shopid)["result"]);
            Assert.Empty(Ajax("cmd=getshoplist&keyword=S1")["data"]["infolist"]);
        }

        [Fact]
        public void UploadRegistersDeviceAndAnswersClock()
        {
            CacheResult_t res = Parse<CacheResult_t>(Upload(4242, Rec(DateTime.Now, 5, 2), Rec(DateTime.Now, 1, 1)));
            Assert.Equal(1, res.AckType);
            Assert.Equal(1, res.CanUpdateDateTime);
            Assert.Equal(DateTime.Now.Year - 2000, res.SysDateTimeYear);
            Assert.Equal((int)DateTime.Now.DayOfWeek, res.SysDateTimeWeek);
            // A device with no shop gets working hours of 0:00 to 23:59. Compare this with the
            // shop hours in EditDeviceAndDownloadSettings.
            Assert.Equal(new byte[] { 0, 0, 23, 59 }, new[] { res.WorkTimeOpenHour, res.WorkTimeOpenMinute, res.WorkTimeCloseHour, res.WorkTimeCloseMinute });

            JObject dev = Device("4242");
            // A device that registers itself by upload belongs to no admin until someone edits it.
            Assert.Equal(0, (int)dev["AdminId"]);
            // BatVoltage 80 is listed as BatPercent, IrBatPer 70 as IrBatPercent and Focus 1 as
            // LoseFocus.
            Assert.Equal(80, (int)dev["BatPercent"]);
            Assert.Equal(70, (int)dev["IrBatPercent"]);
            Assert.Equal(1, (int)dev["LoseFocus"]);

            //解析不了的包体
            Assert.Equal(0, Parse<CacheResult_t>(AjaxProcess.VisitorsHandler("", "12XY", "cmd=cache", "")).AckType);
            // An empty body is refused in the same way.
            Assert.Equal(0, Parse<CacheResult_t>(AjaxProcess.VisitorsHandler("", "", "cmd=cache", "")).AckType);
        }

        [Fact]
        public void EditDeviceAndDownloadSettings()
        {
            Upload(777);
            Ajax("cmd=addshop", "{\"nShopCode\":\"S7\",\"nShopName\":\"Seven\",\"nShopAdmin\":\"a\",\"nShopAddress\":\"x\",\"nShopPhone\":\"1\"}");
            string shopid = (string)Ajax("cmd=getshoplist&keyword=S7")["data"]["infolist"][0]["ID"];
            Ajax("cmd=addentrance&shopid=" + shopid + "&entrancename=North");
            string entid = (string)Ajax("cmd=getentrancelist&shopid=" + shopid)["data"]["infolist"][0]["ID"];
            string id = (string)Device("777")["id"];

            // The edit also hands the device to the admin who made it, and AdminId later reads 1.
            Assert.Equal(0, (int)Ajax("cmd=editdevice_1", "{\"id\":" + id + ",\"ShopId\":" + shopid + ",\"EntranceId\":" + entid + ",\"Location\":\"door\"}")["result"]);
            Assert.Equal(0, (int)Ajax("cmd=editdevice_2", "{\"id\":" + id + ",\"Speed\":3,\"RecordCycle\":15,\"UploadCycle\":60,\"FixedUpload\":1,\"UploadTime1\":\"08:30\",\"UploadTime4\":\"22:15\",\"Model\":2,\"DisplayType\":1}")["result"]);
            JObject info = (JObject)Ajax("cmd=getdevinfo&devid=" + id)["data"]["infolist"].Single();
            Assert.Equal("S7", (string)info["ShopCode"]);
            Assert.Equal("North", (string)info["EntranceName"]);
            Assert.Equal("door", (string)info["Location"]);
            Assert.Equal(1, (int)info["AdminId"]);
            Assert.Equal(15, (int)info["RecordCycle"]);

            //店铺工作时间
            new System.Data.SqliteHelper(Config.AppConfig.DatabaseFile, false).ExecuteSql("update t_shop set Fstart_time='08:30:00',Fend_time='21:00:00' where Fshop_id=" + shopid);
            RetParameter_t p = Parse<RetParameter_t>(AjaxProcess.VisitorsHandler("", "", "cmd=getsetting&sn=777", ""));
            Assert.Equal(1, p.AckType);
            Assert.Equal(777u, p.Parameter.SN);
            // Upload times 2 and 3 were not sent and come back as 0. "08:30" is split into hour 8
            // and minute 30.
            Assert.Equal(new byte[] { 3, 15, 60, 1, 8, 30, 0, 0, 0, 0, 22, 15, 2, 1 }, new[] { p.Parameter.Speed, p.Parameter.RecordCycle, p.Parameter.UploadCycle, p.Parameter.FixedUpload,
                p.Parameter.UploadTimeHour1, p.Parameter.UploadTimeMinute1, p.Parameter.UploadTimeHour2, p.Parameter.UploadTimeMinute2, p.Parameter.UploadTimeHour3, p.Parameter.UploadTimeMinute3,
                p.Parameter.UploadTimeHour4, p.Parameter.UploadTimeMinute4, p.Parameter.Model, p.Parameter.DisplayType });
            Assert.Equal(new byte[] { 8, 30, 21, 0 }, new[] { p.Parameter.WorkTimeOpenHour, p.Parameter.WorkTimeOpenMinute, p.Parameter.WorkTimeCloseHour, p.Parameter.WorkTimeCloseMinute });
            Assert.Equal(DateTime.Now.Day, p.Parameter.SysDateTimeDay);

            //未知 SN 的 getsetting 也登记
            Assert.Equal(1, Parse<RetParameter_t>(AjaxProcess.VisitorsHandler("", "", "cmd=getsetting&sn=778", "")).AckType);
            Assert.Equal(0, (int)Device("778")["AdminId"]);

            Assert.Equal(0, (int)Ajax("cmd=deldevic&id=" + id)["result"]);
            Assert.Empty(Ajax("cmd=getdeviclist&keyword=777")["data"]["infolist"]);
        }

        [Fact]
        public void DeviceListPages()
        {
            for (uint sn = 9001; sn <= 9005; sn++)
            {
                Upload(sn);
            }
            // Five devices match "900". With 2 per page that makes 3 pages, and the last page
            // holds only 9005.
            JObject r = Ajax("cmd=getdeviclist&keyword=900&currpage=3&pagesize=2");
            Assert.Equal(3, (int)r["currpage"]);
            Assert.Equal(3, (int)r["totalpage"]);
            Assert.Equal("9005", (string)r["data"]["infolist"].Single()["SN"]);
            //超出最后一页时给最后一页
            r = Ajax("cmd=getdeviclist&keyword=900&currpage=9&pagesize=2");
            Assert.Equal(3, (int)r["currpage"]);
            // "num" counts rows across pages, so the single row on the last page is number 5.
            Assert.Equal(5, (int)r["data"]["infolist"].Single()["num"]);
        }

        [Fact]
        public void ManagerSeesOwnAndUnassignedDevices()
        {
            Ajax("cmd=adduser", "{\"admin_name\":\"mgr\",\"admin_pwd\":\"pw\",\"admin_role\":\"1\"}");
            Upload(6001);
            Upload(6002);
            // The admin edits 6002 first and so takes it, which leaves only 6001 unassigned.
            Ajax("cmd=editdevice_1", "{\"id\":" + Device("6002")["id"] + "}");

            Cookie = Login("mgr", "pw");
            Assert.Equal("6001", (string)Device("600")["SN"]);
            // The summary lists only the manager's own devices, so the unassigned 6001 appears in
            // getdeviclist but not here.
            Assert.Empty(Ajax("cmd=getsummarydevicinfos")["data"]["infolist"]);
            Ajax("cmd=editdevice_1", "{\"id\":" + Device("6001")["id"] + "}");
            Assert.NotEqual(0, (int)Device("6001")["AdminId"]);
            Assert.Equal("6001", (string)Ajax("cmd=getsummarydevicinfos")["data"]["infolist"].Single()["SN"]);

            Cookie = Login("admin", "123456");
            // The admin sees 6001 and 6002, including the one the manager took.
            Assert.Equal(2, Ajax("cmd=getdeviclist&keyword=600")["data"]["infolist"].Count());

            //另一个超级管理员也看到自己的设备
            Ajax("cmd=adduser", "{\"admin_name\":\"adm2\",\"admin_pwd\":\"pw\",\"admin_role\":\"2\"}");
            Upload(6003);
            Cookie = Login("adm2", "pw");
            // The edit is made as adm2, so 6003 becomes adm2's own device.
            Ajax("cmd=editdevice_1", "{\"id\":" + Device("6003")["id"] + "}");
            Assert.Contains("6003", Ajax("cmd=getsummarydevicinfos")["data"]["infolist"].Select(d => (string)d["SN"]));
        }
    }
}
