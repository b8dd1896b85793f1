/*
 * Holds one string constant, the INI key name for a form number.
 */
namespace Sybeno.ECRTestApplication.Defines
{
    internal struct IniTFRKey
    {
        public const string FORM_NUMBER = "FormNumber";
    }
}
