/*
 * Encrypts and decrypts byte arrays with RSA, loading the key from an XML key string on each call;
 * false selects PKCS#1 v1.5 padding, not OAEP.
 */
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;

namespace Soltenor.Server.Contracts.CryptoServices
{
    public class RsaCryptoService
    {
        [ExcludeFromCodeCoverage]
        public byte[] Encrypt(byte[] plainText, string rsaKeyInfo)
        {
            using var rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(rsaKeyInfo);
            return rsa.Encrypt(plainText, false);
        }

        /// <summary>
        /// The XML string must include the private key parameters.
        /// </summary>
        public byte[] Decrypt(byte[] cipherText, string rsaKeyInfo)
        {
            using var rsa = new RSACryptoServiceProvider();
            rsa.FromXmlString(rsaKeyInfo);
            return rsa.Decrypt(cipherText, false);
        }
    }
}
