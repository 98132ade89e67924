/*
 * Loads and saves the big-screen display settings through the key/value store in Setting.
 * BigScreenInfo carries the settings, and its property initializers act as the defaults.
 * SaveSettingInfo writes each field as a separate key. Before it writes, it signals the screen
 * through wdState and replaces the logo and sound names with those most recently registered
 * through SetLogoFile and SetSoundFile. GetSettingInfo reads all keys back, adds an "upload/"
 * prefix to the file names, and adds the current stay count and server URLs.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace velvoTix
{
    //大屏 设置信息
    public class BigScreenInfo
    {
        /// <summary>
        /// Numeric settings default to 0 when no stored value can be parsed.
        /// </summary>
        public int st_soundtimers { get; set; }
        public int StayNumber { get; set; }
        public int gn_staylimit { get; set; }
        public int gn_staycrowd { get; set; }

        /// <summary>
        /// These initial values are the ones returned by GetSettingInfo when a key is missing from
        /// the store.
        /// </summary>
        public bool gn_enable { get; set; } = true;
        public string gn_companyname { get; set; } = "Company Name";
        public string gn_companycolor { get; set; } = "#0a0a0a";
        public string gn_logo { get; set; } = "";

        public string nm_bkcolor { get; set; } = "#e5f0f0";
        public string nm_staycolor { get; set; } = "#0a0a0a";
        public string nm_infocolor { get; set; } = "#109c0d";
        public string nm_dtcolor { get; set; } = "#050505";
        public string nm_stayname { get; set; } = "stay";
        public string nm_infotext { get; set; } = "Welcome";

        public string st_bkcolor { get; set; } = "#e5f0f0";
        public string st_staycolor { get; set; } = "#FF0000";
        public string st_infocolor { get; set; } = "#f02626";
        public string st_dtcolor { get; set; } = "#050505";
        public string st_stayname { get; set; } = "stay";
        public string st_infotext { get; set; } = "STOP";

        public string am_bkcolor { get; set; } = "#e5f0f0";
        public string am_staycolor { get; set; } = "#c8e321";
        public string am_infocolor { get; set; } = "#f02626";
        public string am_dtcolor { get; set; } = "#050505";
        public string am_stayname { get; set; } = "stay";
        public string am_infotext { get; set; } = "STOP";

        public string st_soundfile { get; set; } = "";
        public string ipInfo { get; set; } = "";
    }

    //大屏 相关
    class SettingBigScreen : Setting
    {
        /// <summary>
        /// Static file names shared by all callers; the last value passed to SetLogoFile or
        /// SetSoundFile replaces the one sent in by SaveSettingInfo's caller.
        /// </summary>
        static string logoFile = ""; //logo 文件
        static string soundFile = ""; //提示声音文件
        static int sstay = 8; //小屏幕 停留名单显示几个

        public static void SetLogoFile(string filename)
        {
            logoFile = filename;
        }

        public static void SetSoundFile(string filename)
        {
            soundFile = filename;
        }
        
        //保存大屏设置相关
        public static void SaveSettingInfo(BigScreenInfo objinfo, ref JsonResult jr)
        {
            // Sets the show or close flag on wdState before any key is written, based only on
            // gn_enable.
            if (objinfo.gn_enable)
            {
                wdState.NeedShow = true; //通知需要显示大屏界面
            }
            else
            {
                wdState.NeedClose = true; //通知需要关闭大屏界面
            }
            // The caller's gn_logo and st_soundfile are overwritten here, so only the registered
            // static names can be stored.
            objinfo.gn_logo = logoFile;
            objinfo.st_soundfile = soundFile;

            //启用
            Setting.SaveKeyVal("gn_enable", objinfo.gn_enable ? "true" : "false");
            //logo 图片
            if (!string.IsNullOrEmpty(objinfo.gn_logo))
            {
                // Skipped when no logo name is registered, which leaves any previously stored
                // gn_logo row in place.
                Setting.SaveKeyVal("gn_logo", objinfo.gn_logo);
            }

            //new bk
            //nm_infocolor="#109c0d" nm_dtcolor="#050505" nm_stayname="stay" nm_infotext="Welcome">
            Setting.SaveKeyVal("nm_bkcolor", objinfo.nm_bkcolor);
            Setting.SaveKeyVal("nm_staycolor", objinfo.nm_staycolor);
            Setting.SaveKeyVal("nm_infocolor", objinfo.nm_infocolor);
            Setting.SaveKeyVal("nm_dtcolor", objinfo.nm_dtcolor);
            Setting.SaveKeyVal("nm_stayname", objinfo.nm_stayname);
            Setting.SaveKeyVal("nm_infotext", objinfo.nm_infotext);

            //st back sound bk
            //st_staycolor="#FF0000" st_infocolor="#f02626" st_dtcolor="#050505" st_stayname="stay" st_infotext="STOP"
            Setting.SaveKeyVal("st_bkcolor", objinfo.st_bkcolor);
            Setting.SaveKeyVal("st_staycolor", objinfo.st_staycolor);
            Setting.SaveKeyVal("st_infocolor", objinfo.st_infocolor);
            Setting.SaveKeyVal("st_dtcolor", objinfo.st_dtcolor);
            Setting.SaveKeyVal("st_stayname", objinfo.st_stayname);
            Setting.SaveKeyVal("st_infotext", objinfo.st_infotext);

            //am back
            //am_staycolor="#c8e321" am_infocolor="#f02626" am_dtcolor="#050505" am_stayname="stay" am_infotext="STOP"
            Setting.SaveKeyVal("am_bkcolor", objinfo.am_bkcolor);
            Setting.SaveKeyVal("am_staycolor", objinfo.am_staycolor);
            Setting.SaveKeyVal("am_infocolor", objinfo.am_infocolor);
            Setting.SaveKeyVal("am_dtcolor", objinfo.am_dtcolor);
            Setting.SaveKeyVal("am_stayname", objinfo.am_stayname);
            Setting.SaveKeyVal("am_infotext", objinfo.am_infotext);

            //st time 30% crowd 8
            Setting.SaveKeyVal("gn_staylimit", objinfo.gn_staylimit.ToString());
            Setting.SaveKeyVal("gn_staycrowd", objinfo.gn_staycrowd.ToString());

            //sound   soun times
            if (!string.IsNullOrEmpty(soundFile))
            {
                // Stores the bare file name; the "upload/" prefix is added only when the value is
                // read back.
                Setting.SaveKeyVal("st_soundfile", objinfo.st_soundfile);
            }
            Setting.SaveKeyVal("st_soundtimers", objinfo.st_soundtimers.ToString());

            // jr is set to success after all writes; the strings returned by the individual
            // SaveKeyVal calls are not inspected here.
            jr.result = 0;
            jr.msg = "";
        }

        //获取大屏设置信息
        public static bool GetSettingInfo(ref JsonResult jr)
        {
            // The result is null on a query error and empty when no settings exist; in both cases
            // every field keeps its BigScreenInfo default.
            Dictionary<string, string> dicSet = GetSettingAllKeyValue();
            //默认值
            BigScreenInfo objinfo = new BigScreenInfo();
            if (dicSet != null && dicSet.Count > 0)
            {
                // The dictionary indexer throws on a missing key and the empty catch swallows it.
                // Fields assigned before the first missing key keep their stored values, and the
                // rest keep their defaults. For example, without gn_staylimit, gn_enable and
                // gn_logo are loaded but every color and text stays at its default.
                try
                {
                    // Any stored text other than "false", in any letter case, enables the screen.
                    objinfo.gn_enable = dicSet["gn_enable"].ToLower() == "false" ? false : true;
                    if (dicSet.ContainsKey("gn_logo") && dicSet["gn_logo"] != "")
                    {
                        // A stored "logo.png" is returned as "upload/logo.png"; a missing or empty
                        // value gives "".
                        objinfo.gn_logo = "upload/" + dicSet["gn_logo"];
                    }
                    else
                    {
                        objinfo.gn_logo = "";
                    }

                    //time
                    int tmpint = 0;
                    // A value that does not parse leaves the field at its default of 0.
                    if (int.TryParse(dicSet["gn_staylimit"], out tmpint))
                    {
                        objinfo.gn_staylimit = tmpint;
                    }
                    if (int.TryParse(dicSet["gn_staycrowd"], out tmpint))
                    {
                        objinfo.gn_staycrowd = tmpint;
                    }


                    //nm_infocolor="#109c0d" nm_dtcolor="#050505" nm_stayname="stay" nm_infotext="Welcome">
                    objinfo.nm_bkcolor = dicSet["nm_bkcolor"];
                    objinfo.nm_staycolor = dicSet["nm_staycolor"];
                    objinfo.nm_infocolor = dicSet["nm_infocolor"];
                    objinfo.nm_dtcolor = dicSet["nm_dtcolor"];
                    objinfo.nm_stayname = dicSet["nm_stayname"];
                    objinfo.nm_infotext = dicSet["nm_infotext"];

                    //st_staycolor="#FF0000" st_infocolor="#f02626" st_dtcolor="#050505" st_stayname="stay" st_infotext="STOP"
                    objinfo.st_bkcolor = dicSet["st_bkcolor"];
                    objinfo.st_staycolor = dicSet["st_staycolor"];
                    objinfo.st_infocolor = dicSet["st_infocolor"];
                    objinfo.st_dtcolor = dicSet["st_dtcolor"];
                    objinfo.st_stayname = dicSet["st_stayname"];
                    objinfo.st_infotext = dicSet["st_infotext"];


                    //am_staycolor="#c8e321" am_infocolor="#f02626" am_dtcolor="#050505" am_stayname="stay" am_infotext="STOP"
                    objinfo.am_bkcolor = dicSet["am_bkcolor"];
                    objinfo.am_staycolor = dicSet["am_staycolor"];
                    objinfo.am_infocolor = dicSet["am_infocolor"];
                    objinfo.am_dtcolor = dicSet["am_dtcolor"];
                    objinfo.am_stayname = dicSet["am_stayname"];
                    objinfo.am_infotext = dicSet["am_infotext"];

                    tmpint = 0;
                    if (int.TryParse(dicSet["st_soundtimers"], out tmpint))
                    {
                        objinfo.st_soundtimers = tmpint;
                    }

                    if (dicSet.ContainsKey("st_soundfile") && dicSet["st_soundfile"] != "")
                    {
                        objinfo.st_soundfile = "upload/" + dicSet["st_soundfile"];
                    }
                    else
                    {
                        objinfo.st_soundfile = "";
                    }


 
                }
                catch
                {
                }
            }
            // These two fields are filled even when no settings could be read, and the method
            // returns true on every path.
            objinfo.StayNumber = VisitorsManage.GetStayNumber();
            objinfo.ipInfo = GetIpInfo();

            jr.result = 0;
            jr.data = objinfo;
            jr.code = "R_OK";
            return true;
        }


        //获取 ip 信息
        private static string GetIpInfo()
        {
            return string.Format("Report Url：http://{0}:{1} Dataport  Url:http://{0}:{1}/dataport",
                Config.AppConfig.GetLocalIP(),
                Config.AppConfig.ServerPort);
        }
    }//end class
}
