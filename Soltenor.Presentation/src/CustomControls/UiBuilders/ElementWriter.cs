/*
 * Base for writers that collect inlines for one segment element. Subclasses turn each written
 * value into inlines in _inlines, Save appends them to a paragraph, and Clear empties the buffer,
 * so callers write, save, and then clear before reusing a writer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DevExpress.Mvvm.Native;

namespace Soltenor.Presentation.CustomControls.UiBuilders
{
    abstract class ElementWriter : IElementUiWriter
    {
        private static ControlTemplate _minimalTagTemplate;

        protected List<Inline> _inlines = new List<Inline>();

        protected abstract void WriteValue(string value, bool isHighlighted);

        /// <summary>
        /// Builds the minimal Label template once, seals it and caches it in a static field; it
        /// only presents the content centred vertically.
        /// </summary>
        protected static ControlTemplate GetMinimalTagTemplate()
        {
            if (_minimalTagTemplate != null)
            {
                return _minimalTagTemplate;
            }

            var template = new ControlTemplate(typeof(Label));
            var contentPresenter = new FrameworkElementFactory(typeof(ContentPresenter));
            contentPresenter.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            template.VisualTree = contentPresenter;
            template.Seal();
            _minimalTagTemplate = template;
            return _minimalTagTemplate;
        }

        public virtual void Save( Paragraph paragraph)
        {
            var template = GetMinimalTagTemplate();
            // Every UI container must hold a Label, which gets the minimal template before the
            // inlines are added to the paragraph.
            _inlines.OfType<InlineUIContainer>().ForEach(i => ((Label)i.Child).Template = template);
            paragraph.Inlines.AddRange(_inlines);
        }

        public IEnumerable<Inline> GetInlines()
        {
            return _inlines;
        }

        public virtual void Write(string value, bool isHighlighted)
        {
            WriteValue(value, isHighlighted);
        }

        public virtual void Clear()
        {
            _inlines.Clear();
        }
    }
}
