/*
 * Hands out writers and a reader that turn segment elements into WPF inlines. One instance of each
 * is created with the factory and reused on every call. The Create methods reconfigure that shared
 * instance and return it, so a caller must finish with one returned writer before requesting
 * another of the same kind. Tag elements go to the tag writer and everything else goes to the text
 * writer.
 */
using Soltenor.Presentation.CustomControls.UiBuilders;
using System.ComponentModel.Composition;
using JetBrains.Annotations;
using Soltenor.Core.Segments;

namespace Soltenor.Presentation.CustomControls.UiBuilders
{
    [Export(typeof(IElementUiFactory))]
    internal class ElementUiFactory : IElementUiFactory
    {
        private readonly IElementUiReader _reader;
        private readonly TagElementUiWriter _tagWriter;
        private readonly TextElementUiWriter _textWriter;
        private readonly ElementClipboardWriter _clipboardWriter;

        public ElementUiFactory()
        {
            _reader = new ElementUiReader();
            _tagWriter = new TagElementUiWriter();
            _textWriter = new TextElementUiWriter();
            _clipboardWriter = new ElementClipboardWriter();
        }

        /// <summary>
        /// A SegmentElement that is not a TagSegmentElement is treated as text. For a tag, SetTag
        /// builds a new label before the formatting mode is applied.
        /// </summary>
        public IElementUiWriter CreateUiWriter([NotNull] SegmentElement el, bool showHiddenFormatting)
        {
            var tag = el as TagSegmentElement;

            if (tag == null)
            {
                _textWriter.SetFormattingMode(showHiddenFormatting);

                return _textWriter;
            }
            
            _tagWriter.SetTag(tag);
            _tagWriter.SetFormattingMode(showHiddenFormatting);

            return _tagWriter;
        }

        /// <summary>
        /// Uses the same selection as the SegmentElement overload, but for copied objects. A
        /// TagCopyingObject is passed to SetTag as it is.
        /// </summary>
        public IElementUiWriter CreateUiWriter(CopyingObject obj, bool showHiddenFormatting)
        {
            var tag = obj as TagCopyingObject;

            if (tag == null)
            {
                _textWriter.SetFormattingMode(showHiddenFormatting);

                return _textWriter;
            }

            _tagWriter.SetTag(tag);
            _tagWriter.SetFormattingMode(showHiddenFormatting);

            return _tagWriter;
        }

        /// <summary>
        /// Takes no formatting flag, because the clipboard writer has no hidden-formatting mode.
        /// </summary>
        public IElementUiWriter CreateClipboardWriter()
        {
            return _clipboardWriter;
        }

        public IElementUiReader CreateReader(bool showHiddenFormatting)
        {
            _reader.SetFormattingMode(showHiddenFormatting);

            return _reader;
        }
    }
}
