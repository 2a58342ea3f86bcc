/*
 * Stores the main and affix file paths of a Hunspell dictionary, both lowercased on construction.
 */
namespace Soltenor.Spelling.Domain
{
    public class HunspellDictionaryPath
    {
        public string Main { get; private set; }
        public string Affixes { get; private set; }

        public HunspellDictionaryPath(string main, string affixes)
        {
            // A null path throws here because ToLower is called on it directly.
            Main = main.ToLower();
            Affixes = affixes.ToLower();
        }
    }
}
