/*
 * Holds a public list of FileID entries, empty when constructed.
 */
using System.Collections.Generic;

namespace velvoTix
{
    public class FileList
    {
        public List<FileID> filelist = new List<FileID>();

        public FileList()
        {
        }
    }
}
