// Stand-in for the counting device that SDNetConfig's dialog configures (not the real device).
// Listens on 127.0.0.1 at the port given on the command line; answers each frame
// (AA DevId Cmd Len Data Sum 55) with the same DevId and Cmd. Reads answer from its state, writes
// change it and print what was set.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

static class Program
{
    static string ver = "SD-CNT 1.0";
    static int pcIndex = 1;
    static TimeSpan clockOffset = TimeSpan.Zero;   // the clock runs on from the time last set
    static byte[] workTime = { 8, 0, 22, 0 };
    static int sumIn = 128, sumOut = 120;
    static List<byte[]> cache = new List<byte[]>();
    static byte[] testData = new byte[0];

    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 5000;
        DateTime t = DateTime.Now.AddHours(-1);
        for (int i = 0; i < 3; i++, t = t.AddMinutes(20))
            cache.Add(new byte[] { (byte)(t.Year - 2000), (byte)t.Month, (byte)t.Day, (byte)t.Hour, (byte)t.Minute, (byte)(10 + i), (byte)(9 + i) });
        TcpListener l = new TcpListener(IPAddress.Loopback, port);
        l.Start();
        Console.WriteLine("counter device on 127.0.0.1:" + port);
        while (true)
        {
            using (TcpClient c = l.AcceptTcpClient())
            {
                try { Serve(c.GetStream()); }
                catch (Exception ex) { Console.WriteLine("connection: " + ex.Message); }
            }
        }
    }

    static void Serve(NetworkStream ns)
    {
        byte[] h = new byte[4];
        while (Read(ns, h, 4))
        {
            byte[] rest = new byte[h[3] + 2];
            if (!Read(ns, rest, rest.Length))
                return;
            byte[] data = rest.Take(h[3]).ToArray();
            int sum = h[1] + h[2] + h[3] + data.Sum(b => b);
            if (h[0] != 0xAA || rest[rest.Length - 1] != 0x55 || (sum & 0xFF) != rest[rest.Length - 2])
            {
                Console.WriteLine("bad frame");
                return;
            }
            byte[] ret = Answer(h[1], h[2], data);
            byte[] f = new byte[] { 0xAA, h[1], h[2], (byte)ret.Length }.Concat(ret).ToArray();
            f = f.Concat(new byte[] { (byte)f.Skip(1).Sum(b => b), 0x55 }).ToArray();
            ns.Write(f, 0, f.Length);
        }
    }

    static bool Read(NetworkStream ns, byte[] buf, int len)
    {
        for (int n = 0, r; n < len; n += r)
            if ((r = ns.Read(buf, n, len - n)) <= 0)
                return false;
        return true;
    }

    static string Text(byte[] d, int from)
    {
        return Encoding.ASCII.GetString(d, from, d.Length - from).TrimEnd(' ');
    }

    static byte[] Answer(int dev, int cmd, byte[] d)
    {
        DateTime now = DateTime.Now + clockOffset;
        switch (cmd)
        {
            case 0xF0: return Encoding.ASCII.GetBytes(ver);
            case 0xF1:
                if (d.Length > 0 && d[0] != 0xFF) { pcIndex = d[0]; Console.WriteLine("PC index = " + pcIndex); }
                return new[] { (byte)pcIndex };
            case 0x22: return workTime;
            case 0x23:
                if (d.Length >= 6)
                {
                    clockOffset = new DateTime(2000 + d[0], d[1], d[2], d[3], d[4], d[5]) - DateTime.Now;
                    Console.WriteLine("clock = " + (DateTime.Now + clockOffset).ToString("yyyy-MM-dd HH:mm:ss"));
                    return new byte[0];
                }
                return new[] { (byte)(now.Year - 2000), (byte)now.Month, (byte)now.Day, (byte)now.Hour, (byte)now.Minute, (byte)now.Second };
            case 0x24: return new[] { (byte)(d.Length > 0 ? d[0] >> 4 : 0), (byte)(now.Year - 2000), (byte)now.Month, (byte)now.Day, (byte)now.Hour, (byte)now.Minute, (byte)now.Second };
            case 0x13: return BitConverter.GetBytes(sumIn).Concat(BitConverter.GetBytes(sumOut)).ToArray();
            case 0x12: sumIn = sumOut = 0; Console.WriteLine("sums of device " + dev + " cleared"); return new byte[0];
            case 0x39: return d.Length > 0 && d[0] < cache.Count ? cache[d[0]] : new byte[0];
            case 0x14: cache.Clear(); Console.WriteLine("cache cleared"); return new byte[0];
            case 0x38: testData = d; Console.WriteLine("test data = " + Text(d, 0)); return testData;
            case 0x37: return testData;
            case 0x35: Console.WriteLine(d.Length > 0 && d[0] == 0x11 ? "set mode on" : "set mode off"); return new byte[0];
            case 0x34: Console.WriteLine("network settings reset"); return new byte[0];
            case 0x25: Console.WriteLine("host IP[" + d[0] + "] = " + Text(d, 1)); return new byte[0];
            case 0x26: Console.WriteLine("page path[" + d[0] + "] = " + Text(d, 1)); return new byte[0];
            case 0x28: Console.WriteLine("model no = " + Text(d, 0)); return new byte[0];
            case 0x29: Console.WriteLine("user id = " + Encoding.ASCII.GetString(d, 0, 8).TrimEnd(' ') + ", password = " + Text(d, 8)); return new byte[0];
            case 0x31:
                Console.WriteLine(string.Format("net mode = {0}, protocol = {1}, DHCP = {2}, port = {3}", d[0] >> 4, d[0] & 15, d[1] >> 4, Text(d, 2)));
                return new byte[0];
            case 0x32: Console.WriteLine("WiFi name = " + Text(d, 0)); return new byte[0];
            case 0x33: Console.WriteLine("WiFi password = " + Text(d, 0)); return new byte[0];
            case 0xFE: Console.WriteLine("WiFi reset"); return new byte[0];
            case 0x40:
                if (d.Length >= 12)
                    Console.WriteLine(string.Format("IP = {0}, gateway = {1}, DNS = {2}", string.Join(".", d.Take(4)), string.Join(".", d.Skip(4).Take(4)), string.Join(".", d.Skip(8).Take(4))));
                else
                    Console.WriteLine("reboot");
                return new byte[0];
        }
        Console.WriteLine(string.Format("unknown command {0:X2}", cmd));
        return new byte[0];
    }
}
