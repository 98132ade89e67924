/*
 * Keeps a process-wide queue of timestamped text messages and writes them to a daily log file as
 * they are taken out. AddMsg stamps a message with the local time and appends it. GetMsg removes
 * and returns the oldest message, while GetMutMsg drains the whole queue into one block; both
 * append what they return to the log through SaveLog. Nothing reaches disk until a message is
 * taken out, and the static lists have no locking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Reflection;


namespace System
{
    class SysMsg
    {
        static List<string> listMsg = new List<string>();
        static List<string> listDisplay = new List<string>();
        public static void AddMsg(string msg)
        {

            string s = string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}", DateTime.Now, msg);
            listMsg.Add(s);
        }
        public static string GetMsg()
        {
            if (listMsg.Count <= 0)
                return "";
            string s = listMsg[0];
            listMsg.RemoveAt(0);
            SaveLog(s + "\r\n");
            return s + "\r\n";
        }
        public static string GetMutMsg()
        {
            if (listMsg.Count <= 0)
                return "";
            System.Text.StringBuilder sd = new System.Text.StringBuilder();
            // The count is taken once before the loop because each RemoveAt(0) shrinks the list.
            int count = listMsg.Count;
            for (int i = 0; i < count; i++)
            {
                string s = listMsg[0];//索引为0 
                listMsg.RemoveAt(0);//然后从索引为多少的开始删 一次 为0 多次全部为0 
                sd.Append(s + "\r\n");

            }
            if (sd.Length <= 0)
                return "";
            SaveLog(sd.ToString());
            return sd.ToString();
        }

        public static string CurrLogFileName
        {
            get
            {
                // Recomputed on every access from today's date as yyyyMMdd, so entries written
                // after midnight go to a new file.
                return System.IO.Path.Combine(CurrLogDirectory, DateTime.Now.ToString("yyyyMMdd") + ".log");
            }
        }

        public static string CurrLogDirectory
        {
            get
            {
                // The folder sits beside the running module and takes its file name plus "_log": a
                // module App.exe in folder D gives D\App_log.
                return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName),
                    System.IO.Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName) + "_log");
            }
        }

        private static void SaveLog(string text)
        {
            if (!System.IO.Directory.Exists(CurrLogDirectory))
            {
                System.IO.Directory.CreateDirectory(CurrLogDirectory);
            }
            if (CurrLogFileName != "")
            {
                // AppendAllText creates the file when it is absent and writes UTF-8.
                System.IO.File.AppendAllText(CurrLogFileName, text);
            }
        }
    }
}
