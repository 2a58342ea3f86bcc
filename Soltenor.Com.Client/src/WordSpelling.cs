/*
 * Holds the static Descriptor that StartResponse's static constructor reads, and an extension
 * registration hook whose body is empty.
 */
namespace Soltenor.Com.Client
{
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static class WordSpelling
    {
        #region Static variables

        internal static readonly object Descriptor;

        #endregion

        #region Extension registration

        public static void RegisterAllExtensions(Google.ProtocolBuffers.ExtensionRegistry registry)
        {
        }

        #endregion
    }
}
