/*
 * Builds FlowDocument paragraphs from segments, either for the editor display or for the
 * clipboard, using writers from the injected factory. For each element of a segment, the text is
 * split around highlight ranges that the view model returns under the configured tag mode. Each
 * piece is written with a highlighted flag, and the writer's inlines are saved into one paragraph
 * and then cleared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Documents;
using Soltenor.Core.CoreConfigSettings.Interfaces;
using Soltenor.Core.Domain.Enums;
using Soltenor.Core.Segments;

namespace Soltenor.Presentation.CustomControls.UiBuilders
{
    [Export(typeof(IUiBuilder))]
    class UiBuilder : IUiBuilder
    {
        private readonly ICoreConfigSettings _settings;

        public IElementUiFactory Factory { get; private set; }
        public int TagMode { get { return _settings.TagMode; } }

        [ImportingConstructor]
        public UiBuilder(IElementUiFactory factory, ICoreConfigSettings settings)
        {
            Factory = factory;
            _settings = settings;
        }

        /// <summary>
        /// One shared writer writes each object's text unhighlighted, then saves and clears after
        /// each object, so no inlines are added twice.
        /// </summary>
        public Paragraph BuildClipboardView(List<CopyingObject> objects)
        {
            var paragraph = new Paragraph();
            var elementWriter = Factory.CreateClipboardWriter();

            foreach (var copyingObject in objects)
            {
                elementWriter.Write(copyingObject.CopyingText, false);
                elementWriter.Save(paragraph);
                elementWriter.Clear();
            }

            return paragraph;
        }

        public Paragraph BuildClipboardView(SegmentViewModel segment)
        {
            return BuildView(segment, element => Factory.CreateClipboardWriter(), element => element.CopyingText);
        }

        public Paragraph BuildUi(SegmentViewModel segment, bool showHiddenFormatting)
        {
            return BuildView(segment, element => Factory.CreateUiWriter(element, showHiddenFormatting), element => element.Text);
        }

        private Paragraph BuildView(SegmentViewModel segment, Func<SegmentElement, IElementUiWriter> writerCreator, Func<SegmentElement, string> textCreator)
        {
            // The paragraph direction follows the culture of the segment's language, so
            // right-to-left languages lay out right to left.
            var paragraph = new Paragraph{ FlowDirection = segment.SegmentLanguage.Culture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight };

            foreach (var element in segment.Segment.GetAllElements())
            {
                var elementWriter = writerCreator(element);
                var currentIndex = 0;
                var value = textCreator(element);

                foreach (var range in segment.GetHighlights(element, (TagMode)_settings.TagMode))
                {
                    elementWriter.Write(value.Substring(currentIndex, range.Start - currentIndex), false);
                    elementWriter.Write(value.Substring(range.Start, range.Length), true);
                    // End is treated as inclusive. For example, if End equals Start plus Length
                    // minus 1, then "abcdef" with Start 1 and Length 2 writes "a", then "bc"
                    // highlighted, and continues at index 3.
                    currentIndex = range.End + 1;
                }

                // Text after the last range is written unhighlighted, and an element with no
                // ranges is written whole.
                if (currentIndex < value.Length)
                {
                    elementWriter.Write(value.Substring(currentIndex), false);
                }

                elementWriter.Save(paragraph);
                elementWriter.Clear();
            }

            return paragraph;
        }
    }
}
