/*
 * Carries a response envelope with a status code, a numeric result, a message, paging numbers and
 * any payload object as data.
 */
using System.Web;

namespace velvoTix
{
    public class JsonResult
    {
        // 属性
        public string code { get; set; } = "R_ERROR";
        /// <summary>
        /// Starts at -1 and is only changed by outside code; neither setter below touches it.
        /// </summary>
        public int result { get; set; } = -1;
        public string msg { get; set; } = "";
        public int currpage { get; set; }
        public int totalpage { get; set; }
        public object data { get; set; }

        // 方法
        public void SetOKCode()
        {
            code = "R_OK";
        }

        public void SetEroorCode()
        {
            code = "R_ERROR";
        }
    }
}
