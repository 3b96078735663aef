using System;
using System.Security.Cryptography;
using System.Text;

namespace EvroLor.Utils
{
    /// <summary>
    /// Checks an RSA signature (SHA-256, PKCS#1 v1.5) of a text against the RSA key given as
    /// XML (RSAKeyValue), as the licence file carries them.
    /// </summary>
    public class EvrolorRSAVerifier
    {
        private readonly string xmlKey;

        public EvrolorRSAVerifier(string xmlKey)
        {
            this.xmlKey = xmlKey;
        }

        /// <summary>
        /// True when signature (Base64) is a valid signature of text; false for a wrong
        /// signature, a malformed one or a malformed key.
        /// </summary>
        public bool VerifyText(string text, string signature)
        {
            try
            {
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
                {
                    rsa.PersistKeyInCsp = false;
                    rsa.FromXmlString(xmlKey.Trim());
                    byte[] data = Encoding.UTF8.GetBytes(text);
                    byte[] sig = Convert.FromBase64String(signature.Trim());
                    return rsa.VerifyData(data, CryptoConfig.MapNameToOID("SHA256"), sig);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
