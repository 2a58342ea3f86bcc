using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Documents;
using System.Windows.Media;
using CommonServiceLocator;
using Soltenor.Presentation.ConfigurationSettings.Interfaces;
using Soltenor.Presentation.UI.AttachedProperties;
using Soltenor.Utilities.Texts;

namespace Soltenor.Presentation.CustomControls.UiBuilders
{
    public static class HiddenFormattingTextWriterHelper
    {
        /// <summary>
        /// Resolved once, when the type is first used, so the service locator must already be
        /// configured by then, or the type initializer throws.
        /// </summary>
        private static readonly IOptionsSettings _settings = ServiceLocator.Current.GetInstance<IOptionsSettings>();
        private static readonly Dictionary<uint, SolidColorBrush> _hiddenColorCache = new Dictionary<uint, SolidColorBrush>();
        private const int MaxCacheSize = 10;

        /// <summary>
        /// The symbol set is read once; later changes to it are not picked up.
        /// </summary>
        private static readonly List<char> _hiddenSymbols =
            HiddenFormattingSymbolsUtility.GetHiddenFormattingSymbols().ToList();

        // Highly performant (memory efficient and fast) algorithm for applying changes to the inline collection
        public static void Write(string value, bool isHighlighted, Action<Run> addingOperation, bool addTail)
        {
            // count of characters added to track the presence of hidden marks
            int count = 0;
            // Text between hidden symbols accumulates here. A leading hidden symbol, or two
            // adjacent ones, still produce an empty text run before the symbol run.
            var textBuilder = new StringBuilder();

            // iterating through origin string letters
            for (var i = 0; i < value.Length; i++)
            {
                // skipping non-hidden symbols to later fill into the Run
                if (!_hiddenSymbols.Contains(value[i]))
                {
                    // filling non-hidden symbols into the run
                    textBuilder.Append(value[i]);

                    continue;
                }

                // creating a run with previous non-hidden symbols
                var previousRun = new Run(textBuilder.ToString());
                // adding the run according to the highlight state
                SegmentEditorAttached.SetIsHighlighted(previousRun, isHighlighted);
                // registering the items added depending on the case
                addingOperation.Invoke(previousRun);

                // creating a run with the matched hidden symbol
                var hiddenSymbolRun = new Run(HiddenFormattingSymbolsUtility.GetHiddenFormatting(value[i].ToString()))
                                          {
                                              ToolTip = HiddenFormattingNamesHelper.GetHiddenSymbolName(value[i]), 
                                              Foreground = GetColor()
                                          };
                // adding the run according to the highlight state
                SegmentEditorAttached.SetIsHighlighted(hiddenSymbolRun, isHighlighted);
                // marking the run is a hidden formatting one to remove it on building the string value of the segment text
                SegmentEditorAttached.SetIsHiddenFormatting(hiddenSymbolRun, true);
                // registering the items added depending on the case
                addingOperation.Invoke(hiddenSymbolRun);

                // incrementing the hidden symbols count
                count++;
                // Cleared so that text after this symbol starts a new run. If no hidden symbol was
                // found and no tail was requested, nothing at all is added and the caller must add
                // the plain text itself.
                textBuilder.Clear();
            }

            // if it is a case when at least 1 hidden symbol was in the string or a tail is needed anyway
            if (count > 0 || addTail)
            {
                // creating a run
                var tail = new Run(textBuilder.ToString());
                // adding the run according to the highlight state
                SegmentEditorAttached.SetIsHighlighted(tail, isHighlighted);
                // registering the items added depending on the case
                addingOperation.Invoke(tail);
            }
        }

        /// <summary>
        /// Write <paramref name="value"/> and mark hidden symbols with different foreground color and tooltip.
        /// </summary>
        public static List<Inline> Write(
            string value,
            bool isHighlighted,
            bool addTail)
        {
            var inlines = new List<Inline>();

            // Runs are collected in the order they are produced.
            Write(value, isHighlighted, inlines.Add, addTail);

            return inlines;
        }

        /// <summary>
        /// Cached <see cref="SolidColorBrush"/> for the hidden symbols color setting. 
        /// </summary>
        /// <returns>Cached <see cref="SolidColorBrush"/> of the hidden symbols color.</returns>
        private static SolidColorBrush GetColor()
        {
            // The setting is read on every call, so a colour change is applied to runs created
            // afterwards.
            var settingsColor = _settings.HiddenSymbolsColorCode;

            if (_hiddenColorCache.TryGetValue(settingsColor, out var brush))
            {
                return brush;
            }

            // Instead of evicting single entries, the whole cache is emptied. For example, the
            // eleventh distinct colour code clears the ten cached brushes.
            if (_hiddenColorCache.Count >= MaxCacheSize)
            {
                _hiddenColorCache.Clear();
            }

            var newBrush = new SolidColorBrush(_settings.HiddenSymbolsColor);
            // Frozen so that one brush instance can be shared by every symbol run.
            newBrush.Freeze();

            _hiddenColorCache.Add(settingsColor, newBrush);

            return newBrush;
        }
    }
}
