/*
 * Status reply deserialized from JSON; Code selects the caller's branch and Upo carries the
 * receipt XML.
 */
namespace landalor
{
    public class StatusRequest
    {
        public int Code { get; set; }
        public string Description { get; set; }
        public string Details { get; set; }
        public string Upo { get; set; }
        public string Timestamp { get; set; }
    }
}
