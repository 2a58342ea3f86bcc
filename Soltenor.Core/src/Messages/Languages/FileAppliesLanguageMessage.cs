/*
 * No payload; a receiver learns only from the type itself.
 */
namespace Soltenor.Core.Messages.Languages
{
    public class FileAppliesLanguageMessage
    { }
}
