/*
 * Keeps error states per file in a ulong-keyed map that can be loaded and unloaded, and changes a
 * state through either a comment or an ignore flag.
 */
using System.Collections.Generic;

namespace Soltenor.Core.Checking.Errors
{
 
  public interface IErrorStateService
  {
    void Load(string file, Dictionary<ulong, ErrorStateInfo> states);
    void Unload();
    Dictionary<ulong, ErrorStateInfo> GetInfo(string file);
    void ChangeState(ErrorState state, string comment);
    void ChangeState(ErrorState state, bool isIgnored);
    ErrorStateInfo GetInfo(ErrorState state);
  }
}
