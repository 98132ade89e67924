using System;

namespace velvoTix
{
    // SKELETON: to be filled in (issue 5)
    class VisitorsManage : ManageBase
    {
        public static string AddCacheData(MyHttpRequest req) { throw new NotImplementedException(); }
        public static int GetStayNumber() { throw new NotImplementedException(); }
        public static bool GetVisitorsinfo(ref JsonResult jr) { throw new NotImplementedException(); }
    }
}
