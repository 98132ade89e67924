/*
 * Keeps an in-memory queue of timestamped status messages for display and appends each one to a
 * per-day log file next to the program. AddMsg is the only method that adds to the queue; GetMsg
 * and GetMutMsg take messages from its front. Log files live in a folder named log_ plus the
 * executable's name and are named yyyyMMdd.log. DeleteOldFile and GetLogFileList rely on that
 * naming when they parse or filter file names.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace System
{
    class SysMsg
    {
        private static List<string> listMsg = new List<string>();        //消息队列                
        private static List<string> listDisplay = new List<string>();    //展示消息队列,隔段时间刷新一次                            
        private static string lastMsg = "";
        private static Dictionary<string, string> DicErrMsg = new Dictionary<string, string>();

        /// <summary>
        /// 增加一条消息
        /// </summary>
        /// <param name="msg"></param>
        public static void AddMsg(string msg)
        {
            // Suppresses only back-to-back repeats. The sequence A, A, B, A queues and logs A, B,
            // A.
            if (lastMsg == msg)
                return;
            lastMsg = msg;
            string strMsg = string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}", DateTime.Now, msg);
            listMsg.Add(strMsg);
            // The queued entry has no line break; the logged copy gets CRLF. SaveLog swallows all
            // errors, so a failed write never stops the queueing.
            SaveLog(strMsg + "\r\n");
        }

        /// <summary>
        /// 获取一条消息
        /// </summary>
        /// <returns></returns>
        public static string GetMsg()
        {
            if (listMsg.Count > 0)
            {
                String msg = listMsg[0];
                // Removing index 0 keeps the queue first in, first out.
                listMsg.RemoveAt(0);
                return msg + "\r\n";
            }
            else
                return "";
        }

        /// <summary>
        /// 获取多条消息
        /// </summary>
        /// <returns></returns>
        public static string GetMutMsg()
        {
            if (listMsg.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                // The count is read once, so messages added while draining wait for the next call.
                int count = listMsg.Count;
                for (int i = 0; i < count; i++)
                {
                    String msg = listMsg[0];
                    listMsg.RemoveAt(0);
                    sb.Append(msg + "\r\n");
                }
                if (sb.Length > 0)
                    return sb.ToString();
            }

            return "";
        }

        /// <summary>
        /// 返回当前日志文件路径,读取日志或写入日志
        /// </summary>
        /// <returns></returns>
        public static string GetCurrLogFileName()
        {
            // The path is recomputed on every call, so writes after midnight go to the new day's
            // file.
            return Path.Combine(SysMsg.GetCurrLogDirectory(), DateTime.Now.ToString("yyyyMMdd") + ".log");
        }

        public static string GetCurrLogDirectory()
        {
            // A program Counter.exe in folder X logs to X\log_Counter.
            String dir = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName),
                         "log_" + Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().ManifestModule.FullyQualifiedName));
            return dir;
        }

        /// <summary>
        /// 保存日志到本地文件
        /// </summary>
        /// <param name="text"></param>
        private static void SaveLog(string text)
        {
            try
            {
                if (!Directory.Exists(GetCurrLogDirectory()))
                    Directory.CreateDirectory(GetCurrLogDirectory());

                if (SysMsg.GetCurrLogFileName() != "")
                {
                    File.AppendAllText(SysMsg.GetCurrLogFileName(), text);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 用系统默认文本编辑器来打开日志文件
        /// </summary>
        public static void LookLog()
        {
            try
            {
                if (File.Exists(SysMsg.GetCurrLogFileName()))
                {
                    Process.Start(SysMsg.GetCurrLogFileName());
                }
            }
            catch (Exception ep)
            {
                SysMsg.AddMsg(ep.Message);
            }
        }

        /// <summary>
        /// 删除超出日期范围的日志文件
        /// </summary>
        public static void DeleteOldFile()
        {
            try
            {
                String[] files = Directory.GetFiles(GetCurrLogDirectory(), "*.log");
                for (int i = 0; i < files.Length; i++)
                {
                    String t = Path.GetFileName(files[i]);
                    // The first eight characters of the name are read as year, month and day.
                    int year = Convert.ToInt16(Path.GetFileName(files[i]).Substring(0, 4));
                    int mon = Convert.ToInt16(Path.GetFileName(files[i]).Substring(4, 2));
                    int day = Convert.ToInt16(Path.GetFileName(files[i]).Substring(6, 2));
                    DateTime dTmp;
                    if (DateTime.TryParse(year + "-" + mon + "-" + day, out dTmp))
                    {
                        // Files more than 60 days old are deleted, as are names whose digits form
                        // no valid date, such as month 13. A name whose first eight characters are
                        // not digits throws instead, which ends the loop and logs the error.
                        if ((DateTime.Now - dTmp).TotalDays > 60)
                        {
                            File.Delete(files[i]);
                        }
                    }
                    else
                    {
                        File.Delete(files[i]);
                    }
                }
            }
            catch (Exception ep)
            {
                SysMsg.AddMsg(ep.Message);
            }
        }

        public static String GetLogFileList(int year, int month)
        {
            String r = "";
            // The year is padded to four digits and the month to two, so month 3 matches names
            // that start with the year followed by 03. The result is the matching names, without
            // the extension, joined by commas, or "" when none match.
            String[] files = Directory.GetFiles(GetCurrLogDirectory(), year.ToString("0000") + month.ToString("00") + "*.log");
            for (int i = 0; i < files.Length; i++)
            {
                if (i == 0)
                {
                    r += Path.GetFileNameWithoutExtension(files[i]);
                }
                else
                {
                    r = r + "," + Path.GetFileNameWithoutExtension(files[i]);
                }
            }
            return r;
        }

        /// <summary>
        /// Looks up the code in DicErrMsg. A code that is missing, or null, is caught and returns
        /// "".
        /// </summary>
        public static String GetErrMsgFromCode(String code)
        {
            String rval = "";
            try
            {
                rval = DicErrMsg[code];
            }
            catch
            { }

            return rval;
        }
    }
}
