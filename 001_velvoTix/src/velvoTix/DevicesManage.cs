using System;

namespace velvoTix
{
    // SKELETON: to be filled in (issue 5)
    public class DeviceInfo
    {
    }

    class DevicesManage : ManageBase
    {
        public static bool EditDevice1(DeviceInfo info, ref JsonResult jr) { throw new NotImplementedException(); }
        public static bool EditDevice2(DeviceInfo info, ref JsonResult jr) { throw new NotImplementedException(); }
        public static bool DelDevice(string id, ref JsonResult jr) { throw new NotImplementedException(); }
        public static bool GetDeviceList(string keyword, string currpage, string pagesize, ref JsonResult jr) { throw new NotImplementedException(); }
        public static bool GetDeviceInfo(string devid, ref JsonResult jr) { throw new NotImplementedException(); }
        public static string DownParameter(MyHttpRequest req) { throw new NotImplementedException(); }
    }
}
