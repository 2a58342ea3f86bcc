// Stand-in for DevExpress.XtraSpellChecker's dictionaries: SpellCheckerDictionaryBase, HunspellDictionary (a .dic/.aff
// pair, handing on to WeCantSpell.Hunspell), SpellCheckerCustomDictionary (a user's word list in a text file, one word
// a line, saved on each change) and DictionaryCollection.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using DevExpress.XtraSpellChecker.Native;
using WeCantSpell.Hunspell;

namespace DevExpress.XtraSpellChecker
{
    public abstract class SpellCheckerDictionaryBase
    {
        protected SpellCheckerDictionaryBase(string dictionaryPath, CultureInfo culture)
        {
            DictionaryPath = dictionaryPath;
            Culture = culture ?? CultureInfo.InvariantCulture;
        }

        protected string DictionaryPath { get; }
        protected CultureInfo Culture { get; }
        internal HashSet<char> Alphabet { get; } = new HashSet<char>();

        public bool Loaded { get; protected set; }

        public abstract void Load();

        /// <summary>The letters of the dictionary's language, read as text from the stream.</summary>
        public void FillAlphabetFromStream(Stream stream)
        {
            Alphabet.Clear();
            foreach (var letter in new StreamReader(stream, Encoding.UTF8).ReadToEnd())
            {
                Alphabet.Add(char.ToLower(letter, Culture));
            }
        }

        internal abstract bool Contains(string word);

        internal abstract IEnumerable<string> Suggest(string word, int timeout, int maxDistance);
    }

    public class HunspellDictionary : SpellCheckerDictionaryBase
    {
        private readonly string _affixPath;
        private WordList _words;

        public HunspellDictionary(string dictionaryPath, string affixPath, CultureInfo culture) : base(dictionaryPath, culture)
        {
            _affixPath = affixPath;
        }

        /// <summary>Reads the .dic and .aff files; a dictionary without words does not count as loaded.</summary>
        public override void Load()
        {
            Loaded = false;
            _words = WordList.CreateFromFiles(DictionaryPath, _affixPath);
            Loaded = _words.HasEntries;
        }

        internal override bool Contains(string word) => Loaded && _words.Check(word);

        internal override IEnumerable<string> Suggest(string word, int timeout, int maxDistance)
        {
            if (!Loaded) return Enumerable.Empty<string>();
            var limit = TimeSpan.FromMilliseconds(timeout);
            using (var cancel = new CancellationTokenSource(limit))
            {
                try
                {
                    return _words.Suggest(word, new QueryOptions { TimeLimitSuggestGlobal = limit }, cancel.Token).ToList();
                }
                catch (OperationCanceledException)
                {
                    return Enumerable.Empty<string>();
                }
            }
        }
    }

    public class SpellCheckerCustomDictionary : SpellCheckerDictionaryBase
    {
        private readonly List<string> _words = new List<string>();
        private HashSet<string> _index;
        private int _updates;
        private bool _caseSensitive = true;

        public SpellCheckerCustomDictionary(string dictionaryPath, CultureInfo culture) : base(dictionaryPath, culture) { }

        public bool CaseSensitive { get => _caseSensitive; set { _caseSensitive = value; _index = null; } }
        public Encoding Encoding { get; set; } = Encoding.UTF8;

        public int WordCount => _words.Count;
        public string this[int index] => _words[index];

        /// <summary>Reads the word list; a missing or empty file gives an empty dictionary.</summary>
        public override void Load()
        {
            _words.Clear();
            if (File.Exists(DictionaryPath))
            {
                _words.AddRange(File.ReadAllLines(DictionaryPath, Encoding).Select(w => w.Trim()).Where(w => w.Length > 0));
            }
            _index = null;
            Loaded = true;
        }

        public void BeginUpdate() => _updates++;

        public void EndUpdate()
        {
            if (_updates > 0 && --_updates == 0) Changed();
        }

        public void Clear()
        {
            _words.Clear();
            _index = null;
            Changed();
        }

        public void AddWord(string word) => AddWords(new[] { word });

        public void AddWords(IEnumerable<string> words)
        {
            foreach (var word in words.Select(w => w?.Trim()).Where(w => !string.IsNullOrEmpty(w)))
            {
                if (!Contains(word))
                {
                    _words.Add(word);
                    Index.Add(Key(word));
                }
            }
            Changed();
        }

        private string Key(string word) => CaseSensitive ? word : word.ToLower(Culture);
        private HashSet<string> Index => _index ?? (_index = new HashSet<string>(_words.Select(Key)));

        // Each change is written to the file at once, unless a batch update is open.
        private void Changed()
        {
            if (_updates == 0 && !string.IsNullOrEmpty(DictionaryPath))
            {
                File.WriteAllLines(DictionaryPath, _words, Encoding);
            }
        }

        internal override bool Contains(string word) => Index.Contains(Key(word));

        /// <summary>The words within the distance, made of the dictionary's alphabet where one is set.</summary>
        internal override IEnumerable<string> Suggest(string word, int timeout, int maxDistance)
        {
            var clock = Stopwatch.StartNew();
            foreach (var candidate in _words.ToList())
            {
                if (clock.ElapsedMilliseconds > timeout) yield break;
                if (Alphabet.Count > 0 && candidate.Any(c => char.IsLetter(c) && !Alphabet.Contains(char.ToLower(c, Culture)))) continue;
                if (EditDistance.Calculate(word, candidate, Culture) <= maxDistance) yield return candidate;
            }
        }
    }

    public class DictionaryCollection : Collection<SpellCheckerDictionaryBase>
    {
        /// <summary>A new collection without dictionaries.</summary>
        public static DictionaryCollection Empty => new DictionaryCollection();
    }
}
