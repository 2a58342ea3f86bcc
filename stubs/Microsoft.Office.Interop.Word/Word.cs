// Stand-in for MS Word's interop assembly (Microsoft.Office.Interop.Word). Word is a host program
// that isn't here: this plain Word keeps each document's text, answers spelling from Hunspell
// dictionaries (WeCantSpell.Hunspell) and has no grammar checker, so it flags no grammar.
// Dictionaries: "<culture>.dic" with "<culture>.aff" beside it (e.g. en-US.dic), in the folder named
// by the WORD_STANDIN_DICTIONARIES environment variable, else in "Dictionaries" beside this assembly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using WeCantSpell.Hunspell;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>Values are Windows language ids (LCIDs).</summary>
    public enum WdLanguageID { }

    public enum WdSpellingErrorType { wdSpellingCorrect = 0, wdSpellingNotInDictionary = 1 }

    public interface _Application
    {
        Documents Documents { get; }
        Languages Languages { get; }
        Dictionaries CustomDictionaries { get; }
        void Quit(ref object SaveChanges, object OriginalFormat, object RouteDocument);
    }

    public interface _Document
    {
        Range Content { get; }
        void Close(ref object SaveChanges, object OriginalFormat, object RouteDocument);
    }

    public class Application : _Application
    {
        public const string DictionariesVariable = "WORD_STANDIN_DICTIONARIES";

        public Application()
        {
            Documents = new Documents(this);
            Languages = new Languages(Environment.GetEnvironmentVariable(DictionariesVariable)
                ?? Path.Combine(Path.GetDirectoryName(typeof(Application).Assembly.Location), "Dictionaries"));
        }

        public bool Visible { get; set; }
        /// <summary>Word's alert level (0 = none), typed int as late-bound callers set it.</summary>
        public int DisplayAlerts { get; set; }
        public Options Options { get; } = new Options();
        public Documents Documents { get; }
        public Languages Languages { get; }
        public Dictionaries CustomDictionaries { get; } = new Dictionaries();

        /// <summary>
        /// Word's Quit closes Word and follows SaveChanges. This stub ignores all three arguments
        /// and only drops its open documents.
        /// </summary>
        public void Quit(ref object SaveChanges, object OriginalFormat, object RouteDocument) => Quit();

        public void Quit() => Documents.Items.Clear();
    }

    public class Options
    {
        public bool CheckGrammarAsYouType { get; set; }
    }

    public class Documents
    {
        private readonly Application _application;
        internal readonly List<Document> Items = new List<Document>();

        internal Documents(Application application) { _application = application; }

        public int Count => Items.Count;

        /// <summary>
        /// The Visible argument is ignored and no window is ever shown, unlike Word, which can open
        /// the new document visibly.
        /// </summary>
        public Document Add(object Visible = null)
        {
            var document = new Document(_application);
            Items.Add(document);
            return document;
        }
    }

    public class Document : _Document
    {
        internal string Text = "";
        internal WdLanguageID LanguageId;

        internal Document(Application application) { Application = application; }

        public Application Application { get; }
        /// <summary>
        /// Editing a range never clears Saved in this stub, unlike Word, which sets it to false
        /// after any change to the document.
        /// </summary>
        public bool Saved { get; set; }
        public bool ShowGrammaticalErrors { get; set; }
        public bool ShowSpellingErrors { get; set; }
        public Range Content => new Range(this, 0, Text.Length);
        public ProofreadingErrors GrammaticalErrors { get; } = new ProofreadingErrors();

        public Range Range(object Start = null, object End = null) =>
            new Range(this, Convert.ToInt32(Start ?? 0), Convert.ToInt32(End ?? Text.Length));

        /// <summary>
        /// SaveChanges is ignored, so nothing is saved or prompted for, unlike Word, where closing
        /// can save the document or ask to.
        /// </summary>
        public void Close(ref object SaveChanges, object OriginalFormat, object RouteDocument) => Close();

        public void Close() => Application.Documents.Items.Remove(this);
    }

    public class Range
    {
        private readonly Document _document;

        internal Range(Document document, int start, int end)
        {
            _document = document;
            Start = start;
            End = end;
        }

        public int Start { get; private set; }
        public int End { get; private set; }

        public string Text
        {
            get => _document.Text.Substring(Start, End - Start);
            set
            {
                _document.Text = _document.Text.Remove(Start, End - Start).Insert(Start, value);
                End = Start + value.Length;
            }
        }

        /// <summary>Typed object, so both WdLanguageID and a late-bound int can be set, as Word's
        /// automation takes either; the language applies to the whole document.</summary>
        public object LanguageID
        {
            get => _document.LanguageId;
            set => _document.LanguageId = (WdLanguageID)Convert.ToInt32(value);
        }

        public void WholeStory()
        {
            Start = 0;
            End = _document.Text.Length;
        }

        public void Delete() => Text = "";

        /// <summary>Checks the range's word against the dictionary of the range's language. A
        /// language without a dictionary is not proofed, so its text counts as correct.</summary>
        public SpellingSuggestions GetSpellingSuggestions(object CustomDictionary = null)
        {
            var word = Text.Trim();
            var dictionary = _document.Application.Languages
                .FirstOrDefault(l => l.ID == _document.LanguageId)?.ActiveSpellingDictionary as Dictionary;
            if (dictionary == null || word.Length == 0 || dictionary.WordList.Check(word))
                return new SpellingSuggestions(WdSpellingErrorType.wdSpellingCorrect, new string[0]);
            return new SpellingSuggestions(WdSpellingErrorType.wdSpellingNotInDictionary, dictionary.WordList.Suggest(word));
        }
    }

    public class SpellingSuggestions : IEnumerable<SpellingSuggestion>
    {
        private readonly List<SpellingSuggestion> _items;

        internal SpellingSuggestions(WdSpellingErrorType errorType, IEnumerable<string> words)
        {
            SpellingErrorType = errorType;
            _items = words.Select(w => new SpellingSuggestion(w)).ToList();
        }

        public WdSpellingErrorType SpellingErrorType { get; }
        public IEnumerator<SpellingSuggestion> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class SpellingSuggestion
    {
        internal SpellingSuggestion(string name) { Name = name; }
        public string Name { get; }
    }

    /// <summary>The stand-in has no grammar checker, so a document's grammatical errors stay empty.</summary>
    public class ProofreadingErrors : IEnumerable<Range>
    {
        public int Count => 0;
        public IEnumerator<Range> GetEnumerator() => Enumerable.Empty<Range>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Language
    {
        internal Language(WdLanguageID id, Dictionary dictionary)
        {
            ID = id;
            ActiveSpellingDictionary = dictionary;
        }

        public WdLanguageID ID { get; }
        public object ActiveSpellingDictionary { get; }
        public object ActiveGrammarDictionary => null;
    }

    /// <summary>The languages that have a Hunspell dictionary in the dictionary folder.</summary>
    public class Languages : IEnumerable<Language>
    {
        private readonly List<Language> _items = new List<Language>();

        internal Languages(string folder)
        {
            if (!Directory.Exists(folder)) return;
            foreach (var dic in Directory.GetFiles(folder, "*.dic").OrderBy(f => f, StringComparer.Ordinal))
            {
                var name = Path.GetFileNameWithoutExtension(dic).Replace('_', '-');
                var aff = Path.ChangeExtension(dic, ".aff");
                if (!File.Exists(aff)) continue;
                int lcid;
                try { lcid = CultureInfo.GetCultureInfo(name).LCID; }
                catch (CultureNotFoundException) { continue; }
                _items.Add(new Language((WdLanguageID)lcid, new Dictionary(dic, aff)));
            }
        }

        public IEnumerator<Language> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Dictionary
    {
        private readonly Lazy<WordList> _wordList;

        internal Dictionary(string dicPath, string affPath)
        {
            _wordList = new Lazy<WordList>(() => WordList.CreateFromFiles(dicPath, affPath));
        }

        internal WordList WordList => _wordList.Value;
    }

    /// <summary>Custom dictionaries; the stand-in has none.</summary>
    public class Dictionaries : IEnumerable<Dictionary>
    {
        public IEnumerator<Dictionary> GetEnumerator() => Enumerable.Empty<Dictionary>().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
