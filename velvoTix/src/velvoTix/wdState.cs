/*
 * Static request flags, both false until some code sets them.
 */
namespace velvoTix
{
    //大屏窗口的显示、关闭通知，由 Form1 的定时器处理
    static class wdState
    {
        public static bool NeedShow;
        public static bool NeedClose;
    }
}
