using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace EvroLor.Utils
{
    /// <summary>
    /// Encrypts the secrets the suite stores (passwords, client secrets, connection strings,
    /// SIDs) to Base64 text and back. AES-256 with a key derived from the suite's passphrase and
    /// a random IV in front of each cipher text, so the same text never encrypts the same way.
    /// An empty or missing text stays as it is (e.g. an SMTP password that was never set).
    /// </summary>
    public class Cryptor
    {
        private const string Passphrase = "EvroLor.Utils.Cryptor";
        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("EvroLor.Utils.Salt");
        private const int IvLength = 16;

        private readonly byte[] key;

        public Cryptor()
        {
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(Passphrase, Salt, 1000))
            {
                key = derive.GetBytes(32);
            }
        }

        /// <summary>
        /// Certificate check for the HTTPS connections to Exchange: a server certificate is taken
        /// only when the framework found no fault in it.
        /// </summary>
        public static bool CertificateValidationCallBack(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate,
            System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }

        public string Encrypt(string plainText)
        {
            if (string.IsNullOrEmpty(plainText))
            {
                return plainText;
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.GenerateIV();
                using (MemoryStream output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] data = Encoding.UTF8.GetBytes(plainText);
                        crypto.Write(data, 0, data.Length);
                    }
                    return Convert.ToBase64String(output.ToArray());
                }
            }
        }

        /// <summary>
        /// Throws FormatException or CryptographicException when the text was not made by
        /// Encrypt.
        /// </summary>
        public string Decrypt(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText))
            {
                return cipherText;
            }
            byte[] data = Convert.FromBase64String(cipherText);
            if (data.Length <= IvLength)
            {
                throw new CryptographicException("Cipher text too short");
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                byte[] iv = new byte[IvLength];
                Array.Copy(data, iv, IvLength);
                aes.IV = iv;
                using (MemoryStream input = new MemoryStream(data, IvLength, data.Length - IvLength))
                using (CryptoStream crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
                using (StreamReader reader = new StreamReader(crypto, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
