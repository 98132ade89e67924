/*
 * Starts the WinForms application by refusing to run a second copy, loading configuration,
 * pointing it at a local SQLite database file, creating the tables and default data used by the
 * manager classes, and then opening the main form. Some table-creation failures are passed to
 * SysMsg.AddMsg instead of stopping startup.
 */
using System;
using System.Windows.Forms;
using System.Data;

namespace velvoTix
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Another process counts as a running instance when its name matches but its Id
            // differs, so any executable with the same process name also blocks startup.
            System.Diagnostics.Process t = System.Diagnostics.Process.GetCurrentProcess();
            foreach (System.Diagnostics.Process tc in System.Diagnostics.Process.GetProcesses())
            {
                if (tc.Id != t.Id && tc.ProcessName == t.ProcessName)
                {
                    MessageBox.Show("多个实例在运行\r\nMultiple runs!");
                    return;
                }
            }
            Config.AppConfig = Config.LoadConfig();
            string failMsg = "";
            // Set after LoadConfig, so this file name replaces whatever the loaded configuration
            // held.
            Config.AppConfig.DatabaseFile = "kldatabase.db";
            SqliteHelper.CreateDB(Config.AppConfig.DatabaseFile, false);




            UserManage UserM = new UserManage();
            failMsg = UserM.CreateTable("");
            if (!string.IsNullOrEmpty(failMsg))
            {
                SysMsg.AddMsg(failMsg);
            }
            // Runs only after the user table has been created.
            failMsg = UserM.CreateDefaultData();
            if (!string.IsNullOrEmpty(failMsg))
            {
                SysMsg.AddMsg(failMsg);
            }
            failMsg = new ShopManage().CreateTable("");
            if (!string.IsNullOrEmpty(failMsg))
            {
                SysMsg.AddMsg(failMsg);
            }
            failMsg = new DevicesManage().CreateTable("");
            new EntranceManage().CreateTable("");
            new VisitorsManage().CreateTable("");
            new Setting().CreateTable("");
            ReportManege.CreateTableSumDayData();

            Config.GetSaveFilePath();
            Application.Run(new Form1());
        }

        /// <summary>
        /// Returns whether the current Windows identity is in the built-in Administrators role, and
        /// returns false if the query throws.
        /// </summary>
        public static bool IsAdministrator()
        {
            try
            {
                System.Security.Principal.WindowsIdentity current = System.Security.Principal.WindowsIdentity.GetCurrent();
                System.Security.Principal.WindowsPrincipal principal = new System.Security.Principal.WindowsPrincipal(current);
                return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
            }
            catch
            {
                return false;
            }
        }
    }
}
