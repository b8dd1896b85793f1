/*
 * JSON body that closes an upload: the reference number and the uploaded blob names.
 */
using System.Collections.Generic;

namespace BeltaVo
{
    class FinishUploadObject
    {
        public string ReferenceNumber { get; set; }
        public List<string> AzureBlobNameList { get; set; } = new List<string>();
    }
}
