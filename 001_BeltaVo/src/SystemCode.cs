/*
 * Holds the values written into the FormCode element and its attributes.
 */
namespace BeltaVo
{
    class SystemCode
    {
        public string Code { get; set; }
        public string Value { get; set; }
        public string SchemaVersion { get; set; }

        public SystemCode(){ }

}
}
