using System;
using System.ComponentModel.Composition;
using System.Security.Cryptography;
using Soltenor.Server.Contracts.Utilities;

namespace Soltenor.Utilities.Cryptography
{
    /// <see cref="IMD5CryptoService" /> implementation
    [Export(typeof(IMD5CryptoService))]
    internal class MD5CryptoService : IMD5CryptoService
    {
        /// <summary>
        /// The MD5 crypto service provider.
        /// </summary>
        private readonly MD5CryptoServiceProvider _provider;

        /// <summary>
        /// The locker object.
        /// </summary>
        private readonly object _lockObj = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="MD5CryptoService" /> class.
        /// </summary>
        public MD5CryptoService()
        {
            _provider = new MD5CryptoServiceProvider();
        }

        /// <inheritdoc />
        public ulong GetHashCode(object o)
        {
            // The first eight bytes of the 16-byte digest become the hash, in the machine's byte
            // order.
            return BitConverter.ToUInt64(GetHashArray(o), 0);
        }

        /// <inheritdoc />
        public byte[] GetHashArray(object o)
        {
            // One provider instance is shared, and ComputeHash on it must not run on two threads
            // at once.
            lock (_lockObj)
            {
                // Objects that serialize to the same JSON get the same hash.
                return _provider.ComputeHash(JsonUtility.Serialized(o));
            }
        }
    }
}
