// Stand-in for Standard.Licensing: a licence is an XML document (<License> with <Expiration>, <Customer>,
// <ProductFeatures> and a <Signature>); the signature is ECDSA (SHA-256) over the document without its
// <Signature> element, checked against the public key the caller gives. Written from RenveFen's callers only.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;

namespace Standard.Licensing
{
    public class License
    {
        private readonly XElement xmlData;

        private License(XElement xmlData)
        {
            this.xmlData = xmlData ?? throw new ArgumentNullException(nameof(xmlData));
        }

        /// <summary>Reads a licence from its XML text. Throws when the text is not a licence document.</summary>
        public static License Load(string xmlString)
        {
            if (string.IsNullOrWhiteSpace(xmlString)) throw new ArgumentException("No licence data.", nameof(xmlString));
            var element = XElement.Parse(xmlString, LoadOptions.None);
            if (element.Name.LocalName != "License") throw new FormatException("The data is not a licence document.");
            return new License(element);
        }

        public Guid Id => Guid.TryParse(GetTag("Id"), out var id) ? id : Guid.Empty;

        public int Quantity => int.TryParse(GetTag("Quantity"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var q) ? q : 0;

        /// <summary>Expiry moment of the licence; DateTime.MaxValue when the document names none.</summary>
        public DateTime Expiration
        {
            get
            {
                var text = GetTag("Expiration");
                if (string.IsNullOrWhiteSpace(text)) return DateTime.MaxValue;
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
            }
        }

        public Customer Customer => new Customer(xmlData.Element("Customer"));

        public LicenseAttributes ProductFeatures => new LicenseAttributes(xmlData.Element("ProductFeatures"), "Feature");

        public string Signature => GetTag("Signature");

        /// <summary>
        /// True only when the licence carries a signature made with the private key matching
        /// <paramref name="publicKey"/> (base64 SubjectPublicKeyInfo of an EC key) over the licence
        /// document without its Signature element. An unsigned, altered or foreign-signed licence gives false.
        /// </summary>
        public bool VerifySignature(string publicKey)
        {
            var signatureText = Signature;
            if (string.IsNullOrWhiteSpace(signatureText) || string.IsNullOrWhiteSpace(publicKey)) return false;

            AsymmetricKeyParameter key;
            byte[] signature;
            try
            {
                key = PublicKeyFactory.CreateKey(Convert.FromBase64String(publicKey));
                signature = Convert.FromBase64String(signatureText);
            }
            catch (Exception)
            {
                return false;
            }
            if (key.IsPrivate) return false;

            var signedDocument = new XElement(xmlData);
            signedDocument.Element("Signature")?.Remove();
            var data = Encoding.UTF8.GetBytes(signedDocument.ToString(SaveOptions.DisableFormatting));

            try
            {
                var verifier = SignerUtilities.GetSigner("SHA256withECDSA");
                verifier.Init(false, key);
                verifier.BlockUpdate(data, 0, data.Length);
                return verifier.VerifySignature(signature);
            }
            catch (Exception)
            {
                return false;
            }
        }

        private string GetTag(string name) => xmlData.Element(name)?.Value;

        public override string ToString() => xmlData.ToString();
    }

    public class Customer
    {
        private readonly XElement xmlData;

        internal Customer(XElement xmlData)
        {
            this.xmlData = xmlData;
        }

        public string Name => xmlData?.Element("Name")?.Value;

        public string Company => xmlData?.Element("Company")?.Value;

        public string Email => xmlData?.Element("Email")?.Value;
    }

    /// <summary>Named text values of a licence, e.g. its product features.</summary>
    public class LicenseAttributes
    {
        private readonly XElement xmlData;
        private readonly string childName;

        internal LicenseAttributes(XElement xmlData, string childName)
        {
            this.xmlData = xmlData;
            this.childName = childName;
        }

        public bool Contains(string key) => Find(key) != null;

        /// <summary>The value stored under <paramref name="key"/>; throws when the licence holds no such entry.</summary>
        public string Get(string key)
        {
            var element = Find(key);
            if (element == null) throw new System.Collections.Generic.KeyNotFoundException("The licence has no entry named '" + key + "'.");
            return element.Value;
        }

        private XElement Find(string key) =>
            xmlData?.Elements(childName).FirstOrDefault(e => string.Equals((string)e.Attribute("name"), key, StringComparison.Ordinal));
    }
}
