/*
 * Holds a search pattern and five flags as observable properties, and converts implicitly to and
 * from CheckEntrySettings, where each value is wrapped in an AppSetting. Clone copies the flags
 * into a new object, optionally with another pattern. Both conversions map null to null.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Soltenor.Core.AppSettings.Implementations;
using Soltenor.Core.AppSettings.SpecificSettings.Custom;

namespace Soltenor.Core.Checking.Services.Searchers
{
    /// <summary>
    /// What to search and how. The stored form of the same six flags is CheckEntrySettings; the two
    /// convert into each other.
    /// </summary>
    public class SearchOptions : ObservableObject
    {
        private string _pattern;
        private bool _caseSensitive;
        private bool _isRegex;
        private bool _wholeWords;
        private bool _includeTags;
        private bool _powerSyntax;

        /// <summary>
        /// SetProperty stores the value and raises the change notification only when the value
        /// differs from the current one.
        /// </summary>
        public string Pattern { get => _pattern; set => SetProperty(ref _pattern, value); }
        public bool CaseSensitive { get => _caseSensitive; set => SetProperty(ref _caseSensitive, value); }
        public bool IsRegex { get => _isRegex; set => SetProperty(ref _isRegex, value); }
        public bool WholeWords { get => _wholeWords; set => SetProperty(ref _wholeWords, value); }
        public bool IncludeTags { get => _includeTags; set => SetProperty(ref _includeTags, value); }
        public bool PowerSyntax { get => _powerSyntax; set => SetProperty(ref _powerSyntax, value); }

        public bool IsEmpty => string.IsNullOrEmpty(Pattern);

        public SearchOptions Clone() => Clone(Pattern);

        /// <summary>
        /// Keeps all five flags and replaces only the pattern, so one set of options can be reused
        /// for several patterns.
        /// </summary>
        public SearchOptions Clone(string pattern) => new SearchOptions
        {
            Pattern = pattern, CaseSensitive = CaseSensitive, IsRegex = IsRegex, WholeWords = WholeWords, IncludeTags = IncludeTags, PowerSyntax = PowerSyntax
        };

        /// <summary>
        /// Reads the Value of each setting, so every setting of a non-null CheckEntrySettings must
        /// be present.
        /// </summary>
        public static implicit operator SearchOptions(CheckEntrySettings settings) => settings == null ? null : new SearchOptions
        {
            Pattern = settings.Expression.Value, CaseSensitive = settings.IsCaseSensitive.Value, IsRegex = settings.IsRegularExpression.Value,
            WholeWords = settings.WholeWords.Value, IncludeTags = settings.IncludeTags.Value, PowerSyntax = settings.PowerSyntax.Value
        };

        /// <summary>
        /// A null pattern is stored as an empty expression, so a round trip turns null into an
        /// empty string; IsEmpty is true either way.
        /// </summary>
        public static implicit operator CheckEntrySettings(SearchOptions options) => options == null ? null : new CheckEntrySettings
        {
            Expression = new AppSetting<string>(options.Pattern ?? string.Empty), IsCaseSensitive = new AppSetting<bool>(options.CaseSensitive),
            IsRegularExpression = new AppSetting<bool>(options.IsRegex), WholeWords = new AppSetting<bool>(options.WholeWords),
            IncludeTags = new AppSetting<bool>(options.IncludeTags), PowerSyntax = new AppSetting<bool>(options.PowerSyntax)
        };
    }
}
