/*
 * Edits one segment in a rich text box and hands the segment data work to a presenter: tag moves
 * and drops, tag validation, copy, paste, commit and rollback. The control itself keeps a dirty
 * flag, a cached tag signature and an optional adorner that draws hidden formatting symbols.
 * Outside the TU editor, edits are committed on Return or when focus leaves the box, and rolled
 * back on Escape. Tags are revalidated only when the tag count or signature differs from the
 * cached one. The adorner is installed later through the dispatcher, and a version counter makes
 * sure only the latest request attaches it. A popup names the hidden symbol under the mouse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Soltenor.Core.Segments;
using Soltenor.Presentation.CustomControls.UiBuilders;
using Soltenor.Presentation.Extensions;
using Soltenor.Presentation.UI.AttachedProperties;

namespace Soltenor.Presentation.CustomControls
{
    public partial class SegmentEditor : SegmentControl, ISegmentEditor
    {
        /// <summary>
        /// Characters that get a name popup on mouse-over; GetHiddenCharAt checks membership here.
        /// </summary>
        private static readonly HashSet<char> _hiddenCharsForTooltip = new HashSet<char>(Soltenor.Utilities.Texts.HiddenFormattingSymbolsUtility.GetHiddenFormattingSymbols());
        /// <summary>
        /// Dirty flag, set by text edits and external tag drops. It is cleared by commit, rollback,
        /// view rebuild and segment switch, and it gates both UpdateSegment and RollbackChanges.
        /// </summary>
        private bool _textChanged;
        private readonly SegmentEditorPresenter _presenter;
        /// <summary>
        /// Defaults to false; when true, Return, Escape and focus loss do not commit or roll back
        /// here.
        /// </summary>
        public static readonly DependencyProperty IsInTuEditorProperty =
            DependencyProperty.Register(nameof(IsInTuEditor), typeof(bool), typeof(SegmentEditor), new PropertyMetadata(false));

        public bool IsInTuEditor
        {
            get => (bool)GetValue(IsInTuEditorProperty);
            set => SetValue(IsInTuEditorProperty, value);
        }

        protected override SegmentPresenter Presenter => _presenter;
        /// <summary>
        /// Tag count and pipe-joined tag signature from the last validation, compared by
        /// HasTagsChanged.
        /// </summary>
        private int _lastTagCount;
        private string _lastTagSignature;
        private HiddenSymbolsAdorner _hiddenSymbolsAdorner;
        private AdornerLayer _adornerLayerRef;
        /// <summary>
        /// Incremented by each EnsureHiddenSymbolsAdorner call; a queued callback goes on only if
        /// the counter still holds its own value.
        /// </summary>
        private int _adornerVersion;
        /// <summary>
        /// One handler instance goes on SegmentBox and on every ancestor ScrollViewer, so
        /// RemoveAdorner can detach it from all of them.
        /// </summary>
        private ScrollChangedEventHandler _adornerScrollHandler;
        private List<ScrollViewer> _adornerAncestorScrollViewers;
        private readonly Popup _hiddenCharPopup;
        private readonly TextBlock _hiddenCharPopupText;

        public SegmentEditor()
        {
            _presenter = new SegmentEditorPresenter(this, _uiBuilder);
            InitializeComponent();
            SegmentBox.TagDropped += OnTagDropped;
            SegmentBox.ExternalTagDropped += OnExternalTagDropped;
            SegmentBox.MouseMove += OnSegmentBoxMouseMove;
            // The lambdas read _hiddenCharPopup only when events fire, and by then the constructor
            // has assigned it.
            SegmentBox.MouseLeave += (s, _) => _hiddenCharPopup.IsOpen = false;
            // On unload, scroll hooks and the adorner are released and the popup is closed.
            Unloaded += (s, _) => { RemoveAdorner(); _hiddenCharPopup.IsOpen = false; };
            _hiddenCharPopupText = new TextBlock { Margin = new Thickness(5, 2, 5, 2) };
            // The popup follows the mouse and takes no hits, so it cannot capture the mouse
            // movement that drives it.
            _hiddenCharPopup = new Popup
            {
                Child = new Border
                {
                    Background = SystemColors.InfoBrush,
                    BorderBrush = SystemColors.WindowFrameBrush,
                    BorderThickness = new Thickness(1),
                    Child = _hiddenCharPopupText
                },
                Placement = PlacementMode.Mouse,
                AllowsTransparency = true,
                IsHitTestVisible = false,
                StaysOpen = true
            };
        }

        private void OnTagDropped(InlineUIContainer source, TextPointer dropPosition) =>
            _presenter.MoveTag(source, dropPosition);

        private void OnExternalTagDropped(TagCopyingObject tagCopying, TextPointer dropPosition)
        {
            // An external insertion marks the segment dirty directly.
            _presenter.InsertExternalTag(tagCopying, dropPosition);
            _textChanged = true;
        }

        /// <summary>
        /// Undo is disabled so the rebuild cannot be undone. _isCreatingView makes OnTextChanged
        /// ignore the rebuild and the tag validation. The signature is taken after validation, so
        /// later comparisons start from validated tags. The dirty flag is cleared last, so building
        /// does not count as an edit.
        /// </summary>
        protected override void CreateSegmentView()
        {
            SegmentBox.DisableUndo();
            RemoveAdorner();
            _isCreatingView = true;
            base.CreateSegmentView();
            _presenter.ValidateTags();
            ApplyFontSettings();
            UpdateTagSignature();
            EnsureHiddenSymbolsAdorner();
            _isCreatingView = false;
            _textChanged = false;
        }

        protected override void OnSegmentViewChanging(SegmentViewModel oldView)
        {
            // Pending edits are committed to the old segment before the switch, and only if it is
            // editable. The flag is cleared in every case, so a leftover change never applies to
            // the new segment.
            if (_textChanged && oldView != null && oldView.Segment.IsEditable)
            {
                _presenter.UpdateSegment(oldView.Segment);
            }
            _textChanged = false;
        }

        private void ApplyFontSettings()
        {
            var paragraph = GetParagraph();
            // A size of zero or below falls back to 14.
            var fontSize = SegmentFontSize > 0 ? SegmentFontSize : 14.0;
            paragraph.FontSize = fontSize;

            if (!string.IsNullOrEmpty(SegmentFontFamily))
            {
                paragraph.FontFamily = new FontFamily(SegmentFontFamily);
            }
            else
            {
                paragraph.FontFamily = SegmentViewerPresenter.GetDefaultFontFamily();
            }
        }

        /// <summary>
        /// A tag's signature is its ShortText followed by its numeric Kind: ShortText "b" with Kind
        /// 2 gives "b2". A container whose Tag is not a TagCopyingObject gives "".
        /// </summary>
        private static string GetTagSignature(InlineUIContainer c) =>
            c.Tag is TagCopyingObject t ? t.ShortText + ((int)t.Kind).ToString() : "";
        private void UpdateTagSignature()
        {
            var tagInlines = GetParagraph().Inlines.OfType<InlineUIContainer>().ToList();
            _lastTagCount = tagInlines.Count;
            _lastTagSignature = string.Join("|", tagInlines.Select(GetTagSignature));
        }
        private void EnsureHiddenSymbolsAdorner()
        {
            // With hidden formatting off, any existing adorner is removed at once and nothing is
            // queued.
            if (!ShowHiddenFormatting)
            {
                RemoveAdorner();
                return;
            }

            // Example: two calls before the queue runs leave versions 1 and 2, so the first
            // callback sees 1 != 2 and returns.
            var version = ++_adornerVersion;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (version != _adornerVersion) return;
                if (!ShowHiddenFormatting) return;
                // Layout is forced first so the adorner is created against the current text
                // layout. If no adorner layer exists above the box, nothing is attached.
                SegmentBox.UpdateLayout();

                var layer = AdornerLayer.GetAdornerLayer(SegmentBox);
                if (layer is null) return;

                // Any previous adorner and its scroll hooks are removed first, so handlers are
                // never attached twice.
                RemoveAdorner();
                _hiddenSymbolsAdorner = new HiddenSymbolsAdorner(SegmentBox);
                _adornerLayerRef = layer;
                layer.Add(_hiddenSymbolsAdorner);
                // Second pass after layout completes
                var adorner = _hiddenSymbolsAdorner;
                // A second redraw at Loaded priority is done only if this adorner is still the
                // current one.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (_hiddenSymbolsAdorner == adorner)
                        adorner.InvalidateVisual();
                }), DispatcherPriority.Loaded, Array.Empty<object>());

                // Refresh after internal editor scrolling
                _adornerScrollHandler = (s, _) => { if (_hiddenSymbolsAdorner != null) _hiddenSymbolsAdorner.InvalidateVisual(); };
                SegmentBox.AddHandler(ScrollViewer.ScrollChangedEvent, _adornerScrollHandler);

                // Also refresh when any ancestor ScrollViewer scrolls
                _adornerAncestorScrollViewers = new List<ScrollViewer>();
                // Walks up the visual tree to the root; every ScrollViewer found is hooked and
                // recorded for later removal.
                DependencyObject parent = System.Windows.Media.VisualTreeHelper.GetParent(SegmentBox);
                while (parent != null)
                {
                    if (parent is ScrollViewer sv)
                    {
                        sv.ScrollChanged += _adornerScrollHandler;
                        _adornerAncestorScrollViewers.Add(sv);
                    }
                    parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
                }
            }), DispatcherPriority.ContextIdle, Array.Empty<object>());
        }

        /// <summary>
        /// Detaches the scroll handler from the box and from the recorded ancestors, then removes
        /// the adorner from the layer it was added to. With nothing installed it only nulls the
        /// fields, so repeated calls are harmless.
        /// </summary>
        private void RemoveAdorner()
        {
            if (_adornerScrollHandler != null)
            {
                SegmentBox.RemoveHandler(ScrollViewer.ScrollChangedEvent, _adornerScrollHandler);
                if (_adornerAncestorScrollViewers != null)
                {
                    foreach (var sv in _adornerAncestorScrollViewers)
                        sv.ScrollChanged -= _adornerScrollHandler;
                    _adornerAncestorScrollViewers = null;
                }
                _adornerScrollHandler = null;
            }
            if (_hiddenSymbolsAdorner != null && _adornerLayerRef != null)
            {
                _adornerLayerRef.Remove(_hiddenSymbolsAdorner);
            }
            _hiddenSymbolsAdorner = null;
            _adornerLayerRef = null;
        }

        private bool HasTagsChanged()
        {
            var tagInlines = GetParagraph().Inlines.OfType<InlineUIContainer>().ToList();
            // Comparing counts first avoids building the signature when tags were added or
            // removed.
            if (tagInlines.Count != _lastTagCount) return true;
            var signature = string.Join("|", tagInlines.Select(GetTagSignature));
            return signature != _lastTagSignature;
        }

        public TextSelection Selection => SegmentBox.Selection;
        public TextPointer CaretPosition { get => SegmentBox.CaretPosition; set => SegmentBox.CaretPosition = value; }
        /// <summary>
        /// Callers always get a paragraph. An empty document gets a new one; if the first block is
        /// not a paragraph, a new paragraph is appended after it.
        /// </summary>
        public Paragraph GetParagraph()
        {
            Paragraph paragraph;
            if (SegmentBox.Document.Blocks.FirstBlock is Paragraph p)
            {
                paragraph = p;
            }
            else
            {
                paragraph = new Paragraph();
                SegmentBox.Document.Blocks.Add(paragraph);
            }
            return paragraph;
        }
        public FlowDocument GetDocument() => SegmentBox.Document;
        /// <summary>
        /// An inline is kept if the selection covers all of it, covers its start and runs past it,
        /// covers its end and begins before it, or lies wholly inside it; a collapsed caret inside
        /// an inline therefore selects that inline.
        /// </summary>
        public List<Inline> GetSelectionInlines()
            => GetParagraph().Inlines.Where(x =>
            {
                TextRange range = new TextRange(x.ContentStart, x.ContentEnd);

                return Selection.Contains(x.ContentStart) && Selection.Contains(x.ContentEnd) ||
                Selection.Contains(x.ContentStart) && Selection.End.CompareTo(x.ContentStart) > 0 ||
                Selection.Contains(x.ContentEnd) && Selection.Start.CompareTo(x.ContentEnd) < 0 ||
                range.Contains(Selection.Start) && range.Contains(Selection.End);
            }).ToList();
        public List<Run> GetText() => GetParagraph().Inlines.OfType<Run>().ToList();

        public override void ClearContent() => GetDocument().Blocks.Clear();

        public override List<Label> GetTags() =>
            GetParagraph().Inlines.OfType<InlineUIContainer>().Select(x => x.Child as Label).ToList();

        /// <summary>
        /// Offsets count symbols from the document start, element boundaries included, not plain
        /// characters.
        /// </summary>
        public int GetOffset(TextPointer pointer) =>
            SegmentBox.Document.ContentStart.GetOffsetToPosition(pointer);

        public int GetOffset() =>
            SegmentBox.Document.ContentStart.GetOffsetToPosition(SegmentBox.CaretPosition);

        public void SetPosition(int offset)
        {
            // An offset beyond the document yields null, and then the caret is left where it is.
            var caretPosition = SegmentBox.Document.ContentStart.GetPositionAtOffset(offset);

            var paragraph = GetParagraph();

            var isLast = false;
            if (caretPosition != null && paragraph.Inlines.Any())
            {
                var elementStart = paragraph.Inlines.Last().ElementStart;
                var elementEnd = paragraph.Inlines.Last().ElementEnd;

                var isFirstSmaller = elementStart.CompareTo(caretPosition);
                var isLastSmaller = elementEnd.CompareTo(caretPosition);

                // This holds when the position is at or after the last inline's ElementEnd; in
                // that case the caret goes to the document end.
                isLast = isFirstSmaller <= 0 && !(isLastSmaller > 0);
            }
            if(caretPosition != null)
                SegmentBox.CaretPosition = isLast ? SegmentBox.Document.ContentEnd : caretPosition;
        }

        public void UpdateSegment()
        {
            if (_textChanged && SegmentView != null)
            {
                // After a commit the undo history is cleared, so undo cannot step back past
                // committed text.
                _presenter.UpdateSegment();
                _textChanged = false;
                SegmentBox.DisableUndo();
            }
        }

        public void RollbackChanges()
        {
            if (_textChanged)
            {
                _presenter.RollbackChanges();
                _textChanged = false;
                // After the presenter restores the segment, the view is rebuilt from it.
                RecreateView();
            }
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!IsInTuEditor)
            {
                // Only unmodified Return or Escape acts; the event is not marked handled.
                if ((e.Key == Key.Return || e.Key == Key.Escape) && e.KeyboardDevice.Modifiers == ModifierKeys.None)
                {
                    if (e.Key == Key.Return)
                    {
                        UpdateSegment();
                    }
                    if (e.Key == Key.Escape)
                    {
                        RollbackChanges();
                    }
                }
            }
            // Undo is re-enabled on every key press, reversing the DisableUndo done by a commit or
            // rebuild.
            SegmentBox.EnableUndo();
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            SegmentBox.EnableUndo();
        }

        /// <summary>
        /// Starts true, so text changes raised before the first CreateSegmentView completes are
        /// ignored.
        /// </summary>
        private bool _isCreatingView = true;
        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!_isCreatingView)
            {
                if (HasTagsChanged())
                {
                    // The guard makes text changes raised by tag validation skip this branch, so
                    // validation does not re-enter it.
                    _isCreatingView = true;
                    _presenter.ValidateTags();
                    UpdateTagSignature();
                    _isCreatingView = false;
                }
                _textChanged = true;
                if (_hiddenSymbolsAdorner != null)
                {
                    var adorner = _hiddenSymbolsAdorner;
                    // The redraw runs at Loaded priority, which is after layout, so the adorner
                    // draws against the new text.
                    Dispatcher.BeginInvoke(new Action(() => adorner.InvalidateVisual()), DispatcherPriority.Loaded);
                }
            }
        }

        private void Copying(object sender, DataObjectCopyingEventArgs e)
        {
            // The presenter's own data goes in under Serializable, and RTF and plain text from a
            // clipboard view are added for other targets.
            var data = _presenter.Copy();
            e.DataObject.SetData(DataFormats.Serializable, data);
            var view = _uiBuilder.BuildClipboardView(data);

            e.DataObject.SetData(DataFormats.Rtf, view.GetRtf());
            e.DataObject.SetData(DataFormats.UnicodeText, view.GetText());
        }

        private void Pasting(object sender, DataObjectPastingEventArgs e)
        {
            // The editor's own format is preferred; otherwise non-empty plain text is inserted at
            // the caret.
            if (e.DataObject.GetData(DataFormats.Serializable) is List<CopyingObject> standardObject)
            {
                _presenter.Paste(standardObject);
            }
            else if (e.DataObject.GetData(DataFormats.UnicodeText) is string text && !string.IsNullOrEmpty(text))
            {
                SegmentBox.InsertInCaretPosition(text);
            }
            // The box's default paste is always cancelled, including when neither format is
            // present.
            e.CancelCommand();
        }

        private void FocusError(object sender, RoutedEventArgs e)
        {
            SegmentBox.Focus();
            // Selects from the first highlighted inline to the end of its contiguous run; with no
            // highlighted inline only focus changes.
            var inlines = GetFirstError();
            if (inlines.Any())
                SegmentBox.Selection.Select(inlines.First().ContentStart, inlines.Last().ContentEnd);
        }

        private void OnLostFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Focus moving into a context menu, such as the box's own, does not commit.
            if (IsFocusMovingToContextMenu(e.NewFocus as DependencyObject))
                return;

            if (!IsInTuEditor && SegmentView != null && SegmentView.Segment.IsEditable)
            {
                UpdateSegment();
            }
        }

        private static bool IsFocusMovingToContextMenu(DependencyObject element)
        {
            while (element != null)
            {
                if (element is ContextMenu)
                    return true;
                // Walks the logical parent first and falls back to the visual parent for Visual
                // elements; the loop stops at a root with neither.
                element = LogicalTreeHelper.GetParent(element) ?? (element is Visual ? VisualTreeHelper.GetParent(element) : null);
            }
            return false;
        }

        private void OnSegmentBoxMouseMove(object sender, MouseEventArgs e)
        {
            if (!ShowHiddenFormatting)
            {
                _hiddenCharPopup.IsOpen = false;
                return;
            }

            var position = e.GetPosition(SegmentBox);
            var pointer = SegmentBox.GetPositionFromPoint(position, true);

            char? ch = null;
            if (pointer != null)
            {
                // The character after the hit position is tried first, then the one before it.
                ch = GetHiddenCharAt(pointer, LogicalDirection.Forward)
                    ?? GetHiddenCharAt(pointer, LogicalDirection.Backward);
            }

            if (ch.HasValue)
            {
                _hiddenCharPopupText.Text = HiddenFormattingNamesHelper.GetHiddenSymbolName(ch.Value);
                _hiddenCharPopup.IsOpen = true;
            }
            else
            {
                _hiddenCharPopup.IsOpen = false;
            }
        }

        private static char? GetHiddenCharAt(TextPointer pointer, LogicalDirection direction)
        {
            // Only text directly next to the pointer counts: the first character going forward,
            // the last going backward.
            if (pointer.GetPointerContext(direction) != TextPointerContext.Text)
                return null;
            var text = pointer.GetTextInRun(direction);
            if (text.Length == 0) return null;
            char ch = direction == LogicalDirection.Forward ? text[0] : text[text.Length - 1];
            return _hiddenCharsForTooltip.Contains(ch) ? ch : (char?)null;
        }

        /// <summary>
        /// Skips inlines until the first highlighted one and takes the highlighted inlines that
        /// follow it; the list is empty if none is highlighted.
        /// </summary>
        private List<Inline> GetFirstError() =>
            GetParagraph().Inlines.SkipWhile(x => SegmentEditorAttached.GetIsHighlighted(x) == false)
                .TakeWhile(SegmentEditorAttached.GetIsHighlighted).ToList();
    }
}
