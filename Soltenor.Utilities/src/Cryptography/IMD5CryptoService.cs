/*
 * Hashes any object to either a 64-bit value or a byte array.
 */
namespace Soltenor.Utilities.Cryptography
{
    public interface IMD5CryptoService
    {
        ulong GetHashCode(object o);
        byte[] GetHashArray(object o);
    }
}
