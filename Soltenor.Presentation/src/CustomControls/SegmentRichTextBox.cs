/*
 * Extends RichTextBox with drag and drop for tags. Moving the mouse with the left button pressed
 * over an inline container starts a move drag that carries that container under a private format.
 * Drops of that format, or of a TagCopyingObject, are reported through TagDropped or
 * ExternalTagDropped together with the drop position. The box only raises these events; moving or
 * inserting the tag is up to their handlers. It also lets callers switch undo on and off and
 * insert text at the caret.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace Soltenor.Presentation.CustomControls
{
    /// <summary>
    /// The segment editor's text box: tags (labels in inline containers) are dragged within it, tags
    /// copied elsewhere are dropped into it, and undo is switched per edit session.
    /// </summary>
    public class SegmentRichTextBox : RichTextBox
    {
        /// <summary>
        /// The data format under which this box puts a container it drags.
        /// </summary>
        private const string InlineFormat = "SegmentInline";

        public event Action<InlineUIContainer, TextPointer> TagDropped;

        public event Action<TagCopyingObject, TextPointer> ExternalTagDropped;

        public SegmentRichTextBox()
        {
            // Without AllowDrop, the box would receive no drag-over or drop events, and the
            // overrides below would not run.
            AllowDrop = true;
        }

        public void DisableUndo()
        {
            IsUndoEnabled = false;
        }

        public void EnableUndo()
        {
            IsUndoEnabled = true;
        }

        public void InsertInCaretPosition(string text)
        {
            // A non-empty selection is cleared first, so the inserted text replaces it.
            if (!Selection.IsEmpty)
                Selection.Text = string.Empty;
            // The caret is first moved forward to the nearest insertion position, and the text is
            // inserted there.
            CaretPosition = CaretPosition.GetInsertionPosition(LogicalDirection.Forward);
            CaretPosition.InsertTextInRun(text);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            // Only moves with the left button pressed start a drag, and the source must be a
            // DependencyObject so its logical parents can be walked.
            if (e.LeftButton != MouseButtonState.Pressed || !(e.OriginalSource is DependencyObject source))
                return;
            var container = FindContainer(source);
            if (container != null)
                DragDrop.DoDragDrop(this, new DataObject(InlineFormat, container), DragDropEffects.Move);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            // Both kinds of tag drag are accepted as a move and marked handled, so the base text
            // box does not treat them as text drags.
            if (e.Data.GetDataPresent(InlineFormat) || e.Data.GetDataPresent(typeof(TagCopyingObject)))
            {
                e.Effects = DragDropEffects.Move;
                e.Handled = true;
                return;
            }
            base.OnDragOver(e);
        }

        protected override void OnDrop(DragEventArgs e)
        {
            // With snapToText true, a point beside text maps to the nearest position; when no
            // position is found, the drop falls through to the base handler.
            var position = GetPositionFromPoint(e.GetPosition(this), true);
            if (position != null && e.Data.GetData(InlineFormat) is InlineUIContainer container)
            {
                e.Handled = true;
                TagDropped?.Invoke(container, position);
                return;
            }
            if (position != null && e.Data.GetData(typeof(TagCopyingObject)) is TagCopyingObject tag)
            {
                e.Handled = true;
                ExternalTagDropped?.Invoke(tag, position);
                return;
            }
            base.OnDrop(e);
        }

        private static InlineUIContainer FindContainer(DependencyObject element)
        {
            // Walks logical parents from the hit element up to the first InlineUIContainer and
            // returns null when none encloses it, so dragging over plain text starts no tag drag.
            while (element != null && !(element is InlineUIContainer))
                element = LogicalTreeHelper.GetParent(element);
            return (InlineUIContainer)element;
        }
    }
}
