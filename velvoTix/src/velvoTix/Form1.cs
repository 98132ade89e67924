/*
 * Main window. On Load it registers the four request paths on wServerAPI, starts the server on the
 * configured port with a language-specific web root, and shows the report address. A 500 ms timer
 * then moves queued SysMsg text into the log box and acts on the wdState flags to open or close
 * the big screen. Closing the window stops the server.
 */
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace velvoTix
{
    //主窗口：启动 web 服务，显示报表地址和日志，打开/关闭大屏
    public class Form1 : Form
    {
        private TextBox txtUrl = new TextBox();
        private TextBox txtLog = new TextBox();
        private Button btnNetConfig = new Button();
        private Timer timer = new Timer();
        private FormBigScreen bigScreen;

        public Form1()
        {
            Text = "velvoTix";
            ClientSize = new Size(720, 460);

            txtUrl.Dock = DockStyle.Top;
            txtUrl.ReadOnly = true;
            btnNetConfig.Dock = DockStyle.Bottom;
            btnNetConfig.Height = 32;
            btnNetConfig.Text = "Device network config";
            btnNetConfig.Click += (s, e) => new SDNetConfig.FormNetConfig().Show();
            txtLog.Dock = DockStyle.Fill;
            txtLog.Multiline = true;
            txtLog.ReadOnly = true;
            txtLog.ScrollBars = ScrollBars.Vertical;
            // The Fill control is added first, so the Top and Bottom controls added after it take
            // their edges and the log gets the remaining space.
            Controls.Add(txtLog);
            Controls.Add(btnNetConfig);
            Controls.Add(txtUrl);

            timer.Interval = 500;
            timer.Tick += timer_Tick;
            Load += Form1_Load;
            FormClosed += (s, e) => wServerAPI.ServerStop();
        }

        //网站根目录，按语言选择，同 ReportManege.DoExportExce
        internal static string GetWebRoot()
        {
            // Language 3 selects wdata_tw and 1 selects wdata_en; any other value, 2 included,
            // falls back to wdata_cn. For example, Language 1 gives the save path followed by
            // \wdata_en.
            string root = "wdata_cn";
            if (Config.AppConfig.Language == 3)
            {
                root = "wdata_tw";
            }
            else if (Config.AppConfig.Language == 1)
            {
                root = "wdata_en";
            }
            return Config.GetSaveFilePath() + "\\" + root;
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            wServerAPI.ServerAddHandler("/ajax", AjaxProcess.ReqHandler);
            wServerAPI.ServerAddHandler("/dataport", AjaxProcess.VisitorsHandler);
            wServerAPI.ServerAddHandler("/upload", AjaxProcess.UploadHandler);
            wServerAPI.ServerAddHandler("/uploadsound", AjaxProcess.UploadsoundHandler);
            try
            {
                wServerAPI.ServerStart(Config.AppConfig.ServerPort, GetWebRoot());
            }
            catch (Exception ex)
            {
                SysMsg.AddMsg(ex.Message);
            }
            txtUrl.Text = string.Format("Report Url: http://{0}:{1}", Config.AppConfig.GetLocalIP(), Config.AppConfig.ServerPort);
            timer.Start();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            string msg = SysMsg.GetMutMsg();
            if (msg != "")
            {
                txtLog.AppendText(msg);
            }
            if (wdState.NeedShow)
            {
                // Each flag is cleared before acting, so one request opens or closes the screen
                // only once. A screen the user closed is disposed and gets rebuilt.
                wdState.NeedShow = false;
                if (bigScreen == null || bigScreen.IsDisposed)
                {
                    bigScreen = new FormBigScreen();
                }
                bigScreen.Show();
            }
            if (wdState.NeedClose)
            {
                wdState.NeedClose = false;
                if (bigScreen != null)
                {
                    bigScreen.Close();
                    bigScreen = null;
                }
            }
        }
    }
}
