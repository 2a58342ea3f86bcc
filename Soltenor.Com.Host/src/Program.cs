using System;
using Soltenor.Com.Shmeme;

namespace Soltenor.Com.Host
{
    /// <summary>
    /// The Word host process. ComClient starts it with TypeForDispatch naming the service; this
    /// assembly is the entry assembly whose MEF exports ServerDispatcher serves.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            ServerDispatcher.Run();
        }
    }
}
