/*
 * Wraps one AES provider whose key and IV stay fixed for the instance's life, and encrypts strings
 * to bytes and back. The parameterless constructor lets the provider generate a random key and IV.
 * GetAesInfo exposes that key and IV, so a peer can rebuild a matching service through the
 * key-taking constructor.
 */
using System.IO;
using System.Security.Cryptography;
using Soltenor.Server.Contracts.Contracts;

namespace Soltenor.Server.Contracts.CryptoServices
{
    public class AesCryptoService
    {
        private readonly AesCryptoServiceProvider _aesCryptoProvider;

        public AesCryptoService(byte[] key, byte[] IV)
        {
            _aesCryptoProvider = new AesCryptoServiceProvider { Key = key, IV = IV };
        }

        public AesCryptoService()
        {
            _aesCryptoProvider =
                new AesCryptoServiceProvider();
        }

        public byte[] Encrypt(string plainText)
        {
            var transform = _aesCryptoProvider.CreateEncryptor(
                _aesCryptoProvider.Key,
                _aesCryptoProvider.IV);

            using var ms = new MemoryStream();
            using (var cs = new CryptoStream(ms, transform, CryptoStreamMode.Write))
            {
                // Disposing the writer closes the CryptoStream, which writes the final padded
                // block. Only after that does ToArray hold the full ciphertext, and ToArray still
                // works on a closed MemoryStream.
                using (var sw = new StreamWriter(cs))
                {
                    sw.Write(plainText);
                }
                return ms.ToArray();
            }
        }

        public string Decrypt(byte[] cipherText)
        {
            var transform = _aesCryptoProvider.CreateDecryptor(
                _aesCryptoProvider.Key,
                _aesCryptoProvider.IV);

            using var ms = new MemoryStream(cipherText);
            using var cs = new CryptoStream(ms, transform, CryptoStreamMode.Read);
            using var sr = new StreamReader(cs);
            // Writer and reader both use default UTF-8, so Decrypt(Encrypt(s)) returns s when key
            // and IV match.
            return sr.ReadToEnd();
        }

        public AesInfo GetAesInfo()
        {
            return new AesInfo(_aesCryptoProvider.Key, _aesCryptoProvider.IV);
        }
    }
}
