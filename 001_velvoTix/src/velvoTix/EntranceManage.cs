using System;

namespace velvoTix
{
    // SKELETON: to be filled in (issue 5)
    class EntranceManage : ManageBase
    {
        public static bool AddEntrance(string entrancename, string shopid, ref JsonResult jr) { throw new NotImplementedException(); }
        public static bool DelEntrance(string entranceid, ref JsonResult jr) { throw new NotImplementedException(); }
        public static bool GetEntranceList(string shopid, ref JsonResult jr) { throw new NotImplementedException(); }
    }
}
