/*
 * Connects a rich-text editor to one segment. It reads the paragraph's inlines back into segment
 * elements, copies and pastes selections as lists of text and tag objects, and moves or inserts
 * tags. Paste and tag insertion follow the same pattern. They walk the current inlines and turn
 * each one into a CopyingObject. Then they splice in the new items, clear the paragraph and
 * regenerate every inline through CreateElements. UpdateSegment writes the edited paragraph back
 * into the segment, and ValidateTags flags start/end tag labels whose order OrderHelper rejects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Documents;
using Soltenor.Utilities.Algorithms.OrderValidation;
using Soltenor.Core.Domain.Enums;
using Soltenor.Core.Segments;
using Soltenor.Presentation.CustomControls.UiBuilders;
using Soltenor.Presentation.UI.AttachedProperties;

namespace Soltenor.Presentation.CustomControls
{
    public class SegmentEditorPresenter : SegmentPresenter
    {
        #region Members

        /// <summary>
        /// Kept with its ISegmentEditor type (the base receives the same object) for access to the
        /// paragraph, selection, caret and hidden-formatting flag.
        /// </summary>
        private readonly ISegmentEditor _editor;
        /// <summary>
        /// One helper per presenter, reused by every ValidateTags call.
        /// </summary>
        private readonly OrderHelper _orderHelper = new OrderHelper();

        #endregion

        #region Constructors

        public SegmentEditorPresenter(ISegmentEditor editor, IUiBuilder uiBuilder) : base(editor, uiBuilder)
        {
            _editor = editor;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Each label's Tag, or its parent InlineUIContainer's Tag when the label's own is null, is
        /// read as a TagCopyingObject. Only Start and End kinds are kept, each paired with an
        /// OrderView built from its short text and kind.
        /// </summary>
        public void ValidateTags()
        {
            List<Tuple<Label, OrderView>> labels =
                _control.GetTags().Select(t => new
                {
                    t,
                    tag = (t.Tag ?? (t.Parent as InlineUIContainer).Tag) as TagCopyingObject
                }).Where(a => a.tag.Kind == TagKind.Start || a.tag.Kind == TagKind.End)
                .Select(a => new { a.t, view = new OrderView(a.tag.ShortText, a.tag.Kind == TagKind.Start, a.tag.Kind == TagKind.End) }).Select(x => new Tuple<Label, OrderView>(x.t, x.view)).ToList();
            // The returned indices refer to positions in this filtered list, not to all tags in
            // the control.
            List<int> invalidIndices = _orderHelper.GetInvalidOrder(labels.Select(x => x.Item2).ToList());
            for (int i = 0; i < labels.Count; i++)
            {
                // Every kept label is set, so labels that became valid since the last call lose
                // their invalid mark.
                SegmentEditorAttached.SetIsInvalid(labels[i].Item1, invalidIndices.Contains(i));
            }
        }

        /// <summary>
        /// Writes the paragraph into the editor's own segment.
        /// </summary>
        public void UpdateSegment()
        {
            UpdateSegment(_editor.Segment);
        }

        /// <summary>
        /// Each paragraph inline is read by a reader created with the editor's hidden-formatting
        /// setting. Consecutive text elements are then merged, so text spread over several Runs
        /// reaches Update as one element.
        /// </summary>
        public void UpdateSegment(ISegment segment)
        {
            IElementUiReader reader = _uiBuilder.Factory.CreateReader(_editor.ShowHiddenFormatting);
            IEnumerable<SegmentElement> elements = MergeElements(_editor.GetParagraph().Inlines.Select(x => reader.Read(x)).ToList());
            segment.Update(elements.ToList());
        }

        /// <summary>
        /// Delegates to the segment only; the paragraph is not rebuilt here.
        /// </summary>
        public void RollbackChanges()
        {
            _editor.Segment.RollbackChanges();
        }

        /// <summary>
        /// Walks the inlines touched by the selection. A wholly covered Run becomes a text object,
        /// and a wholly covered non-Run is cast to InlineUIContainer and copied as a tag. A
        /// partially covered inline contributes only its selected slice as text, so a tag is copied
        /// only when fully selected.
        /// </summary>
        public List<CopyingObject> Copy()
        {
            List<CopyingObject> copyList = new List<CopyingObject>();

            foreach (Inline inline in _editor.GetSelectionInlines())
            {
                TextRange range;
                if (_editor.Selection.Contains(inline.ContentStart) && _editor.Selection.Contains(inline.ContentEnd))
                {
                    range = new TextRange(inline.ContentStart, inline.ContentEnd);
                    copyList.Add(!(inline is Run) ? new TagCopyingObject((InlineUIContainer)inline) : (CopyingObject)new TextCopyingObject(range.Text));
                    continue;
                }

                // Three cases follow. If the inline starts inside the selection, copy up to the
                // selection end. If it ends inside, copy from the selection start. Otherwise the
                // selection lies within the inline, so copy the selection itself. For example,
                // selecting "llo" inside Run "Hello" copies "llo".
                range = _editor.Selection.Contains(inline.ContentStart)
                    ? new TextRange(inline.ContentStart, _editor.Selection.End)
                    : (_editor.Selection.Contains(inline.ContentEnd)
                        ? new TextRange(_editor.Selection.Start, inline.ContentEnd)
                        : new TextRange(_editor.Selection.Start, _editor.Selection.End));

                copyList.Add(new TextCopyingObject(range.Text));
            }

            return copyList;
        }

        public void Paste(List<CopyingObject> pasting)
        {
            // A null or empty paste list leaves the document untouched.
            if (pasting == null || !pasting.Any())
            {
                return;
            }

            Paragraph paragraph = _editor.GetParagraph();
            TextSelection selection = _editor.Selection;

            // With no inlines there is nothing to replace; the content is appended and the caret
            // goes to its end.
            if (!paragraph.Inlines.Any())
            {
                paragraph.Inlines.AddRange(CreateElements(pasting));

                if (paragraph.Inlines.LastInline != null)
                {
                    _editor.CaretPosition = paragraph.Inlines.LastInline.ContentEnd;
                }
                return;
            }

            List<Inline> inlines = paragraph.Inlines.ToList();

            TextPointer selectionStart = selection.Start;
            TextPointer selectionEnd = selection.End;

            if (inlines.Any())
            {
                // The selection end is clamped to the last inline's end, so a selection reaching
                // past the final inline compares as ending there.
                TextPointer paragraphValidEnd = inlines.Last().ContentEnd;
                if (selectionEnd.CompareTo(paragraphValidEnd) > 0)
                {
                    selectionEnd = paragraphValidEnd;
                }
            }

            List<CopyingObject> copyBefore = new List<CopyingObject>();
            List<CopyingObject> copyAfter = new List<CopyingObject>();
            string partialBefore = null;
            string partialAfter = null;

            // An inline ending at or before the selection start goes to copyBefore, and one
            // starting at or after the selection end goes to copyAfter. Overlapping inlines are
            // replaced. Only overlapping Runs keep their unselected parts, so an overlapping tag
            // is dropped. For example, Run "abcdef" with "cd" selected gives partialBefore "ab"
            // and partialAfter "ef".
            foreach (Inline inline in inlines)
            {
                TextPointer start = inline.ContentStart;
                TextPointer end = inline.ContentEnd;

                if (end.CompareTo(selectionStart) <= 0)
                {
                    if (inline is InlineUIContainer container && container.Tag is TagCopyingObject tag)
                    {
                        copyBefore.Add(tag);
                    }
                    else if (inline is Run run)
                    {
                        copyBefore.Add(new TextCopyingObject(run.Text));
                    }
                }
                else if (start.CompareTo(selectionEnd) >= 0)
                {
                    if (inline is InlineUIContainer container && container.Tag is TagCopyingObject tag)
                    {
                        copyAfter.Add(tag);
                    }
                    else if (inline is Run run)
                    {
                        copyAfter.Add(new TextCopyingObject(run.Text));
                    }
                }
                else
                {
                    if (inline is Run)
                    {
                        if (start.CompareTo(selectionStart) < 0)
                        {
                            string before = new TextRange(start, selectionStart).Text;
                            if (!string.IsNullOrEmpty(before))
                            {
                                // String concatenation treats null as empty, so the first piece
                                // simply becomes the value and later overlapping Runs append to
                                // it.
                                partialBefore += before;
                            }
                        }

                        if (end.CompareTo(selectionEnd) > 0)
                        {
                            string after = new TextRange(selectionEnd, end).Text;
                            if (!string.IsNullOrEmpty(after))
                            {
                                partialAfter += after;
                            }
                        }
                    }
                }
            }

            // The paragraph is rebuilt in a fixed order: copyBefore, partialBefore, pasted items,
            // partialAfter, copyAfter.
            paragraph.Inlines.Clear();

            if (copyBefore.Any())
            {
                paragraph.Inlines.AddRange(CreateElements(copyBefore));
            }

            if (!string.IsNullOrEmpty(partialBefore))
            {
                paragraph.Inlines.Add(new Run(partialBefore));
            }

            List<Inline> insertedElements = CreateElements(pasting);
            paragraph.Inlines.AddRange(insertedElements);

            // Captured before the trailing content is added, so the caret lands right after the
            // pasted content.
            TextPointer insertionEnd = paragraph.Inlines.LastInline?.ContentEnd;

            if (!string.IsNullOrEmpty(partialAfter))
            {
                paragraph.Inlines.Add(new Run(partialAfter));
            }

            if (copyAfter.Any())
            {
                paragraph.Inlines.AddRange(CreateElements(copyAfter));
            }

            if (insertionEnd != null)
            {
                // If setting the caret there throws, the caret falls back to the end of the
                // paragraph.
                try
                {
                    _editor.CaretPosition = insertionEnd;
                }
                catch
                {
                    if (paragraph.Inlines.Any())
                    {
                        _editor.CaretPosition = paragraph.Inlines.LastInline.ContentEnd;
                    }
                }
            }
        }

        /// <summary>
        /// A fresh writer is made for each item, chosen by the item and the hidden-formatting flag.
        /// It writes the item's text, hands over its inlines and is cleared. The output keeps the
        /// input order.
        /// </summary>
        private List<Inline> CreateElements(List<CopyingObject> pasting)
        {
            List<Inline> list = new List<Inline>();
            foreach (CopyingObject item in pasting)
            {
                IElementUiWriter writer = _uiBuilder.Factory.CreateUiWriter(item, _editor.ShowHiddenFormatting);
                writer.Write(item.Text, false);
                list.AddRange(writer.GetInlines());
                writer.Clear();
            }

            return list;
        }

        /// <summary>
        /// Ignored when the container carries no TagCopyingObject, the paragraph is empty, or the
        /// drop point lies within the source container itself. Otherwise the paragraph is rebuilt
        /// without the source, so the tag moves instead of being duplicated.
        /// </summary>
        public void MoveTag(InlineUIContainer sourceContainer, TextPointer dropPosition)
        {
            TagCopyingObject tagCopying = sourceContainer.Tag as TagCopyingObject;
            if (tagCopying == null)
            {
                return;
            }

            if (!_editor.GetParagraph().Inlines.Any())
            {
                return;
            }

            if (dropPosition.CompareTo(sourceContainer.ContentStart) >= 0 &&
                dropPosition.CompareTo(sourceContainer.ContentEnd) <= 0)
            {
                return;
            }

            InsertTagAtPosition(tagCopying, dropPosition, sourceContainer);
        }

        /// <summary>
        /// No inline is skipped, so the tag is added alongside the existing content.
        /// </summary>
        public void InsertExternalTag(TagCopyingObject tagCopying, TextPointer dropPosition)
        {
            if (tagCopying == null)
            {
                return;
            }

            InsertTagAtPosition(tagCopying, dropPosition, null);
        }

        /// <summary>
        /// Rebuilds the paragraph as a CopyingObject list with the tag spliced in at the drop
        /// point. For example, dropping inside Run "abc" after "a" yields "a", tag, "bc".
        /// Afterwards the new tag container is selected.
        /// </summary>
        private void InsertTagAtPosition(TagCopyingObject tagCopying, TextPointer dropPosition, InlineUIContainer skipInline)
        {
            Paragraph paragraph = _editor.GetParagraph();
            List<CopyingObject> newCopyList = new List<CopyingObject>();
            bool insertedDraggedTag = false;

            foreach (Inline inline in paragraph.Inlines.ToList())
            {
                if (skipInline != null && inline == skipInline)
                {
                    continue;
                }

                if (!insertedDraggedTag && inline is Run run)
                {
                    // The end is exclusive, so a drop exactly at a Run's end is not a split but is
                    // handled by the next inline's start check.
                    if (run.ContentStart.CompareTo(dropPosition) <= 0 && run.ContentEnd.CompareTo(dropPosition) > 0)
                    {
                        string before = new TextRange(run.ContentStart, dropPosition).Text;
                        if (!string.IsNullOrEmpty(before))
                        {
                            newCopyList.Add(new TextCopyingObject(before));
                        }

                        newCopyList.Add(tagCopying);
                        insertedDraggedTag = true;

                        string after = new TextRange(dropPosition, run.ContentEnd).Text;
                        if (!string.IsNullOrEmpty(after))
                        {
                            newCopyList.Add(new TextCopyingObject(after));
                        }

                        continue;
                    }
                }

                // Without a split, the tag goes before the first inline starting at or after the
                // drop point.
                if (!insertedDraggedTag && dropPosition.CompareTo(inline.ContentStart) <= 0)
                {
                    newCopyList.Add(tagCopying);
                    insertedDraggedTag = true;
                }

                // Only tag containers and Runs are carried over; any other inline is left out of
                // the rebuilt paragraph.
                if (inline is InlineUIContainer container && container.Tag is TagCopyingObject copyingTag)
                {
                    newCopyList.Add(copyingTag);
                    continue;
                }

                if (inline is Run textRun)
                {
                    newCopyList.Add(new TextCopyingObject(textRun.Text));
                }
            }

            // A drop point after every inline appends the tag at the end.
            if (!insertedDraggedTag)
            {
                newCopyList.Add(tagCopying);
            }

            paragraph.Inlines.Clear();
            paragraph.Inlines.AddRange(CreateElements(newCopyList));

            // Finds the first container whose Tag compares equal to tagCopying with ==; if there
            // is none, the selection is left as it was.
            InlineUIContainer insertedContainer = paragraph.Inlines.OfType<InlineUIContainer>().FirstOrDefault(c => c.Tag is TagCopyingObject copyingTag && copyingTag == tagCopying);
            if (insertedContainer != null)
            {
                _editor.Selection.Select(insertedContainer.ContentStart, insertedContainer.ContentEnd);
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Builds the paragraph from the editor's segment view with its hidden-formatting setting
        /// and appends it to the document's blocks.
        /// </summary>
        protected override void CreateView()
        {
            Paragraph paragraph = _uiBuilder.BuildUi(_editor.SegmentView, _editor.ShowHiddenFormatting);
            _editor.GetDocument().Blocks.Add(paragraph);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Lazily yields the elements with each run of consecutive TextSegmentElements joined into
        /// one new element; others pass through unchanged. For example, [text "a", text "b", tag,
        /// text "c"] becomes [text "ab", tag, text "c"].
        /// </summary>
        static IEnumerable<SegmentElement> MergeElements(IList<SegmentElement> elements)
        {
            int i = 0;
            StringBuilder textBuilder = new StringBuilder();
            while (i < elements.Count)
            {
                int j = i;

                while (i < elements.Count && elements[i] is TextSegmentElement)
                {
                    textBuilder.Append(elements[i++].Text);
                }

                // i differing from j means at least one text element was consumed. Clearing the
                // builder after yielding keeps text from leaking into the next group.
                if (i != j)
                {
                    yield return new TextSegmentElement(textBuilder.ToString());
                    textBuilder.Clear();
                }
                else
                {
                    yield return elements[i++];
                }
            }
        }

        #endregion
    }
}
