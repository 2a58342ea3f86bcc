/*
 * Kinds of server endpoint, numbered explicitly from zero to three.
 */
namespace Soltenor.Utilities.Network
{
    public enum ServerType
    {
        Original = 0,
        Mirror = 1,
        Gateway = 2,
        UniversalBackupServer = 3
    }
}
