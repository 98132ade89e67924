using System;

namespace System.Net
{
    // SKELETON: to be filled in (issue 6)
    class wServerAPI
    {
        public static void ServerClearHeader() { throw new NotImplementedException(); }
        public static void ServerAddHeader(string name, string value) { throw new NotImplementedException(); }
    }
}
