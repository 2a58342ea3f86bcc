/*
 * Wraps a translation unit with the views and settings used when matching terms against it. The
 * constructor reads the criteria once, resolves the tokenization service from the service locator
 * and builds case-aware source and target views. It also builds original-text views, but only when
 * terms must share tags. Target tokens and word bounds are computed lazily on first access and
 * then cached; since TargetView is set only in the constructor, the cache stays consistent.
 * TermRanges and RevertTermRanges start empty and are never filled by this class.
 */
using CommonServiceLocator;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Soltenor.Core.AppSettings.Enums;
using Soltenor.Core.Checking.Errors;
using Soltenor.Core.Segments;
using Soltenor.Core.Segments.Enums;
using Soltenor.Core.Segments.Extensions;
using Soltenor.Core.Segments.Views;
using Soltenor.Core.Services;
using Soltenor.Terminology.Domain.Criterias;
using Soltenor.Terminology.Domain.Terms;
using Soltenor.Utilities;
using Soltenor.Utilities.Extensions;
using Soltenor.Utilities.Languages;

namespace Soltenor.Terminology.Domain.TranslationUnits
{
    [DebuggerDisplay("{TranslationUnit.ToString()}")]
    public class TranslationUnitView
    {
        /// <summary>
        /// Criteria values are copied into fields, so later changes to the criteria object have no
        /// effect on this instance.
        /// </summary>
        private readonly bool _onSourceWordBounds;
        private readonly bool _onTargetWordBounds;
        private readonly int _sourceByWholeWordsThreshold;
        private readonly bool _isSourceCaseSensitive;

        private List<string> _targetTokens;
        private IndexRange[] _wordBounds;

        private readonly ITokenizationService _tokenizationService;

        public ITranslationUnit TranslationUnit { get; private set; }

        public ISegmentView SourceView { get; private set; }

        public ISegmentView TargetView { get; private set; }

        public ISegmentView OriginalSourceView { get; private set; }

        public ISegmentView OriginalTargetView { get; private set; }

        public List<TermRanges> TermRanges { get; private set; }

        public List<TermRanges> RevertTermRanges { get; private set; }

        /// <summary>
        /// Tokenizes TargetView.Text with the target language on first read and keeps only the
        /// token texts.
        /// </summary>
        public List<string> TargetTokens => _targetTokens ?? (_targetTokens = GetTokens(TargetView, TranslationUnit.Languages.Target));

        /// <summary>
        /// Reading this also forces TargetTokens to be computed.
        /// </summary>
        public IndexRange[] WordBounds => _wordBounds ?? (_wordBounds = GetWordBounds(TargetTokens).ToArray());

        public bool IsSourceCaseSensitive => _isSourceCaseSensitive;

        public TranslationUnitView(ITranslationUnit translationUnit, TranslationUnitViewCriteria criteria)
        {
            // Needs a configured ServiceLocator.Current before any instance is built.
            _tokenizationService = ServiceLocator.Current.GetInstance<ITokenizationService>();

            _onSourceWordBounds = criteria.SourceByWholeWords;
            _onTargetWordBounds = criteria.TargetByWholeWords;
            _sourceByWholeWordsThreshold = criteria.SourceByWholeWordsThreshold;
            _isSourceCaseSensitive = criteria.IsSourceCaseSensitive;

            TranslationUnit = translationUnit;
            TermRanges = new List<TermRanges>();
            RevertTermRanges = new List<TermRanges>();

            SourceView = TranslationUnit.Source.Views.GetView(
                ViewType.CharacterCaseInsensitive,
                translationUnit.Languages.Source.Culture,
                criteria.IsSourceCaseSensitive,
                TagValueType.MainValue);

            TargetView = TranslationUnit.Target.Views.GetView(
                ViewType.CharacterCaseInsensitive,
                translationUnit.Languages.Target.Culture,
                criteria.IsTargetCaseSensitive,
                TagValueType.MainValue);

            // Without this flag both original-text views stay null, so callers must check them
            // before use.
            if (criteria.TermsShouldBeInSameTags)
            {
                OriginalSourceView = TranslationUnit.Source.Views.GetView(
                    ViewType.OriginalText,
                    translationUnit.Languages.Source.Culture,
                    criteria.IsSourceCaseSensitive,
                    TagValueType.MainValue);

                OriginalTargetView = TranslationUnit.Target.Views.GetView(
                    ViewType.OriginalText,
                    translationUnit.Languages.Target.Culture,
                    criteria.IsTargetCaseSensitive,
                    TagValueType.MainValue);
            }
        }

        /// <summary>
        /// True when whole-word source matching is on, or when the word is shorter than the
        /// threshold. With threshold 4 and the option off, "cat" gives true and "house" gives
        /// false. A threshold of 0 never forces it.
        /// </summary>
        public bool GetSourceWordBounds(string word)
        {
            return _onSourceWordBounds || word.Length < _sourceByWholeWordsThreshold;
        }

        /// <summary>
        /// The target side has no length threshold, unlike the source side.
        /// </summary>
        public bool GetTargetWordBounds()
        {
            return _onTargetWordBounds;
        }

        private List<string> GetTokens(ISegmentView segmentView, Language viewLanguage)
        {
            return _tokenizationService.Tokenize(viewLanguage, segmentView.Text, false).Select(t => t.Text).ToList();
        }

        /// <summary>
        /// Yields one IndexRange per token, built from the token index and 1; three tokens give
        /// (0,1), (1,1), (2,1).
        /// </summary>
        static IEnumerable<IndexRange> GetWordBounds(List<string> tokens)
        {
            return Enumerable.Range(0, tokens.Count).Select(i => new IndexRange(i, 1));
        }
    }
}
