/*
 * Contract for a rule that yields file entries as a sequence of strings.
 */
using System.Collections;
using System.Collections.Generic;
using Soltenor.Plugin.Services;

namespace Soltenor.Plugin.Rules
{
    public interface IFilesRule
    {
        IEnumerable<string> GetFiles();
    }
}
