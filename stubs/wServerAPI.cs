// Stand-in for the web server that the program embeds (issue 6 fills in the serving part).
using System;
using System.Collections.Generic;

namespace System.Net
{
    class wServerAPI
    {
        //本次应答要加的 header
        internal static List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

        public static void ServerClearHeader()
        {
            headers.Clear();
        }

        public static void ServerAddHeader(string name, string value)
        {
            headers.Add(new KeyValuePair<string, string>(name, value));
        }
    }
}
