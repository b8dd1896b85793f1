/*
 * Builds an enveloped XAdES signature over a whole XML document with a certificate the user picks.
 * PodpiszXml fixes the order: AddReference copies the input and creates the XadesSignedXml,
 * addCertificate chooses and chain-checks the certificate and sets the signing key and KeyInfo,
 * addXades attaches the signed properties, and Sign computes the signature and appends it to the
 * copy. The steps share state through fields, so addCertificate or addXades called before
 * AddReference meet a null xadesSignedXml. A new document is returned, and the input is only read.
 */
using Microsoft.Xades;
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Windows.Forms;
using System.Xml;

namespace BeltaVo
{
    class ElectronicSignature
    {
        // Informacja o właściwościach certyfikatu
        private X509Certificate2 Certificate;
        private X509Chain Chain;

        XadesSignedXml xadesSignedXml;

        //Certyfikaty na danym komputerze
        X509Certificate2Collection certificates;


        //Info o certyfikacie na którym wystawiony jest podpis
        string certificateInfoIssued;
        string certificateInfoIssuer;
        public ElectronicSignature()
        {
            certificates = XadesNetLib.Utils.Certificates.CertificatesHelper.GetCertificatesFrom(XadesNetLib.Utils.Certificates.CertificateStore.My);
        }

        public XmlDocument PodpiszXml(XmlDocument xmlToSign)
        {
            AddReference(xmlToSign);
            addCertificate();
            addXades();
            return Sign();
        }

        /// <summary>
        /// Any exception while building the properties is caught and dropped, so Sign still runs,
        /// for example when Certificate was reset to null.
        /// </summary>
        public void addXades()
        {

            try
            {
                // The XAdES target points at the signature through its id.
                xadesSignedXml.Signature.Id = signatureId;

                // Utwórz signed properties
                XadesObject xadesObject = new XadesObject();
                xadesObject.Id = "XadesObject";
                xadesObject.QualifyingProperties.Target = "#" + signatureId;

                AddSignedSignatureProperties(
                    xadesObject.QualifyingProperties.SignedProperties.SignedSignatureProperties,
                    xadesObject.QualifyingProperties.SignedProperties.SignedDataObjectProperties,
                    xadesObject.QualifyingProperties.UnsignedProperties.UnsignedSignatureProperties
                    );

                // objekt Xades do signedXml
                xadesSignedXml.AddXadesObject(xadesObject);

            }
            catch (Exception ex)
            { }
        }

        string issuerSerial;
        string issuerName;
        string digestMethod;
        string digestValue;
        /// <summary>
        /// Used both as Signature.Id and, with a leading "#", as the Target, so the two always
        /// agree.
        /// </summary>
        string signatureId = "Signature";

        /// <summary>
        /// The signing key, KeyInfo and issuer fields are set only when the chain builds; otherwise
        /// Certificate and Chain are reset to null and the signature gets no key or KeyInfo.
        /// </summary>
        public void addCertificate()
        {
            Certificate = Certificates.WybierzCertyfikat();
            

            if (Certificate != null)
            {
                // Konstruowanie łancucha certyfikatów
            
                Chain = new X509Chain();

                // RevocationMode NoCheck skips revocation lookups, so RevocationFlag does not
                // matter; NoFlag ignores no error, so an untrusted root makes Build return false.
                Chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EntireChain;
                Chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                Chain.ChainPolicy.UrlRetrievalTimeout = new TimeSpan(0, 0, 30);
                Chain.ChainPolicy.VerificationFlags = X509VerificationFlags.NoFlag;

                // Certyfikat zostanie zweryfikowany przy użyciu kombinacji 
                // flag stanu X509VerificationFlags w X509Chain.ChainPolicy.VerificationFlags i
                // wybranej metody X509RevocationMode, która określa sposób weryfikowania odwołania

                if (Chain.Build(Certificate))
                {
                    certificateInfoIssued = Certificate.SubjectName.Name;
                    certificateInfoIssuer = Certificate.IssuerName.Name;
                    issuerSerial = Certificate.SerialNumber;

                    AddCertificateInfoToSignature();
                    issuerName = Certificate.IssuerName.Name;
                    digestMethod = "http://www.w3.org/2000/09/xmldsig#sha1";
                    digestValue = Certificate.Thumbprint;

                }
                else
                {
                    Certificate = null;
                    Chain = null;
                }
            }

        }

        private void AddCertificateInfoToSignature()
        {

            // The private key must be exposed as RSACryptoServiceProvider, and another key type
            // fails this cast. KeyInfo then carries the full certificate and its bare RSA public
            // key.
            RSACryptoServiceProvider provider = (RSACryptoServiceProvider)Certificate.PrivateKey;

            xadesSignedXml.SigningKey = provider;

            // Struktura KeyInfo
            KeyInfo keyInfo = new KeyInfo();

            KeyInfoX509Data keyInfoX509Data = new KeyInfoX509Data(Certificate);

            // Dodawanie certyfikatu    
            keyInfo.AddClause(keyInfoX509Data);

            // Dodawanie klucza publicznego RSA
            keyInfo.AddClause(new RSAKeyValue(provider));

            xadesSignedXml.KeyInfo = keyInfo;

        }

        /*
         SignedSignatureProperties zawiera: 
	        SigningCertificate - element zawiera X509Data - informacje o certyfikacie 
			SigningTime - czas podpisywania definiowany jako data lokalna systemu na stacji podpisującej
			SignaturePolicyIdentifier - definicja polityki podpisu
		SignedDataObjectProperties zawiera informacje o dokumencie podlegającym podpisywaniu 
			DataObjectFormatCollection - czyli formaty plików np. w formacie MIME multipurpose internet mail extensions
         */
        private void AddSignedSignatureProperties(
                SignedSignatureProperties signedSignatureProperties,
                SignedDataObjectProperties signedDataObjectProperties,
                UnsignedSignatureProperties unsignedSignatureProperties)
        {
            // The signer is named by issuer name, serial number and the SHA-1 hash from
            // GetCertHash, matching the declared digest algorithm.
            Cert cert = new Cert();
            cert.IssuerSerial.X509IssuerName = Certificate.IssuerName.Name;
            cert.IssuerSerial.X509SerialNumber = Certificate.SerialNumber;
            cert.CertDigest.DigestMethod.Algorithm = "http://www.w3.org/2000/09/xmldsig#sha1";
            cert.CertDigest.DigestValue = Certificate.GetCertHash();

            signedSignatureProperties.SigningCertificate.CertCollection.Add(cert);

            // Formatting with "s" and parsing back drops fractions of a second, so 14:05:33.789
            // becomes 14:05:33, and it leaves the DateTime kind unspecified.
            signedSignatureProperties.SigningTime = DateTime.Parse(System.DateTime.Now.ToString("s"));
            // An implied policy writes no explicit policy identifier.
            signedSignatureProperties.SignaturePolicyIdentifier.SignaturePolicyImplied = true;

            DataObjectFormat dataObjectFormat = new DataObjectFormat();

            dataObjectFormat.Description = "";
            dataObjectFormat.MimeType = "text/xml";
            dataObjectFormat.ObjectReferenceAttribute = "Opis formatu dokumentu oraz jego pełna nazwa";
            signedDataObjectProperties.DataObjectFormatCollection.Add(dataObjectFormat);
        }

    
        /// <summary>
        /// Any failure becomes an ArgumentException without the original as its inner exception,
        /// which Program reports as a missing or invalid certificate.
        /// </summary>
        private XmlDocument Sign()
        {

            try
            {
                xadesSignedXml.ComputeSignature();
                xadesSignedXml.SignatureValueId = "SignatureValuedId";

                return ShowSignature();
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Nastąpił błąd podczas podpisywania dokumentu", "Błąd podpisu elektronicznego.");

            }
        }

        /// <summary>
        /// Appends the imported Signature element as the last child of the copy's root. It then
        /// reloads the root's OuterXml with PreserveWhitespace, which leaves out any XML
        /// declaration or nodes outside the root.
        /// </summary>
        private XmlDocument ShowSignature()
        {
            envelopedSignatureXmlDocument.DocumentElement.AppendChild(
                envelopedSignatureXmlDocument.ImportNode(
                    xadesSignedXml.GetXml(),
                    true));

            XmlElement mainDocumentNode = envelopedSignatureXmlDocument.DocumentElement;

            XmlDocument retVal = new XmlDocument
            {
                PreserveWhitespace = true
            };
            retVal.LoadXml(mainDocumentNode.OuterXml);

            return retVal;
        }


        /// <summary>
        /// The copy that receives the signature, created in AddReference and read in ShowSignature.
        /// </summary>
        XmlDocument envelopedSignatureXmlDocument;
 

        /// <summary>
        /// Must run first, because it creates the copy and the XadesSignedXml that every later step
        /// uses. PreserveWhitespace keeps whitespace as loaded, since a whitespace change after
        /// signing would break the digest.
        /// </summary>
        private void AddReference(XmlDocument xmlToSign)
        {
            Reference reference = new Reference();

            envelopedSignatureXmlDocument = new XmlDocument();
            envelopedSignatureXmlDocument.PreserveWhitespace = true;
            envelopedSignatureXmlDocument.LoadXml(xmlToSign.OuterXml);
            xadesSignedXml = new XadesSignedXml(envelopedSignatureXmlDocument);

            // Aby podpis obejmował cały dokument odwołanie pusty łańcuch
            reference.Uri = "";
            // Enveloped to specjalny rodzaj transformacji, określający że podpis należy
            // do dokumentu i musi być usunięty w celu weryfikacji podpisu.

            XmlDsigC14NTransform canon = new XmlDsigC14NTransform();
            // Transforms run in the order added: canonicalisation first, then removal of the
            // enveloped signature.
            reference.AddTransform(canon);

            XmlDsigEnvelopedSignatureTransform env =
                new XmlDsigEnvelopedSignatureTransform();
            reference.AddTransform(env);

            xadesSignedXml.AddReference(reference);

        }


    }
}
