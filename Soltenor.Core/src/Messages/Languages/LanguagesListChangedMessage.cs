/*
 * Empty type; nothing is carried beyond the type itself.
 */
namespace Soltenor.Core.Messages.Languages
{
    public class LanguagesListChangedMessage
    {
    }
}
