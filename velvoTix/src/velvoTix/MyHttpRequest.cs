using System.Collections.Specialized;
using System.Web;

namespace velvoTix
{
    /// <summary>
    /// One request as the server hands it over: the query string, the body and the Cookie header.
    /// </summary>
    public class MyHttpRequest
    {
        private NameValueCollection query;

        public string Body { get; private set; }
        public MyHttpCookie Cookies { get; private set; }

        public MyHttpRequest(string querystring, string body, string cookie)
        {
            query = HttpUtility.ParseQueryString(querystring ?? "");
            Body = body ?? "";
            Cookies = new MyHttpCookie(cookie ?? "");
        }

        //查询参数，没有时为 null
        public string this[string name]
        {
            get { return query[name]; }
        }
    }
}
