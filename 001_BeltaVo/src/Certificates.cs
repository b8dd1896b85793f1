/*
 * Shows the standard selection dialog over the current user's personal certificates that are valid
 * now, and returns the single one chosen.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace BeltaVo
{
    class Certificates
    {
        public static X509Certificate2 WybierzCertyfikat()
        {
            X509Store store = new X509Store("My", StoreLocation.CurrentUser);
            store.Open(OpenFlags.OpenExistingOnly);
            X509Certificate2Collection itemCollection = X509Certificate2UI.SelectFromCollection(
                store.Certificates.Find(X509FindType.FindByTimeValid, DateTime.Now, false),
                "Wybór certyfikatu",
                "Wybierz certyfikat z listy poniżej",
                X509SelectionFlag.SingleSelection);
            store.Close();

           // A cancelled dialog leaves the collection empty, so this index throws an
           // ArgumentOutOfRangeException.
           return itemCollection[0];
        }
    }
}
