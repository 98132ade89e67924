/*
 * Full-screen display of how many people are staying. Once a second it rereads the big-screen
 * settings, picks a mode from the stay number and the two limits, and takes texts and colours from
 * the settings properties prefixed with that mode. Entering the st mode plays the configured sound
 * on a background thread. Errors during a tick are logged to SysMsg, and the next tick tries
 * again.
 */
using System;
using System.Drawing;
using System.IO;
using System.Media;
using System.Threading;
using System.Windows.Forms;

namespace velvoTix
{
    //大屏：每秒按停留人数显示 nm 正常 / am 拥挤 / st 停止
    class FormBigScreen : Form
    {
        private PictureBox picLogo = new PictureBox();
        private Label lblCompany = new Label();
        private Label lblStay = new Label();
        private Label lblInfo = new Label();
        private Label lblTime = new Label();
        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        /// <summary>
        /// Holds the mode shown on the previous tick. It starts empty, so if the first tick is
        /// already in st, the sound still plays.
        /// </summary>
        private string mode = "";
        /// <summary>
        /// Holds the logo file name last loaded, so the image is reread only when the setting
        /// changes.
        /// </summary>
        private string logo = "";

        public FormBigScreen()
        {
            Text = "Big screen";
            ClientSize = new Size(1024, 640);
            WindowState = FormWindowState.Maximized;

            Panel top = new Panel();
            top.Dock = DockStyle.Top;
            top.Height = 120;
            picLogo.Dock = DockStyle.Left;
            picLogo.Width = 200;
            picLogo.SizeMode = PictureBoxSizeMode.Zoom;
            lblCompany.Dock = DockStyle.Fill;
            lblCompany.TextAlign = ContentAlignment.MiddleLeft;
            lblCompany.Font = new Font(Font.FontFamily, 36);
            top.Controls.Add(lblCompany);
            top.Controls.Add(picLogo);

            lblTime.Dock = DockStyle.Bottom;
            lblTime.Height = 80;
            lblTime.Font = new Font(Font.FontFamily, 28);
            lblInfo.Dock = DockStyle.Bottom;
            lblInfo.Height = 140;
            lblInfo.Font = new Font(Font.FontFamily, 60, FontStyle.Bold);
            lblStay.Dock = DockStyle.Fill;
            lblStay.Font = new Font(Font.FontFamily, 96, FontStyle.Bold);
            lblTime.TextAlign = lblInfo.TextAlign = lblStay.TextAlign = ContentAlignment.MiddleCenter;

            Controls.Add(lblStay);
            Controls.Add(lblInfo);
            Controls.Add(lblTime);
            Controls.Add(top);

            timer.Interval = 1000;
            timer.Tick += (s, e) => ShowInfo();
            Load += (s, e) => { ShowInfo(); timer.Start(); };
            FormClosed += (s, e) => timer.Stop();
        }

        //停留人数达到 gn_staylimit 为 st，否则达到 gn_staycrowd 为 am，否则 nm；限值 0 不用
        internal static string GetMode(BigScreenInfo info)
        {
            // The stop limit is tested first, and a limit of 0 switches its check off. For
            // example, with staylimit 100 and staycrowd 80, a stay of 79 gives nm, 90 gives am and
            // 100 gives st.
            if (info.gn_staylimit > 0 && info.StayNumber >= info.gn_staylimit)
            {
                return "st";
            }
            if (info.gn_staycrowd > 0 && info.StayNumber >= info.gn_staycrowd)
            {
                return "am";
            }
            return "nm";
        }

        //取 <mode>_<name> 的设置值
        private static string GetModeValue(BigScreenInfo info, string m, string name)
        {
            // Builds a property name such as am_bkcolor and reads it by reflection. If the
            // property is missing, GetProperty returns null and the call throws; ShowInfo catches
            // and logs that.
            return (string)typeof(BigScreenInfo).GetProperty(m + "_" + name).GetValue(info);
        }

        private void ShowInfo()
        {
            try
            {
                JsonResult jr = new JsonResult();
                SettingBigScreen.GetSettingInfo(ref jr);
                BigScreenInfo info = (BigScreenInfo)jr.data;
                string m = GetMode(info);

                lblCompany.Text = info.gn_companyname;
                lblCompany.ForeColor = ColorTranslator.FromHtml(info.gn_companycolor);
                if (info.gn_logo != logo)
                {
                    logo = info.gn_logo;
                    string file = Form1.GetWebRoot() + "\\" + logo;
                    // The bytes are read into a MemoryStream so the Image does not keep the file
                    // open. A missing file clears the picture, and it is not retried until gn_logo
                    // changes.
                    picLogo.Image = logo != "" && File.Exists(file) ? Image.FromStream(new MemoryStream(File.ReadAllBytes(file))) : null;
                }
                lblStay.Text = GetModeValue(info, m, "stayname") + "  " + info.StayNumber;
                lblInfo.Text = GetModeValue(info, m, "infotext");
                lblTime.Text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                BackColor = ColorTranslator.FromHtml(GetModeValue(info, m, "bkcolor"));
                lblStay.ForeColor = ColorTranslator.FromHtml(GetModeValue(info, m, "staycolor"));
                lblInfo.ForeColor = ColorTranslator.FromHtml(GetModeValue(info, m, "infocolor"));
                lblTime.ForeColor = ColorTranslator.FromHtml(GetModeValue(info, m, "dtcolor"));

                // The sound plays only on the transition into st. mode is updated after this
                // check, and an exception earlier in the tick leaves it unchanged.
                if (m == "st" && mode != "st" && info.st_soundfile != "")
                {
                    PlaySound(Form1.GetWebRoot() + "\\" + info.st_soundfile, info.st_soundtimers);
                }
                mode = m;
            }
            catch (Exception ex)
            {
                SysMsg.AddMsg(ex.Message);
            }
        }

        //后台线程播放 times 次
        private static void PlaySound(string file, int times)
        {
            // PlaySync blocks, so it runs on its own thread to keep the UI timer responsive. A
            // times value of 0 or less plays nothing. IsBackground lets the process exit while a
            // sound is still playing.
            Thread thread = new Thread(() =>
            {
                try
                {
                    using (SoundPlayer player = new SoundPlayer(file))
                    {
                        for (int i = 0; i < times; i++)
                        {
                            player.PlaySync();
                        }
                    }
                }
                catch (Exception ex)
                {
                    SysMsg.AddMsg(ex.Message);
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
