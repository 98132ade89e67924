/*
 * Builds the text of outgoing device commands and reads payloads back out of replies. Each public
 * builder writes a command code into the inherited Cmd, often a payload into Data and, for many, a
 * device id into DevId. It then returns what the inherited GetCmdData makes of that instance
 * state. Some builders assign only Cmd and leave DevId and Data as they are. Numbers go into Data
 * as two-digit uppercase hex, while text fields are space-padded to a fixed width and passed
 * through ToHex, two hex digits per character; DataFromString runs the other way, handing back
 * Data from a reply string.
 */
using System;
namespace SDNetConfig
{
    class Command : MessageBase
    {
        public string GetNotDHCPSet(string ip,string gateway,string dns)
        {
            Cmd = 0x40;
            string []val = ip.Split('.');
            Data = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}",
               Convert.ToInt16(val[0]), Convert.ToInt16(val[1]), Convert.ToInt16(val[2]), Convert.ToInt16(val[3])
               );
            val = gateway.Split('.');
            Data += string.Format("{0:X2}{1:X2}{2:X2}{3:X2}",
               Convert.ToInt16(val[0]), Convert.ToInt16(val[1]), Convert.ToInt16(val[2]), Convert.ToInt16(val[3])
               );
            val = dns.Split('.');
            Data += string.Format("{0:X2}{1:X2}{2:X2}{3:X2}",
               Convert.ToInt16(val[0]), Convert.ToInt16(val[1]), Convert.ToInt16(val[2]), Convert.ToInt16(val[3])
               );
            return GetCmdData();
        }
        public string SetTime(DateTime dt)
        {
            Cmd = 0x23;
            // Six fields, each as two hex digits, with the year as an offset from 2000: offset 24
            // gives "18", hour 14 gives "0E", minute 7 gives "07".
            Data = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}{4:X2}{5:X2}",
                dt.Year-2000,dt.Month,dt.Day,dt.Hour,dt.Minute,dt.Second
                );
             return GetCmdData();
        }
        public string GetSystimeInfo(int type)
        {
            Cmd = 0x24;
            // type is written in decimal followed by a literal "0", so type 1 gives "10"; a type
            // of 10 or more makes the payload three characters.
            Data = type.ToString()+"0";

            return GetCmdData();
        }
        public string GetWorkTime()
        {
            // Only Cmd is assigned here; DevId and Data are left as this instance already holds
            // them.
            Cmd = 0x22;
            return GetCmdData();
        }
        public string GetTime()
        {
            // Same code as SetTime; the empty payload, not the code, separates this read from the
            // six-field set.
            Cmd = 0x23;
            Data = "";
            return GetCmdData();
        }
        public string SetPCIndex(int index)
        {
            DevId = 0;
            Cmd = 0xF1;
            // index 10 gives "0A"; GetPCIndex sends the same code with "FF" instead.
            Data = string.Format("{0:X2}", index);
            return GetCmdData();
        }
        public string SetReSetWifi()
        {
            Cmd = 0xFE;
            return GetCmdData();
        }
        public string GetPCIndex()
        {
            DevId = 0;
            Cmd = 0xF1;
            Data = "FF";
            return GetCmdData();
        }
        public string GetVer()
        {
            DevId = 0;
            Cmd = 0xF0;
            return GetCmdData();
        }
        public string ClrCacheData()
        {
            DevId = 0;
            Cmd = 0x14;
            Data = "11";
            return GetCmdData();
        }
        public string ClrSumData(int id)
        {
            DevId = id;
            Cmd = 0x12;
            return GetCmdData();
        }
        public string GetSumData(int id)
        {
            DevId = id;
            Cmd = 0x13;
            return GetCmdData();
        }
        public string ReadCache(int pos)
        {
            // Decimal 57 is 0x39; pos goes as two hex digits, so pos 16 gives "10".
            Cmd = 57;
            Data = string.Format("{0:X2}", pos);
            return GetCmdData();
        }
        public string TestWR()
        {
            Cmd = 56;
            Data = ToHex(string.Format("{0:YYYY}{0:MM}{0:DD}{0:HH}{0:mm}{0:ss}11", DateTime.Now));
            // The payload sent is the 16 characters of "0123456789012345" as 32 hex digits.
            Data = ToHex("0123456789012345");
            return GetCmdData();
        }
        public string TestCmd()
        {
            Cmd = 55;
            return GetCmdData();
        }
        public string OutSetmode()
        {
            DevId = 0;
            Cmd = 53;
            Data = "00";
            return GetCmdData();
        }
        public string IntoSetmode()
        {
            DevId = 0;
            // Same code 53 as OutSetmode; only the payload, "11" here and "00" there, tells the
            // two apart.
            Cmd = 53;
            Data = "11";
            return GetCmdData();
        }
        public string DownloadResetNetConfig()
        {
            DevId = 0;
            Cmd = 52;
            Data = "";
            return GetCmdData();
        }
        public string DownloadSet_HostIp(string val,int index)
        {
            DevId = 0;
            Cmd = 37;
            Data = string.Format("{0:X2}", index);
            Data += ToHex(val.PadRight(15, ' '));
            return GetCmdData();
        }
        public string DownloadSet_PagePath(string val, int index)
        {
            DevId = 0;
            Cmd = 38;
            Data = string.Format("{0:X2}",index);
            // Same layout as DownloadSet_HostIp, under code 38.
            Data += ToHex(val.PadRight(15, ' '));
            return GetCmdData();
        }
        public string DownloadModle_no(string val)
        {
            DevId = 0;
            Cmd = 40;
            // Padded to 8 characters, giving 16 hex digits.
            Data = ToHex(val.PadRight(8, ' '));
            return GetCmdData();
        }
        public string DownloadSet_Userid_Pass(string id,string ps)
        {
            DevId = 0;
            Cmd = 41;
            // id and password are each padded to 8 characters and hex-encoded, 32 digits in all; a
            // longer id would shift where the password starts.
            Data = ToHex(id.PadRight(8, ' '))+ToHex(ps.PadRight(8, ' '));
            return GetCmdData();
        }
        public string DownloadNetmode_pro(int netmode,int pro,int port,bool dhcp)
        {
            DevId = 0;
            Cmd = 49;
            // netmode and pro are written as decimal text, then 1 or 0 for dhcp and a fixed 0, so
            // netmode 1 and pro 2 with dhcp on gives "1210"; values of 10 or more widen this part.
            Data = string.Format("{0}{1}{2}0",netmode, pro, dhcp ? "1": "0");
            // port goes as decimal text padded to 6 characters and then hex-encoded: 8080 becomes
            // "8080  " and so "383038302020".
            Data += ToHex(port.ToString().PadRight(6, ' '));
            return GetCmdData();
        }
        public string DownloadWifiName(string val)
        {
            DevId = 0;
            Cmd = 50;
            // The name, like the password in DownloadWifiPass, is padded to 12 characters, giving
            // 24 hex digits.
            Data = ToHex(val.PadRight(12, ' '));
            return GetCmdData();
        }
        public string DownloadWifiPass(string val)
        {
            DevId = 0;
            Cmd = 51;
            Data = ToHex(val.PadRight(12, ' '));
            return GetCmdData();
        }
        private string ToHex(string dat)
        {
            string ret = "";
            // Each char is cast to byte, keeping only its low 8 bits, so "A1" gives "4131"; an
            // empty string gives "".
            for(int i=0;i<dat.Length;i++)
            {
                ret += string.Format("{0:X2}", (byte)dat[i]);
            }
            return ret;
        }
        public string DoReboot()
        {
            // Unlike the builders that set DevId to 0 or to a caller's id, this one uses 1; it
            // shares code 0x40 with GetNotDHCPSet and is told apart by its "00" payload.
            DevId = 1;
            Cmd = 0x40;
            Data = "00";
            return GetCmdData();
        }
        public string DataFromString(string rData)
        {
            // Returns Data as the inherited FromCmdString left it when that call returns true, and
            // "" otherwise, so an empty result does not tell a rejected reply from an empty
            // payload.
            if (FromCmdString(rData))
                return Data;
            else
                return "";
        }
    }
}
