/*
 * Holds the program's settings in one shared instance, AppConfig, which the managers read for
 * DatabaseFile and the forms read for the port and Language. LoadConfig starts from the defaults
 * and overrides ServerPort and Language only when appSettings holds an integer. GetLocalIP gives
 * the address shown to users.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace velvoTix
{
    /// <summary>
    /// The program's settings: ServerPort and Language from App.config's appSettings, and the
    /// database file that Program.Main sets.
    /// </summary>
    public class Config
    {
        public static Config AppConfig;

        public string DatabaseFile { get; set; }
        public int ServerPort { get; set; } = 8080;
        public int Language { get; set; } = 1;

        public static Config LoadConfig()
        {
            Config config = new Config();
            int value;
            // This variable is reused for both keys. A missing or non-numeric value leaves the
            // default, so ServerPort stays 8080 and Language stays 1.
            if (int.TryParse(ConfigurationManager.AppSettings["ServerPort"], out value))
            {
                config.ServerPort = value;
            }
            if (int.TryParse(ConfigurationManager.AppSettings["Language"], out value))
            {
                config.Language = value;
            }
            return config;
        }

        //数据目录
        public static string GetSaveFilePath()
        {
            return SqliteHelper.GetSaveFilePath();
        }

        //本机第一个 IPv4 地址
        public string GetLocalIP()
        {
            IPAddress ip = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            return ip == null ? IPAddress.Loopback.ToString() : ip.ToString();
        }
    }
}
