// Stand-in for the Microsoft.Xades library, which no package registry serves: only the types and members
// that BeltaVo's ElectronicSignature calls. It makes a real enveloped XAdES-BES signature: the
// QualifyingProperties that the caller fills go into an Object of the signature, and their SignedProperties
// are referenced from SignedInfo, so the signature covers them and SignedXml.CheckSignature verifies it.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace Microsoft.Xades
{
    public class XadesSignedXml : SignedXml
    {
        public const string XadesNamespaceUri = "http://uri.etsi.org/01903/v1.3.2#";
        const string SignedPropertiesType = "http://uri.etsi.org/01903#SignedProperties";

        XmlElement qualifyingProperties;

        public XadesSignedXml(XmlDocument document) : base(document) { }

        /// <summary>Id given to the SignatureValue element in GetXml.</summary>
        public string SignatureValueId { get; set; }

        /// <summary>
        /// Adds the qualifying properties as an Object of the signature and a reference to their
        /// SignedProperties. They are built inside a Signature and Object element, so that they are
        /// canonicalised while signing in the namespace context they have in the signed document.
        /// </summary>
        public void AddXadesObject(XadesObject xadesObject)
        {
            var holder = new XmlDocument { PreserveWhitespace = true };
            var signature = holder.CreateElement("Signature", XmlDsigNamespaceUrl);
            var objectElement = holder.CreateElement("Object", XmlDsigNamespaceUrl);
            holder.AppendChild(signature).AppendChild(objectElement);
            qualifyingProperties = xadesObject.QualifyingProperties.GetXml(holder);
            objectElement.AppendChild(qualifyingProperties);

            AddObject(new DataObject { Id = xadesObject.Id, Data = objectElement.ChildNodes });
            var reference = new Reference("#" + QualifyingProperties.SignedPropertiesId) { Type = SignedPropertiesType };
            reference.AddTransform(new XmlDsigC14NTransform());
            AddReference(reference);
        }

        public override XmlElement GetIdElement(XmlDocument document, string idValue)
        {
            var element = base.GetIdElement(document, idValue);
            if (element == null && qualifyingProperties != null)
                element = qualifyingProperties.SelectSingleNode("//*[@Id='" + idValue + "']") as XmlElement;
            return element;
        }

        public new XmlElement GetXml()
        {
            var xml = base.GetXml();
            if (SignatureValueId != null)
            {
                var value = (XmlElement)xml.GetElementsByTagName("SignatureValue", XmlDsigNamespaceUrl)[0];
                value.SetAttribute("Id", SignatureValueId);
            }
            return xml;
        }
    }

    public class XadesObject
    {
        public string Id { get; set; }
        public QualifyingProperties QualifyingProperties { get; } = new QualifyingProperties();
    }

    public class QualifyingProperties
    {
        public const string SignedPropertiesId = "SignedProperties";

        public string Target { get; set; }
        public SignedProperties SignedProperties { get; } = new SignedProperties();
        public UnsignedProperties UnsignedProperties { get; } = new UnsignedProperties();

        internal XmlElement GetXml(XmlDocument document)
        {
            var x = new Writer(document);
            var root = x.Xades("QualifyingProperties");
            // The prefixes are declared explicitly, so they stay the same in every copy of the element.
            root.SetAttribute("xmlns:xades", XadesSignedXml.XadesNamespaceUri);
            root.SetAttribute("xmlns:ds", SignedXml.XmlDsigNamespaceUrl);
            root.SetAttribute("Target", Target);

            var signed = x.Add(root, x.Xades("SignedProperties"));
            signed.SetAttribute("Id", SignedPropertiesId);
            var signatureProperties = x.Add(signed, x.Xades("SignedSignatureProperties"));
            SignedProperties.SignedSignatureProperties.Write(x, signatureProperties);
            var dataProperties = x.Add(signed, x.Xades("SignedDataObjectProperties"));
            foreach (var format in SignedProperties.SignedDataObjectProperties.DataObjectFormatCollection)
                format.Write(x, dataProperties);
            x.Add(x.Add(root, x.Xades("UnsignedProperties")), x.Xades("UnsignedSignatureProperties"));
            return root;
        }
    }

    public class SignedProperties
    {
        public SignedSignatureProperties SignedSignatureProperties { get; } = new SignedSignatureProperties();
        public SignedDataObjectProperties SignedDataObjectProperties { get; } = new SignedDataObjectProperties();
    }

    public class UnsignedProperties
    {
        public UnsignedSignatureProperties UnsignedSignatureProperties { get; } = new UnsignedSignatureProperties();
    }

    /// <summary>
    /// Empty in this stub, and GetXml always writes an empty UnsignedSignatureProperties element;
    /// in Microsoft.Xades this class carries the unsigned signature properties, such as
    /// counter-signatures and signature time stamps, and they are written out.
    /// </summary>
    public class UnsignedSignatureProperties { }

    public class SignedSignatureProperties
    {
        public DateTime SigningTime { get; set; }
        public SigningCertificate SigningCertificate { get; } = new SigningCertificate();
        public SignaturePolicyIdentifier SignaturePolicyIdentifier { get; } = new SignaturePolicyIdentifier();

        internal void Write(Writer x, XmlElement parent)
        {
            x.Add(parent, x.Xades("SigningTime", XmlConvert.ToString(SigningTime, XmlDateTimeSerializationMode.Local)));
            var certificates = x.Add(parent, x.Xades("SigningCertificate"));
            foreach (var cert in SigningCertificate.CertCollection)
            {
                var c = x.Add(certificates, x.Xades("Cert"));
                var digest = x.Add(c, x.Xades("CertDigest"));
                x.Add(digest, x.Ds("DigestMethod")).SetAttribute("Algorithm", cert.CertDigest.DigestMethod.Algorithm);
                x.Add(digest, x.Ds("DigestValue", Convert.ToBase64String(cert.CertDigest.DigestValue)));
                var issuer = x.Add(c, x.Xades("IssuerSerial"));
                x.Add(issuer, x.Ds("X509IssuerName", cert.IssuerSerial.X509IssuerName));
                x.Add(issuer, x.Ds("X509SerialNumber", cert.IssuerSerial.X509SerialNumber));
            }
            var policy = x.Add(parent, x.Xades("SignaturePolicyIdentifier"));
            if (SignaturePolicyIdentifier.SignaturePolicyImplied)
                x.Add(policy, x.Xades("SignaturePolicyImplied"));
        }
    }

    public class SigningCertificate
    {
        public List<Cert> CertCollection { get; } = new List<Cert>();
    }

    /// <summary>
    /// This stub holds only SignaturePolicyImplied, so when it is false the
    /// SignaturePolicyIdentifier element is written empty; in Microsoft.Xades the class also
    /// carries an explicit SignaturePolicyId to write in that case.
    /// </summary>
    public class SignaturePolicyIdentifier
    {
        public bool SignaturePolicyImplied { get; set; }
    }

    public class Cert
    {
        public IssuerSerial IssuerSerial { get; } = new IssuerSerial();
        public CertDigest CertDigest { get; } = new CertDigest();
    }

    public class IssuerSerial
    {
        public string X509IssuerName { get; set; }
        public string X509SerialNumber { get; set; }
    }

    public class CertDigest
    {
        public DigestMethod DigestMethod { get; } = new DigestMethod();
        public byte[] DigestValue { get; set; }
    }

    public class DigestMethod
    {
        public string Algorithm { get; set; }
    }

    public class SignedDataObjectProperties
    {
        public List<DataObjectFormat> DataObjectFormatCollection { get; } = new List<DataObjectFormat>();
    }

    public class DataObjectFormat
    {
        public string Description { get; set; }
        public string MimeType { get; set; }
        public string ObjectReferenceAttribute { get; set; }

        internal void Write(Writer x, XmlElement parent)
        {
            var format = x.Add(parent, x.Xades("DataObjectFormat"));
            format.SetAttribute("ObjectReference", ObjectReferenceAttribute);
            x.Add(format, x.Xades("Description", Description));
            x.Add(format, x.Xades("MimeType", MimeType));
        }
    }

    /// <summary>Creates the xades: and ds: elements of the qualifying properties.</summary>
    internal class Writer
    {
        readonly XmlDocument document;
        public Writer(XmlDocument document) { this.document = document; }

        public XmlElement Xades(string name, string text = null) => Text(document.CreateElement("xades", name, XadesSignedXml.XadesNamespaceUri), text);
        public XmlElement Ds(string name, string text = null) => Text(document.CreateElement("ds", name, SignedXml.XmlDsigNamespaceUrl), text);
        public XmlElement Add(XmlElement parent, XmlElement child) => (XmlElement)parent.AppendChild(child);

        static XmlElement Text(XmlElement element, string text)
        {
            if (text != null) element.InnerText = text;
            return element;
        }
    }
}
