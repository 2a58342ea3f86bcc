/*
 * Three severity levels; Info, listed first, is the default value.
 */
namespace Soltenor.Server.Contracts.Contracts.Results
{
  public enum UserMessageSeverity
  {
    Info,
    Warning,
    Error
  }
}
