/*
 * Holds the JSON status answer after deserialization; Code 200 makes Upo.SprawdzStatus save and
 * render the Upo XML.
 */
using System;

namespace landalor
{
    public class StatusRequest
    {
        public Int32 Code { get; set; }
        public String Description { get; set; }
        public String Details { get; set; }
        public String Timestamp { get; set; }
        public String Upo { get; set; }
    }
}
