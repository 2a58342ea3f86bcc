/*
 * Declares spelling operations that each take one message and return one; Start, Stop and Close
 * exchange None messages.
 */
using Soltenor.Com.Shmeme;

namespace Soltenor.Com.Host
{
    public interface IWordSpellingService
    {
        CheckResponse CheckWord(CheckRequest checkRequest);
        StartResponse Start(None none);
        None Stop(None none);
        None Close(None none);
        CheckResponse GetSuggestions(CheckRequest checkRequest);
    }
}
