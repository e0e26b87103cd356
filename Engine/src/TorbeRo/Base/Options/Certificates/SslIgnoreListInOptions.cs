/*
 * Keeps an XML file of certificates the user accepted, per host. Load reads the file, or starts
 * with an empty list. Contains matches the host case-insensitively and the thumbprint exactly. Add
 * appends a pair that is missing, and Save writes the whole list back to the file Load was given.
 * Use only instances that come from Load, because only Load sets the file name Save needs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;

namespace TorbeRo.Base.Options.Certificates
{
    /// <summary>
    /// Server certificates the user chose to trust although they failed validation, by host and thumbprint,
    /// kept in CertificateExceptions.xml.
    /// </summary>
    [XmlRoot("CertificateExceptions")]
    public class SslIgnoreListInOptions
    {
        /// <summary>
        /// Built once and shared, since making an XmlSerializer is costly.
        /// </summary>
        private static readonly XmlSerializer s_serializer = new XmlSerializer(typeof(SslIgnoreListInOptions));
        /// <summary>
        /// Private, so the serializer skips it; Load sets it and Save uses it.
        /// </summary>
        private string m_fileName;

        [XmlElement("Certificate")]
        public List<SslIgnoreItem> Items = new List<SslIgnoreItem>();

        public static SslIgnoreListInOptions Load(string fileName)
        {
            SslIgnoreListInOptions result = new SslIgnoreListInOptions();
            // A missing file gives an empty list, not an error.
            if (File.Exists(fileName))
            {
                try
                {
                    using (FileStream fs = File.OpenRead(fileName))
                        result = (SslIgnoreListInOptions)s_serializer.Deserialize(fs);
                }
                catch (InvalidOperationException ex)
                {
                    // Deserialize reports malformed XML as InvalidOperationException; the list
                    // then stays empty, and the next Save overwrites the file.
                    Log.Warn(String.Format("Failed to read certificate exceptions from '{0}'", fileName), ex);
                }
            }
            result.m_fileName = fileName;
            return result;
        }

        public bool Contains(string host, X509Certificate certificate)
        {
            // GetCertHashString gives the SHA-1 hash in uppercase hex, so stored thumbprints must
            // match that case exactly.
            string thumbprint = certificate.GetCertHashString();
            return Items.Exists(i => String.Equals(i.Host, host, StringComparison.OrdinalIgnoreCase) && i.Thumbprint == thumbprint);
        }

        public void Add(string host, X509Certificate certificate)
        {
            // Keeps host/thumbprint pairs unique; one host may still hold several thumbprints.
            if (!Contains(host, certificate))
                Items.Add(new SslIgnoreItem { Host = host, Thumbprint = certificate.GetCertHashString(), Subject = certificate.Subject });
        }

        public void Save()
        {
            // Creates the folder if needed; FileMode.Create then truncates any existing file.
            Directory.CreateDirectory(Path.GetDirectoryName(m_fileName));
            using (FileStream fs = new FileStream(m_fileName, FileMode.Create, FileAccess.Write, FileShare.Read))
                s_serializer.Serialize(fs, this);
        }
    }

    public class SslIgnoreItem
    {
        public string Host { get; set; }
        public string Thumbprint { get; set; }
        public string Subject { get; set; }
    }
}
