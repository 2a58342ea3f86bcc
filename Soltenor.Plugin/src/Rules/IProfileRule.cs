/*
 * Contract for a rule that supplies a single profile string on request.
 */
using System;

namespace Soltenor.Plugin.Rules
{
    public interface IProfileRule
    {
        String GetProfile();
    }
}
