using System;
using EvroLor.Utils;
using Xunit;

namespace QuavaTor.Tests
{
    public class CryptorTests
    {
        [Fact]
        public void StoredSecretDecryptsToTheOriginal()
        {
            var secret = "Server=127.0.0.1,1433;Password=Gehe1m!äö";
            var stored = new Cryptor().Encrypt(secret);

            Assert.NotEqual(secret, stored);
            // Two encryptions of the same text differ, yet each decrypts to the original.
            Assert.NotEqual(stored, new Cryptor().Encrypt(secret));
            Assert.Equal(secret, new Cryptor().Decrypt(stored));
        }

        [Fact]
        public void UnsetSecretStaysEmptyAndForeignTextIsRefused()
        {
            var cryptor = new Cryptor();
            // Empty stays empty in both directions.
            Assert.Equal("", cryptor.Encrypt(""));
            Assert.Equal("", cryptor.Decrypt(""));

            // Cut by one byte, the cipher text no longer fills its last block.
            var stored = Convert.FromBase64String(cryptor.Encrypt("Passwort"));
            Array.Resize(ref stored, stored.Length - 1);
            Assert.ThrowsAny<Exception>(() => cryptor.Decrypt(Convert.ToBase64String(stored)));
            // Text that is not Base64 fails with FormatException before any decryption.
            Assert.Throws<FormatException>(() => cryptor.Decrypt("kein Base64!"));
        }
    }
}
