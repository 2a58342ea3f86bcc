/*
 * Turns a translation unit's source and target segments into FlexCel-style HTML strings for an
 * Excel report. The work is done once, in the constructor. Each segment element's text with tags
 * hidden is cut at its highlight ranges. Plain runs are HTML-escaped, and highlighted runs are
 * escaped and wrapped in a red font tag. Plain runs inside tag elements are wrapped in brown, so
 * tags stand out even where nothing is highlighted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Media;
using Soltenor.Core.Domain.Enums;
using Soltenor.Core.Segments;

namespace Soltenor.Presentation.Domain.Reports
{
    public class ExcelHighlighter
    {
        protected string _sourceText;
        protected string _targetText;

        public string SourceText
        {
            get { return _sourceText; }
        }

        public string TargetText
        {
            get { return _targetText; }
        }
       
        private readonly Color _hlColor = Colors.Red;
        private readonly Color _tagColor = Colors.Brown;

        public ExcelHighlighter(TuViewModel tuViewModel)
        {
            _sourceText = ConvertToFlexCelHtml(tuViewModel.Source);
            _targetText = ConvertToFlexCelHtml(tuViewModel.Target);
        }

        protected string ConvertToFlexCelHtml(SegmentViewModel segment)
        {
            var stringBuilder = new StringBuilder();

            // Elements are handled in order and their HTML is appended to one builder. Offset
            // restarts at 0 for each element, because highlight positions are relative to that
            // element's own text.
            foreach (SegmentElement segmentElement in segment.Segment.GetAllElements())
            {
                var offset = 0;
                bool isTag = segmentElement is TagSegmentElement;
                var segmentElementText = segmentElement.GetText(TagMode.Hidden) ?? string.Empty;
                var highlights = segment.GetHighlights(segmentElement, TagMode.Hidden);
                foreach (var highlight in highlights)
                {
                    // Highlights must come in ascending, non-overlapping order. Otherwise Start
                    // minus offset goes negative and Substring throws.
                    var notHighlightedText = EscapeTextForFlexCel(segmentElementText.Substring(offset, highlight.Start - offset));
                    var formattedNotHighlightedText = isTag ? HighlightWithColor(notHighlightedText, _tagColor) : notHighlightedText;
                    
                    var highlightedText = HighlightWithColor(EscapeTextForFlexCel(segmentElementText.Substring(highlight.Start, highlight.Length)), _hlColor);
                    // The next plain run starts one character after End. Example, if End is
                    // Start+Length-1: for "abcdef" with Start 2 and Length 2, the output is "ab"
                    // plain and "cd" red, and offset becomes 4.
                    offset = highlight.End + 1;

                    stringBuilder.AppendFormat("{0}{1}", formattedNotHighlightedText, highlightedText);
                }

                // Whatever follows the last highlight (in the example, "ef") is emitted as plain
                // text. An element with no highlights is emitted whole.
                if (offset < segmentElementText.Length)
                {
                    var notHighlightedText = EscapeTextForFlexCel(segmentElementText.Substring(offset));
                    var formattedNotHighlightedText = isTag ? HighlightWithColor(notHighlightedText, _tagColor) : notHighlightedText;

                    stringBuilder.Append(formattedNotHighlightedText);
                }
            }

            return stringBuilder.ToString();
        }

        private static string HighlightWithColor(string flexCelHtml, Color color)
        {
            // Each RGB channel is written as two lowercase hex digits, so Colors.Red gives
            // '#ff0000'.
            return string.Format("<font color = '#{0:x2}{1:x2}{2:x2}'>{3}</font>", color.R, color.G, color.B, flexCelHtml);
        }

        private static string EscapeTextForFlexCel(string text)
        {
            // The ampersand is replaced first, so the entities added for quotes and angle brackets
            // are not escaped a second time.
            return text.Replace("&", "&amp;").Replace("\"", "&quot;").Replace("<", "&lt;").Replace(">", "&gt;");
        }

        public static string HighlightLanguageInfo(IEnumerable<LanguageReportInfo> languageInfo)
        {
            // Builds a line such as "A - 3, B - 0", with each zero count wrapped in a red font tag
            // so empty languages stand out.
            return string.Join(", ", languageInfo.Select(x => string.Format("{0} - {1}", x.Language, x.TuCount == 0 ? HighlightWithColor(x.TuCount.ToString(), Colors.Red) : x.TuCount.ToString())));
        }
    }
}
