/*
 * Copies a translation unit to the clipboard as both RTF and Unicode text from one FlowDocument.
 * Copy builds that document with CreateView. It first adds one paragraph for each extra key/value
 * pair, in the order given. It then adds paragraphs for the unit's file path, source, target,
 * status, match and position. Source and target content come from the injected IUiBuilder's
 * clipboard view. Every other field is a plain run after a bold "Header: " label.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using Soltenor.Core.Segments;
using Soltenor.Presentation.CustomControls.UiBuilders;
using Soltenor.Presentation.Extensions;
using Soltenor.Presentation.UI.Services.Interfaces;
using Soltenor.Presentation.Resources;

namespace Soltenor.Presentation.UI.Services.Implementations
{
    [Export(typeof(IClipboardService))]
    internal class ClipboardService : IClipboardService
    {
        private readonly IUiBuilder _uiBuilder;

        [ImportingConstructor]
        public ClipboardService(IUiBuilder uiBuilder)
        {
            _uiBuilder = uiBuilder;
        }

        public void Copy(TuViewModel tu)
        {
            // An empty list means only the unit's own fields are copied.
            this.Copy(new List<KeyValuePair<string, string>>(), tu);
        }

        public void Copy(List<KeyValuePair<string, string>> content, TuViewModel tu)
        {
            var view = CreateView(content, tu);
            // Both formats go into one DataObject and are set in a single clipboard call, because
            // each separate Clipboard set call replaces the clipboard's whole content.
            var dataObj = new DataObject();
            dataObj.SetData(DataFormats.Rtf, view.GetRtf());
            dataObj.SetData(DataFormats.UnicodeText, view.GetText());
            Clipboard.SetDataObject(dataObj);
        }

        private FlowDocument CreateView(IEnumerable<KeyValuePair<string, string>> content, TuViewModel tu)
        {
            var view = new FlowDocument();
            // The key/value paragraphs are added first, so they appear above the unit's fields.
            CreateKeyValueView(content, ref view);

            CreateTuView(tu, ref view);
            return view;
        }

        private static void CreateKeyValueView(IEnumerable<KeyValuePair<string, string>> content,
            ref FlowDocument document)
        {
            foreach (var kvp in content)
            {
                var paragraph = CreateParagraph(kvp.Key,kvp.Value);
                document.Blocks.Add(paragraph);
            }
        }

        private void CreateTuView(TuViewModel tu, ref FlowDocument document)
        {
            var filePathParagraph = CreateParagraph(Grids.FileColumnTitle, tu.FullPath);

            var sourceHeader = CreateHeader(Grids.SourceSegmentColumnTitle);
            var sourceParagraph = new Paragraph(sourceHeader);
            // ToList takes a snapshot of the built view's inlines, so AddRange does not enumerate
            // the collection those inlines currently belong to.
            sourceParagraph.Inlines.AddRange(_uiBuilder.BuildClipboardView(tu.Source).Inlines.ToList());

            var targetHeader = CreateHeader(Grids.TargetSegmentColumnTitle);
            var targetParagraph = new Paragraph(targetHeader);
            targetParagraph.Inlines.AddRange(_uiBuilder.BuildClipboardView(tu.Target).Inlines.ToList());

            var statusParagraph = CreateParagraph(Grids.TranslationStatusColumnTitle, tu.Status);
            var matchParagraph = CreateParagraph(Grids.MatchPercentColumnTitle, tu.Match);

            var positionParagraph = CreateParagraph(Grids.PositionColumnTitle, tu.Position.ToString());

            // The order of these Add calls is the order in which the fields appear when pasted:
            // file, source, target, status, match, position.
            document.Blocks.Add(filePathParagraph);
            document.Blocks.Add(sourceParagraph);
            document.Blocks.Add(targetParagraph);
            document.Blocks.Add(statusParagraph);
            document.Blocks.Add(matchParagraph);
            document.Blocks.Add(positionParagraph);

        }

        private static Paragraph CreateParagraph(string header, string text)
        {
            // The collection initializer adds the bold label and then the unstyled value. For
            // example, a header "File" and a value "a.docx" become "File: a.docx", with only
            // "File: " in bold.
            return new Paragraph {Inlines = {CreateHeader(header), new Run(text)}};
        }

        private static Inline CreateHeader(string header)
        {
            return new Bold(new Run(header + @": "));
        }
    }
}
