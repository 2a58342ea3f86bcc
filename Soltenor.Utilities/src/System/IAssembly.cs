/*
 * Exposes assembly metadata: the version as an object, full and short version strings, the
 * company, and the entry location.
 */
using System;

namespace Soltenor.Utilities.System
{
    public interface IAssembly
    {
         Version Version { get; }
         string VersionString { get; }
         string ShortVersionString { get; }
         string Company { get; }
         string EntryLocation { get; }
    }
}
