/*
 * Checks the device-configuration library: the hex frames Command builds, how MessageBase parses
 * and rejects frames, and FormNetConfig talking to a loopback TCP peer. In FormExchange the peer
 * runs on a background thread and records each frame's command and data. It replies with a fixed
 * time to the 23 time read, never answers the 22 work-time read, and sends an empty reply to
 * everything else. That lets the test check how the form reads a reply, the order of its download
 * commands and its timeout.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SDNetConfig;
using Xunit;

namespace Tests
{
    public class SDNetConfigTests
    {
        [Fact]
        public void CommandFrames()
        {
            // Expected frames are compared as whole hex strings, so any change to field order,
            // padding or checksum breaks equality.
            Assert.Equal("AA00400CC0A80114C0A80101C0A801019D55", new Command().GetNotDHCPSet("192.168.1.20", "192.168.1.1", "192.168.1.1"));
            Command c = new Command();
            Assert.Equal("AA0023061805060E07096A55", c.SetTime(new DateTime(2024, 5, 6, 14, 7, 9)));
            Assert.Equal("AA0023002355", c.GetTime());
            Assert.Equal("AA00310811003830383020205A55", new Command().DownloadNetmode_pro(1, 1, 8080, false));
            Assert.Equal("AA0025100031302E302E302E35202020202020209555", new Command().DownloadSet_HostIp("10.0.0.5", 0));
        }

        [Fact]
        public void FromCmdString()
        {
            MessageBase m = new MessageBase();
            Assert.True(m.FromCmdString("AA0123061805060E07096B55"));
            Assert.Equal(1, m.DevId);
            Assert.Equal(0x23, m.Cmd);
            Assert.Equal("1805060E0709", m.Data);
            // A frame with no data parses to Data "" rather than null.
            Assert.True(m.FromCmdString("AA0023002355"));
            Assert.Equal("", m.Data);
            // head, tail, length (sum kept right), sum
            foreach (string bad in new[] { "AB0023061805060E07096A55", "AA0023061805060E07096A56", "AA0023051805060E07096955", "AA0023061805060E07096B55", "AA00" })
            {
                // Each malformed frame must fail both parsers: FromCmdString returns false and
                // DataFromString returns an empty string. The bad frame is passed as the message
                // to label a failure.
                Assert.False(new MessageBase().FromCmdString(bad), bad);
                Assert.Equal("", new Command().DataFromString(bad));
            }
        }

        [Fact]
        public void FormExchange()
        {
            // Port 0 lets the system pick a free port, which is then written into the form's
            // txtPort.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            List<string> got = new List<string>();
            // Sockets of unanswered requests are kept here so they stay open, leaving the form to
            // wait out its timeout instead of seeing the connection close.
            List<TcpClient> held = new List<TcpClient>();
            // 对端：记下每帧，时间读取答 yy MM dd HH mm ss，工作时间不答，其余空应答
            Thread peer = new Thread(() =>
            {
                // The loop runs until l.Stop() at the end makes AcceptTcpClient throw, which the
                // empty catch swallows. IsBackground keeps the thread from holding the process
                // open.
                try
                {
                    while (true)
                    {
                        TcpClient c = l.AcceptTcpClient();
                        NetworkStream s = c.GetStream();
                        byte[] buf = new byte[300];
                        // A single Read per connection is taken as the whole frame, up to 300
                        // bytes.
                        int n = s.Read(buf, 0, buf.Length);
                        MessageBase m = new MessageBase();
                        m.FromCmdString(BaseData.ByteToHexString(buf, 0, n, ""));
                        // Each entry is the command as two hex digits followed by the data, added
                        // under the same lock the assertions take.
                        lock (got) got.Add(m.Cmd.ToString("X2") + m.Data);
                        if (m.Cmd == 0x22) { held.Add(c); continue; }
                        // The reply reuses the parsed message, so its device id and command echo
                        // the request.
                        m.Data = m.Cmd == 0x23 ? "18050E0E0709" : "";
                        byte[] r = BaseData.HexStringToByte(m.GetCmdData());
                        s.Write(r, 0, r.Length);
                        c.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true };
            peer.Start();

            using (FormNetConfig f = new FormNetConfig())
            {
                f.txtPort.Text = ((IPEndPoint)l.LocalEndpoint).Port.ToString();
                f.ReadTime();
                // ReadTime stores the peer's reply in the static Paramert.CurrParamert, which is
                // read here.
                Assert.Equal(new DateTime(2024, 5, 14, 14, 7, 9), Paramert.CurrParamert.DeviceDatetTime);

                f.txtHost.Text = "10.0.0.5";
                f.chkDhcp.Checked = false;
                // DownloadNet sends one frame per connection, in the order checked below.
                f.DownloadNet();
                lock (got)
                {
                    // Skip(1) drops the 23 frame that ReadTime sent, and only the command bytes of
                    // the download sequence are compared.
                    Assert.Equal(new[] { "35", "25", "26", "28", "29", "31", "40", "32", "33", "35" }, got.Skip(1).Select(g => g.Substring(0, 2)));
                    Assert.Equal("250031302E302E302E3520202020202020", got[2]);
                }
                Assert.Contains("DownloadSet_HostIp send AA0025", f.txtLog.Text);

                DateTime t = DateTime.Now;
                f.ReadWorkTime();
                // The peer never answers 22, so the call lasts as long as the form's reply wait,
                // which must fall between 1.5 and 5 seconds.
                Assert.InRange((DateTime.Now - t).TotalSeconds, 1.5, 5);
                Assert.Contains("GetWorkTime send AA0022002255: no reply (timeout)", f.txtLog.Text);
            }
            l.Stop();
        }
    }
}
