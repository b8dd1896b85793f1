/*
 * Holds one encrypted upload part with its MD5, name and length.
 */
namespace BeltaVo
{
    class AES256
    {
        public byte[] fileAES256 { get; set; }
        public string MD5 { get; set; }
        public string fileName { get; set; }
        public string fileSize { get; set; }
    }
}
