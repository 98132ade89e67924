/*
 * Parses a cookie header string into a name-value collection, lets callers set or remove entries,
 * and rebuilds a semicolon-joined header string from them. The constructor fills the collection
 * once, later calls change it, and GetCookiesString reads it in the collection's order.
 */
using System;
using System.Web;
using System.Collections.Specialized;
using System.Text;

namespace velvoTix
{
    public class MyHttpCookie : NameValueCollection
    {
        /// <summary>
        /// 构造函数，传入CooKie字符串，使用;分割多个cookie
        /// </summary>
        /// <param name="cookiestring"></param>
        public MyHttpCookie(string cookiestring)
        {
            foreach (string pair in cookiestring.Split(';'))
            {
                var pairArray = pair.Split('=');
                // Pieces that do not split into exactly two parts, such as "a" or "a=b=c", are
                // skipped.
                if (pairArray.Length == 2)
                {
                    var encoding = Encoding.UTF8;
                    var key = HttpUtility.UrlDecode(pairArray[0], encoding).Trim();
                    var value = HttpUtility.UrlDecode(pairArray[1], encoding).Trim();
                    // Add keeps repeated names, so "x=1; x=2" stores both values under one key.
                    this.Add(key, value);
                }
            }
        }
        /// <summary>
        /// 删除一个cookie
        /// </summary>
        /// <param name="name"></param>
        public void RemoveCookie(string name)
        {
            var count = this.Count;
            for (var i = 0; i < count; i++)
            {
                Remove(name);
            }
        }

        /// <summary>
        /// 添加一个cookie
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public void SetCookie(string name, string value)
        {
            // The indexer replaces every value stored under the name.
            this[name] = value;
        }

        /// <summary>
        /// 返回字符串形式，符合http头信息要求的cookies
        /// </summary>
        /// <returns></returns>
        public string GetCookiesString()
        {
            StringBuilder strBuilder = new StringBuilder();
            for (var j = 0; j < this.Count; j++)
            {
                // Keys and values are written without re-encoding, so "a=1; b=2" comes back as
                // "a=1;b=2".
                string kv = string.Format("{0}={1}", GetKey(j), this[j]);
                if (strBuilder.Length > 0)
                {
                    strBuilder.Append(";");
                }
                strBuilder.Append(kv);
            }
            return strBuilder.ToString();
        }
    }
};
