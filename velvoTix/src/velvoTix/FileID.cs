/*
 * Holds one file record as string fields that default to empty text, plus an integer count field,
 * with no behaviour of its own.
 */
using System.Web;

namespace velvoTix
{
    // 文件唯一ID
    public class FileID
    {
        public int num { get; set; }
        public string fileid { get; set; } = "";
        public string filename { get; set; } = "";
        public string thumbnail { get; set; } = "";
        public string desc { get; set; } = "";

        public string dtupload { get; set; } = "";
        public string version { get; set; } = "";
    }
}
