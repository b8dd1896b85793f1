using System;
using System.Globalization;

namespace ECRTestApplication
{
    /// <summary>
    /// Text conversions for the transaction record.
    /// </summary>
    class Operacje_na_znakach
    {
        /// <summary>
        /// The PED's date-time (yyyyMMddHHmmss) as a readable date and time; other text comes back unchanged.
        /// </summary>
        public string dataczas(string DataCzas)
        {
            DateTime wynik;
            if (DateTime.TryParseExact(DataCzas, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out wynik))
                return wynik.ToString("yyyy-MM-dd HH:mm:ss");
            return DataCzas;
        }
    }
}
