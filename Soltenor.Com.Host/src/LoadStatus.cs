/*
 * Lists three load states, telling a failed load apart from one that is simply not loaded.
 */
namespace Soltenor.Com.Host
{
    internal enum LoadStatus
    {
        Loaded,
        NotLoaded,
        LoadFailed,
    }
}
