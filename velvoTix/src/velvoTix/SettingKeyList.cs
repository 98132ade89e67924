/*
 * Plain data holders: SettingKey carries one numbered key/value pair, and SettingKeyList wraps a
 * list of them.
 */
using System.Collections.Generic;

namespace velvoTix
{
    public class SettingKey
    {
        public int num { get; set; }
        public string KeyName { get; set; }

        public string KeyValue { get; set; }

    }

    public class SettingKeyList
    {
        public List<SettingKey> infolist = new List<SettingKey>();
    }
}
