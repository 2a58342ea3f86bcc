/*
 * Two message types: one with no data, one carrying an auto-save enabled flag.
 */
namespace Soltenor.Core.Messages.Options
{
    public class AutoSaveIntervalElapsedMessage
    {
    }

    public class AutoSaveChangedMessage
    {
        public bool AutoSaveEnabled { get; set; }
    }
}
