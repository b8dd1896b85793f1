/*
 * Holds a reference number, a timeout in seconds and a list of files. Each file carries blob and
 * file names, a URL, a method string and key/value header pairs.
 */
using System.Collections.Generic;

namespace BeltaVo
{
    class InitUploadObject
    {
        public class FileList
        {
            public string BlobName { get; set; }
            public string FileName { get; set; }
            public string Url { get; set; }
            public string Method { get; set; }
            public List<Headers> HeaderList { get; set; }

            public class Headers
            {
                public string Key { get; set; }
                public string Value { get; set; }
            }
        }

        public string ReferenceNumber { get; set; }
        public int TimeoutInSec { get; set; }
        public List<FileList> RequestToUploadFileList { get; set; }
    }
}
